/*
 * One entry in the titles list of a workview.execute.ex task; type is sent as "dimension" unless
 * changed.
 */
using System;

namespace DrateNo.Tasks.Workview
{
    [Serializable()]
    public class Title
    {

		[Newtonsoft.Json.JsonProperty("id")]
        public string ID { get; set; }

		[Newtonsoft.Json.JsonProperty("element")]
        public string Element { get; set; }

		[Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; } = "dimension";

    }
}
