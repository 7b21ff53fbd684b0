/*
 * Describes a dimension.hierarchy.child.get task that has no RunAsync of its own. It is sent by
 * passing it, alone or among other tasks, to one of the ElrobexRequest.Create overloads, and its
 * reply is read as a plain ElrobexTaskResponse.
 */
using DrateNo.Responses;
using System;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class DimensionHierarchyChildGet : IElrobexTask
    {

		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.child.get";

		[Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

		[Newtonsoft.Json.JsonProperty("dimension")]
        public string Dimension { get; set; }

		[Newtonsoft.Json.JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }

		[Newtonsoft.Json.JsonProperty("element")]
        public string Element { get; set; }

		/// <summary>
		/// Sent as 0 when not set.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("index")]
        public int Index { get; set; }

		[Newtonsoft.Json.JsonProperty("tag")]
        public string Tag { get; set; }
    }
}
