/*
 * Maps a cell audit reply. Its "job" object holds an id, a status string and a result. The
 * result's records each hold a timestamp, original and modified values and a user. Its file_info
 * maps string keys to an offset and an initial file length. Json.NET fills these by key name, and
 * drops keys that none of the classes name, because none of them carries extension data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Cube.Cell
{
    [Serializable]
    public class AuditReturn : IElrobexTaskResponse
    {
        [JsonProperty("job")]
        public AuditJob Job { get; set; }
    }

    /// <summary>
    /// The audit job: its id and status, and the rows it read.
    /// </summary>
    [Serializable]
    public class AuditJob
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Null when the job object has no "result" key.
        /// </summary>
        [JsonProperty("result")]
        public AuditResult Result { get; set; }
    }

    [Serializable]
    public class AuditResult
    {
        /// <summary>
        /// byte_read_limit, has_more and row_read_limit are JSON booleans; a missing key leaves
        /// them false.
        /// </summary>
        [JsonProperty("byte_read_limit")]
        public bool ByteReadLimit { get; set; }

        [JsonProperty("records")]
        public List<AuditRecord> Records { get; set; }

        /// <summary>
        /// Dictionary keys are taken from the JSON object's property names; a missing "file_info"
        /// key leaves the dictionary null.
        /// </summary>
        [JsonProperty("file_info")]
        public Dictionary<string, AuditFileDetail> FileInfo { get; set; }

        [JsonProperty("has_more")]
        public bool HasMore { get; set; }

        [JsonProperty("row_read_limit")]
        public bool RowReadLimit { get; set; }
    }

    public class AuditRecord
    {
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }
        [JsonProperty("original")]
        public string Original { get; set; }
        [JsonProperty("modified")]
        public string Modified { get; set; }
        [JsonProperty("user")]
        public string User { get; set; }
    }

    public class AuditFileDetail
    {
        /// <summary>
        /// Both fields are int, so a JSON number above Int32.MaxValue fails to deserialize instead
        /// of wrapping.
        /// </summary>
        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("initial_file_length")]
        public int InitialFileLength { get; set; }
    }
}
