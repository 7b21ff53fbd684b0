/*
 * Sends a model.variable.list task for one model, with two boolean switches, to model.service and
 * reads the reply as Responses.VariableListResponse.
 */
using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class ModelVariableList : IElrobexTask
    {

        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.VariableListResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "model.variable.list";

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        /// <summary>
        /// Both booleans are always sent, as false when not set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("omitlarge")]
        public bool OmmitLarge { get; set; }

        [Newtonsoft.Json.JsonProperty("extended")]
        public bool Extended { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            // Posts to model.service; this RunAsync takes no service override.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("model.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
