/*
 * Sends a home.directory task to model.service by default and reads the reply as
 * Responses.HomeDirectory.
 */
using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class HomeDirectory : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.HomeDirectory);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "home.directory";

        /// <summary>
        /// Sent as a JSON number, not a boolean; an unset value goes out as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("full")]
        public int Full { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Create(this) builds a one-element task array and a matching one-element type array
            // used for deserialization.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
