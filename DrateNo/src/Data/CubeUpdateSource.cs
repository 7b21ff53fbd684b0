/*
 * Names the source of a cube update: a cube, a cell coordinate string sent as "cell", and a
 * numeric value.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.Data
{
    [Serializable]
    public class CubeUpdateSource
    {
        [JsonProperty("cube")]
        public string Cube { get; set; }
        [JsonProperty("cell")]
        public string CellCoordinates { get; set; }
        [JsonProperty("value")]
        public double Value { get; set; }
    }
}
