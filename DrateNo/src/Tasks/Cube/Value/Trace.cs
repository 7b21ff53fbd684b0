/*
 * Task that posts "cube.value.trace" with the model, cube and activity ids and an elements string
 * to the given service, which defaults to "model.service". Its reply is read as
 * Responses.Cube.Value.Trace.
 */
namespace DrateNo.Tasks.Cube.Value
{
    using Newtonsoft.Json;
    using System;

    using global::DrateNo.Http;
    using global::DrateNo.Responses;
    using System.Threading.Tasks;

    [Serializable]
    public class Trace : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType
        {
            get { return typeof(Responses.Cube.Value.Trace); }
        }

        [JsonProperty(PropertyName = "task")]
        public string TaskName
        {
            get { return "cube.value.trace"; }
        }

        /// <summary>
        /// The model id is sent under the JSON key "id", not "modelid".
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ModelID { get; set; }

        [JsonProperty(PropertyName = "cubeid")]
        public string CubeID { get; set; }

        [JsonProperty(PropertyName = "activityid")]
        public string ActivityID { get; set; }

        [JsonProperty(PropertyName = "elements")]
        public string Elements { get; set; }

        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, true).ConfigureAwait(false);
        }
    }
}
