/*
 * Defines two cube-cell audit tasks: Audit asks for an audit of the cell named by its elements,
 * and AuditReturn sends a job id with a cancel flag. Each one serializes its properties plus a
 * fixed "task" name. ResponseType is kept out of the JSON and names the class the reply should be
 * read as. RunAsync posts the task through ElrobexRequest to the given service, which defaults to
 * "model.service".
 */
namespace DrateNo.Tasks.Cube.Cell
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    using global::DrateNo.Http;
    using global::DrateNo.Responses;
    using System.Threading.Tasks;

    [Serializable]
    public class AuditReturn : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType
        {
            get { return typeof(Responses.Cube.Cell.AuditReturn); }
        }

        [JsonProperty(PropertyName = "task")]
        public string TaskName
        {
            get { return "cube.cell.audit.return"; }
        }

        [JsonProperty(PropertyName = "jobid")]
        public string JobID { get; set; }

        [JsonProperty(PropertyName = "cancel")]
        public bool Cancel { get; set; }

        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, true).ConfigureAwait(false);
        }
    }

    [Serializable]
    public class Audit : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType
        {
            get { return typeof(Responses.Cube.Cell.Audit); }
        }

        [JsonProperty(PropertyName = "task")]
        public string TaskName
        {
            get { return "cube.cell.audit"; }
        }

        [JsonProperty(PropertyName = "id")]
        public string ModelID { get; set; }

        [JsonProperty(PropertyName = "cubeid")]
        public string CubeID { get; set; }

        [JsonProperty(PropertyName = "activityid")]
        public string ActivityID { get; set; }

        /// <summary>
        /// Sent as a JSON array of names, unlike Trace, whose elements value is a single string.
        /// </summary>
        [JsonProperty(PropertyName = "elements")]
        public string[] Elements { get; set; }

        /// <summary>
        /// Keyed by each JSON property name, with every value serialized from an AuditFileDetail.
        /// </summary>
        [JsonProperty(PropertyName = "initial_settings")]
        public Dictionary<string, Responses.Cube.Cell.AuditFileDetail> InitialSettings { get; set; }

        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, true).ConfigureAwait(false);
        }
    }
}
