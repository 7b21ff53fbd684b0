/*
 * Sends a model.list task, which has no inputs beyond its task name, so its JSON body is just
 * {"tasks":[{"task":"model.list"}]}; the reply is read as Responses.ModelListResponse.
 */
using DrateNo.Responses;
using System.Threading.Tasks;
using System;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class ModelList : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ModelListResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "model.list";

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            // The service path is fixed to model.service here.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("model.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
