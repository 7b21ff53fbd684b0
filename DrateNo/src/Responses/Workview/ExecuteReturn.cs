/*
 * Wraps the "job" object of a workview reply as a WorkviewJob.
 */
using System;
using Newtonsoft.Json;

namespace DrateNo.Responses.Workview
{
    [Serializable]
    public class ExecuteReturn : IElrobexTaskResponse
    {
        [JsonProperty("job")]
        public WorkviewJob Job { get; set; }
    }
}
