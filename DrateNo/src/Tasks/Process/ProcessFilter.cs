/*
 * One name-value pair, serialized as an object with name and value inside the filters list of a
 * process.execute task.
 */
using System;

namespace DrateNo.Tasks.Process
{
    [Serializable()]
    public class ProcessFilter
    {
		[Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("value")]
        public string Value { get; set; }
    }
}
