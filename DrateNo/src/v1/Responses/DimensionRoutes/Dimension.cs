/*
 * Holds JSON shapes for dimension replies: Dimension for list entries, DimensionData for one
 * dimension's details with aliases, and Alias for a single named alias.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.v1.Responses.DimensionRoutes
{
    [Serializable]
    public class Dimension
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public DimensionType Type { get; set; }
        [JsonProperty("description_cutoff")]
        public bool DescriptionCutoff { get; set; }
        [JsonProperty("short_description")]
        public string ShortDescription { get; set; }
        [JsonProperty("tags")]
        public string[] Tags { get; set; }
    }

    [Serializable]
    public class DimensionData
    {
        [JsonProperty("model_id")]
        public string ModelId { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("tags")]
        public string[] Tags { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Read from the "aliases" key; if the reply has no such key, Newtonsoft leaves this null.
        /// </summary>
        [JsonProperty("aliases")]
        public Alias[] Aliases { get; set; }
    }

    [Serializable]
    public class Alias
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Returning the name makes an Alias show as its name when printed or bound to a list; a
        /// missing name gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
