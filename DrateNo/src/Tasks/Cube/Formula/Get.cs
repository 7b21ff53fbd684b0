namespace DrateNo.Tasks.Cube.Formula
{
    using Newtonsoft.Json;
    using System;

    using global::DrateNo.Http;
    using global::DrateNo.Responses;
    using System.Threading.Tasks;

    /// <summary>
    /// Task sent to the server as "cube.formula.get", for the cell that its elements name.
    /// </summary>
    [Serializable]
    public class Get : IElrobexTask
    {
        /// <summary>
        /// Not serialized. It names the response type this task's result is read into.
        /// </summary>
        [JsonIgnore]
        public Type ResponseType
        {
            get { return typeof(Responses.Cube.Formula.Get); }
        }

        [JsonProperty(PropertyName = "task")]
        public string TaskName
        {
            get { return "cube.formula.get"; }
        }

        [JsonProperty(PropertyName = "id")]
        public string ModelID { get; set; }

        [JsonProperty(PropertyName = "cubeid")]
        public string CubeID { get; set; }

        [JsonProperty(PropertyName = "activityid")]
        public string ActivityID { get; set; }

        /// <summary>
        /// One string, as in Trace: the service joins the element names with "|".
        /// </summary>
        [JsonProperty(PropertyName = "elements")]
        public string Elements { get; set; }

        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, true).ConfigureAwait(false);
        }
    }
}
