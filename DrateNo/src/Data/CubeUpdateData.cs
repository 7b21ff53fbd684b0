using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DrateNo.Data
{
    /// <summary>
    /// Dimension element metadata for updates
    /// </summary>
    [System.Serializable]
    public class CubeUpdateData
    {
        /// <summary>
        /// List containing element mapping of all keyed elements
        /// </summary>
        [JsonProperty("elements")]
        public List<string> Elements { get; set; }

        /// <summary>
        /// Value to save to the keyed elements
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
