/*
 * Describes one cube update for JSON: the source cell and value, the operation to apply, and an
 * element selection string.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.Data
{
    [Serializable]
    public partial class CubeUpdateDefinition
    {
        [JsonProperty("source")]
        public CubeUpdateSource Source { get; set; }
        [JsonProperty("operation")]
        public CubeUpdateOperation Operation { get; set; }
        [JsonProperty("elementselect")]
        public string ElementSelect { get; set; }
    }
}
