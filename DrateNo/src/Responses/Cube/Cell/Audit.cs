/*
 * Carries the job id from a cell audit reply, read from its "jobid" JSON key.
 */
using System;
using Newtonsoft.Json;

namespace DrateNo.Responses.Cube.Cell
{
    [Serializable]
    public class Audit : IElrobexTaskResponse
    {
        [JsonProperty("jobid")]
        public string JobID { get; set; }
    }
}
