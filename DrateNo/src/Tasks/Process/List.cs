/*
 * Sends a process.list task for one model to model.service and reads the reply as
 * Responses.Process.List.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Process
{
    [Serializable()]
    public class List : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Process.List);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "process.list";

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            // The service path is fixed; ElrobexRequest builds the tasks wrapper, posts it and
            // deserializes with the single response type.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("model.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
