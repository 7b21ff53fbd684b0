/*
 * Maps a workview title: a dimension name, a default TitleData and a list of TitleData elements.
 * TitleData has the same fields as the Set namespace's Element but no extension data, so keys it
 * does not name are dropped.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Workview
{
    [Serializable]
    public class Title
    {
        [JsonProperty("dimension")]
        public string Dimension { get; set; }
        /// <summary>
        /// Default has the same shape as each entry in Elements, and is null when the key is
        /// absent.
        /// </summary>
        [JsonProperty("default")]
        public TitleData Default { get; set; }
        [JsonProperty("elements")]
        public List<TitleData> Elements { get; set; }
    }

    [Serializable]
    public class TitleData
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("principal")]
        public string Principal { get; set; }
        /// <summary>
        /// Access, Level and Children are ints, so a missing key reads as 0.
        /// </summary>
        [JsonProperty("access")]
        public int Access { get; set; }
        [JsonProperty("level")]
        public int Level { get; set; }
        [JsonProperty("children")]
        public int Children { get; set; }
        [JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }
    }
}
