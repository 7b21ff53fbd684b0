/*
 * Maps a workview definition reply onto typed properties: layout counters, titles, positioning,
 * the sets for each dimension, the owner and the timestamps.
 */
namespace DrateNo.Responses.Workview
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    using global::DrateNo.Utility;

    [Serializable]
    public class Definition : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "cube")]
        public string CubeID { get; set; }

        [JsonProperty(PropertyName = "cubeName")]
        public string CubeName { get; set; }

        [JsonProperty(PropertyName = "row_start")]
        public int RowStart { get; set; }

        [JsonProperty(PropertyName = "row_sets")]
        public int RowSets { get; set; }

        [JsonProperty(PropertyName = "column_sets")]
        public int ColumnSets { get; set; }

        [JsonProperty(PropertyName = "column_start")]
        public int ColumnStart { get; set; }

        [JsonProperty(PropertyName = "header_counter")]
        public int HeaderCounter { get; set; }

        /// <summary>
        /// Titles are read into the project's OrderedDictionary, keyed by each JSON property name.
        /// </summary>
        [JsonProperty(PropertyName = "titles")]
        public OrderedDictionary<string, Title> Titles { get; set; }

        [JsonProperty(PropertyName = "positioning")]
        public Positioning Positioning { get; set; }

        /// <summary>
        /// Each JSON property under "dimensions" becomes one key, with its value read as a
        /// Dimension.
        /// </summary>
        [JsonProperty(PropertyName = "dimensions")]
        public Dictionary<string, Dimension> Dimensions { get; set; }

        /// <summary>
        /// Kept as the raw text of "private"; no conversion to a flag happens here.
        /// </summary>
        [JsonProperty(PropertyName = "private")]
        public string Private { get; set; }

        [JsonProperty(PropertyName = "creator")]
        public string Creator { get; set; }

        [JsonProperty(PropertyName="ownerId")]
        public long OwnerID { get; set; }

        /// <summary>
        /// These JSON keys contain a space. Json.NET parses their values into DateTime, and a value
        /// it cannot parse makes deserialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "date modified")]
        public DateTime ModifiedAt { get; set; }

        [JsonProperty(PropertyName = "date created")]
        public DateTime CreatedAt { get; set; }
    }
}
