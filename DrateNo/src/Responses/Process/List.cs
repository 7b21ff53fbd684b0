/*
 * Reads the "processes" array into DrateNo.Data.Process objects. The type is reached through
 * global:: because a bare Process here resolves to the enclosing namespace.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Process
{
    [Serializable]
    public class List : IElrobexTaskResponse
    {
        [JsonProperty("processes")]
        public List<global::DrateNo.Data.Process> Processes { get; set; }
    }
}
