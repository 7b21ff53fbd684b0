using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    /// <summary>
    /// Deletes a model variable by key. The reply is a generic ElrobexTaskResponse.
    /// </summary>
    [Serializable()]
    public class ModelVariableDelete : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "model.variable.delete";

        /// <summary>
        /// Sent under "id".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            // Always posted to "model.service".
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("model.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
