/*
 * Holds one dimension's positioning text and its array of Set entries.
 */
namespace DrateNo.Responses.Workview
{
    using Newtonsoft.Json;
    using System;

    [Serializable]
    public class Dimension
    {
        [JsonProperty(PropertyName = "positioning")]
        public string Positioning { get; set; }

        [JsonProperty(PropertyName = "set")]
        public Set[] Set { get; set; }
    }
}
