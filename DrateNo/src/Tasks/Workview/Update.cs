/*
 * Sends a workview.update task to model.service by default. It carries a model id, a workview id
 * and a full Responses.Workview.Definition object, the same type workview.get returns.
 */
using System;
using DrateNo.Http;
using DrateNo.Responses;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    /// <summary>
    /// Replaces a workview definition. The reply is a generic ElrobexTaskResponse.
    /// </summary>
    [Serializable()]
    public class Update : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.update";

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        [Newtonsoft.Json.JsonProperty("workviewid")]
        public string WorkviewID { get; set; }

        /// <summary>
        /// Serialized as a nested JSON object; a null definition is sent as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("definition")]
        public Responses.Workview.Definition Definition { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Create(this) pairs this task with its ResponseType, so the one reply entry is read
            // as that type.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
