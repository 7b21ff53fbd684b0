/*
 * Keeps every key of a formula get reply in UnmappedFields, since no property is mapped by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DrateNo.Responses.Cube.Formula
{
    [Serializable]
    public class Get : IElrobexTaskResponse
    {
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
