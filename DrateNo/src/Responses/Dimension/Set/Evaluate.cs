/*
 * Maps a set evaluation reply: its creation date, two selection strings and the resulting
 * elements. Element is also reused by hierarchy search replies. Keys not named here, on the reply
 * and on each element, land in the UnmappedFields dictionaries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Dimension.Set
{
    [Serializable]
    public class Evaluate : IElrobexTaskResponse
    {
        /// <summary>
        /// "date created" contains a space, hence the explicit key; absent, it stays
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("date created")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Null when the reply has no "elements" key, not an empty array.
        /// </summary>
        [JsonProperty("elements")]
        public Element[] Elements { get; set; }

        [JsonProperty("elementSelectionA")]
        public string ElementSelectionA { get; set; }

        [JsonProperty("elementSelectionB")]
        public string ElementSelectionB { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    [Serializable]
    public class Element
    {
        [JsonProperty("principal")]
        public string Principal { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Children, Access and Level are ints, so a missing key reads as 0, the same as an
        /// explicit zero.
        /// </summary>
        [JsonProperty("children")]
        public int Children { get; set; }
        [JsonProperty("access")]
        public int Access { get; set; }
        [JsonProperty("level")]
        public int Level { get; set; }
        [JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
