/*
 * Holds the fields every task reply shares, plus a success test derived from "result". Unknown
 * JSON properties land in Fields and are written back on serialization.
 */
namespace DrateNo.Responses
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    public abstract class IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        [JsonProperty(PropertyName = "tag")]
        public string Tag { get; set; }

        [JsonProperty(PropertyName = "task")]
        public string Task { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "abort")]
        public int Abort { get; set; }

        [JsonIgnore]
        public bool Success
        {
            // A missing result counts as success; otherwise only "1", or "true" in any letter
            // case, does. So "TRUE" passes, while "0" and "false" fail.
            get { return Result == null || (Result == "1" || Result.ToLower() == "true"); }
        }

        [JsonExtensionData(ReadData = true, WriteData = true)]
        public Dictionary<string, JToken> Fields { get; set; }
    }

    public class ElrobexTaskResponse : IElrobexTaskResponse
    {
        /// <summary>
        /// The reply's "response" text, as REST routes such as the cell formula send it.
        /// </summary>
        [JsonProperty(PropertyName = "response")]
        public string Response { get; set; }
    }
}
