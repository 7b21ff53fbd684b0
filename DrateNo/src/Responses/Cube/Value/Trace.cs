/*
 * Keeps every key of a value trace reply in UnmappedFields, since no property is mapped by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Cube.Value
{
    [Serializable]
    public class Trace : IElrobexTaskResponse
    {
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
