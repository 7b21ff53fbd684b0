using DrateNo.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks.Functions.List
{
    /// <summary>
    /// The reply is read as Responses.Functions.List.Set.
    /// </summary>
    [Serializable()]
    public class Set : IElrobexTask
    {
        /// <summary>
        /// Replies are deserialized by this type, so it must be something
        /// ElrobexResponse.Deserialize can handle.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Functions.List.Set);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "functions.list.set";

        [Newtonsoft.Json.JsonProperty("format")]
        public string Format { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "server.service")
        {
            // Service defaults to "server.service".
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
