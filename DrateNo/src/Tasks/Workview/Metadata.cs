/*
 * Builds a workview.metadata task from model, workview and activity ids and posts it alone through
 * ElrobexRequest to model.service by default.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    /// <summary>
    /// Fetches workview metadata. The reply is a generic ElrobexTaskResponse.
    /// </summary>
    [Serializable()]
    public class Metadata : IElrobexTask
    {
		/// <summary>
		/// Points at the generic reply type, so ElrobexResponse.Deserialize is given
		/// ElrobexTaskResponse for this task's entry.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.metadata";

		[Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

		[Newtonsoft.Json.JsonProperty("workviewid")]
        public string WorkviewID { get; set; }

		[Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Any of the three ids left unset is sent as null in the body.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
