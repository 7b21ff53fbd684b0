/*
 * Holds a hierarchy's id and name from the JSON reply; ToString returns the name so it displays as
 * that.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.v1.Responses.DimensionRoutes
{
    [Serializable]
    public class Hierarchy
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
