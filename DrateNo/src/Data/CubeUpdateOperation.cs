/*
 * Holds an update operation's type and its data payload as a string, written under the JSON keys
 * "type" and "data".
 */
using Newtonsoft.Json;
using System;

namespace DrateNo.Data
{
    [Serializable]
    public class CubeUpdateOperation
    {
        [JsonProperty("type")]
        public CubeUpdateOperationType Type { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
