/*
 * Builds a functions.list.formula task whose only input is a format string. Its RunAsync defaults
 * to server.service rather than model.service, and the reply is read as
 * Responses.Functions.List.Formula.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System.Threading.Tasks;
using System;
using DrateNo.Responses.Functions.List;

namespace DrateNo.Tasks.Functions.List
{
    [Serializable()]
    public class Formula : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Functions.List.Formula);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "functions.list.formula";

        /// <summary>
        /// Unset, this goes into the body as null rather than being left out.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("format")]
        public string Format { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "server.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
