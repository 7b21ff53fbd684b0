using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateNo.Data.Model
{
    /// <summary>
    /// Implements style metadata for CSS style for workviews
    /// </summary>
    [System.Serializable]
    public class Style 
    {
        /// <summary>
        /// CSS data
        /// </summary>
        [JsonProperty("css")]
        public string CSS { get; set; }

        /// <summary>
        /// Name of the style
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// ID of the style
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }
    }
}
