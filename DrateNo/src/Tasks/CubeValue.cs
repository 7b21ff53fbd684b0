/*
 * Builds one cube.value task and sends it on its own. RunAsync wraps it in a single-task
 * ElrobexRequest, which serializes it inside a tasks array without formatting. It then posts it to
 * model.service by default, with useInstanceBaseURL set.
 */
using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks
{
    /// <summary>
    /// Reads one cube value; the reply is a generic ElrobexTaskResponse.
    /// </summary>
    [Serializable()]
    public class CubeValue : IElrobexTask
    {
        /// <summary>
        /// Left out of the JSON body; ElrobexRequest.Create reads it to choose the type the reply
        /// is deserialized into.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.ElrobexTaskResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "cube.value";

        [Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        [Newtonsoft.Json.JsonProperty("cubeid")]
        public string CubeID { get; set; }

        /// <summary>
        /// Sent as one string under "elements".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("elements")]
        public string Elements { get; set; }

        [Newtonsoft.Json.JsonProperty("tag")]
        public string Tag { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
