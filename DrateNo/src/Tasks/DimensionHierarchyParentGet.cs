using DrateNo.Responses;
using System;

namespace DrateNo.Tasks
{
    /// <summary>
    /// Task with no RunAsync of its own, so it is sent by passing it to ElrobexRequest.Create with
    /// other tasks. The reply is read as a plain ElrobexTaskResponse.
    /// </summary>
    [Serializable()]
    public class DimensionHierarchyParentGet : IElrobexTask
    {

		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.parent.get";

		[Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

		[Newtonsoft.Json.JsonProperty("dimension")]
        public string Dimension { get; set; }

		[Newtonsoft.Json.JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }

		[Newtonsoft.Json.JsonProperty("element")]
        public string Element { get; set; }

		/// <summary>
		/// Int property, so an unset index is still serialized, as 0.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("index")]
        public int Index { get; set; }

		[Newtonsoft.Json.JsonProperty("tag")]
        public string Tag { get; set; }
    }
}
