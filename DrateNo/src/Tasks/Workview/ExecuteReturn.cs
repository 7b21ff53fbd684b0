/*
 * Sends a workview.execute.return task keyed by a job id, with a cancel flag, to model.service by
 * default and reads the reply as Responses.Workview.ExecuteReturn.
 */
using System;
using DrateNo.Http;
using DrateNo.Responses;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    [Serializable()]
    public class ExecuteReturn : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Workview.ExecuteReturn);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.execute.return";

        [Newtonsoft.Json.JsonProperty("jobid")]
        public string JobID { get; set; }

        /// <summary>
        /// A bool, so it is always written; unset, it is sent as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cancel")]
        public bool Cancel { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // The reply is read with the one type from ResponseType.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
