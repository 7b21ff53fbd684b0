/*
 * Sends a model.variable.set task with a model id, key and value to model.service; the reply is
 * read as a plain ElrobexTaskResponse.
 */
using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class ModelVariableSet : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "model.variable.set";

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Starts as an empty string, so a task built without a value sends "value":"" rather than
        /// null, while ModelID and Key still go out as null when unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("value")]
        public string Value { get; set; } = "";

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("model.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
