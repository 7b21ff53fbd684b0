/*
 * Maps a process execution reply: job and process ids, log lines with a level and message, and
 * feedback entries. Every feedback field is typed as a string. Keys outside these names are
 * dropped, since no class here carries extension data.
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.Responses.Process
{
    [Serializable]
    public class Execute : IElrobexTaskResponse
    {
        [JsonProperty("jobid")]
        public string JobID { get; set; }
        [JsonProperty("processid")]
        public string ProcessID { get; set; }
        /// <summary>
        /// Null, not empty, when the reply has no "log" key; the same holds for Feedback.
        /// </summary>
        [JsonProperty("log")]
        public Log[] Log { get; set; }
        [JsonProperty("feedback")]
        public Feedback[] Feedback { get; set; }
    }

    [Serializable]
    public class Feedback
    {
        /// <summary>
        /// Each of these six fields maps its lower-case JSON key directly, and a missing key leaves
        /// it null.
        /// </summary>
        [JsonProperty("filter")]
        public string Filter { get; set; }
        [JsonProperty("mode")]
        public string Mode { get; set; }
        [JsonProperty("default")]
        public string Default { get; set; }
        [JsonProperty("build")]
        public string Build { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
    }

    [Serializable]
    public class Log
    {
        /// <summary>
        /// Level is kept as a string, so callers compare level names as text.
        /// </summary>
        [JsonProperty("level")]
        public string Level { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
