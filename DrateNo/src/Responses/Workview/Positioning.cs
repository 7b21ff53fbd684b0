/*
 * Groups PositioningData arrays for the four layout areas named in the reply: hidden, columns,
 * rows and titles. An area absent from the JSON stays null.
 */
namespace DrateNo.Responses.Workview
{
    using Newtonsoft.Json;
    using System;

    [Serializable]
    public class Positioning
    {
        [JsonProperty(PropertyName = "hidden")]
        public PositioningData[] Hidden { get; set; }

        [JsonProperty(PropertyName = "columns")]
        public PositioningData[] Columns { get; set; }

        [JsonProperty(PropertyName = "rows")]
        public PositioningData[] Rows { get; set; }

        [JsonProperty(PropertyName = "titles")]
        public PositioningData[] Titles { get; set; }
    }
}
