/*
 * Carries the job id from a workview execute reply's "jobid" key.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.Responses.Workview
{
    [Serializable]
    public class ExecuteEx : IElrobexTaskResponse
    {
        [JsonProperty("jobid")]
        public string JobID { get; set; }
    }
}
