/*
 * Reply carrying a single "id" string besides the shared base fields.
 */
namespace DrateNo.Responses.Workview
{
    using Newtonsoft.Json;
    using System;

    [Serializable]
    public class Duplicate : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }
    }
}
