/*
 * Maps a hierarchy reply: its name, id, dimension, creation date and raw root array. Any other
 * keys are collected in UnmappedFields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Dimension.Hierarchy
{
    [Serializable]
    public class Get : IElrobexTaskResponse
    {
        /// <summary>
        /// The JSON key contains a space, hence the explicit name; a missing key leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("date created")]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Root stays an untyped JArray, so callers walk its tokens themselves.
        /// </summary>
        [JsonProperty("root")]
        public JArray Root { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("dimension")]
        public string Dimension { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
