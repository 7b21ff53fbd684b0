/*
 * Sends a workview.get task for one workview of a model and reads the reply as
 * Responses.Workview.Definition, the type that Duplicate, ExecuteEx and Update send in their
 * definition field.
 */
using System;
using DrateNo.Http;
using DrateNo.Responses;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    [Serializable()]
    public class Get : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Workview.Definition);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.get";

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        /// <summary>
        /// Workview ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("workviewid")]
        public string WorkviewID { get; set; }

        /// <summary>
        /// Sent as null when not set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Posts to model.service unless another service path is given.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
