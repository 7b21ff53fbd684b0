/*
 * Describes a variable.get task with no RunAsync, sent through an ElrobexRequest.Create overload;
 * its reply is read as ElrobexTaskResponse.
 */
using DrateNo.Responses;
using System;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class VariableGet : IElrobexTask
    {
		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "variable.get";

		[Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

		[Newtonsoft.Json.JsonProperty("tag")]
        public string Tag { get; set; }

		/// <summary>
		/// Defaults to an empty string, so an unset variable is sent as "" rather than null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("variable")]
        public string Variable { get; set; } = "";
    }
}
