using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateNo.Data
{
    /// <summary>
    /// Implements Dashboard Card data for transformation of dashboard cards
    /// </summary>
    [System.Serializable]
    public class Card
    {
        /// <summary>
        /// Card name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Card ID
        /// </summary>
        [JsonProperty("cardid")]
        public string CardID { get; set; }
    }
}
