using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateNo.Data
{
    /// <summary>
    /// Implements Servers data for transformation of servers
    /// </summary>
    [System.Serializable]
    public class Server
    {
        /// <summary>
        /// Mapped from the JSON key "client_name".
        /// </summary>
        [JsonProperty("client_name")]
        public string ClientName { get; set; }

        /// <summary>
        /// Server's ID
        /// </summary>
        [JsonProperty("server_id")]
        public long Id { get; set; }

        /// <summary>
        /// Server's name
        /// </summary>
        [JsonProperty("server_name")]
        public string Name { get; set; }

        /// <summary>
        /// Mapped from the JSON key "server_codename".
        /// </summary>
        [JsonProperty("server_codename")]
        public string CodeName { get; set; }

        /// <summary>
        /// Total memory in MB.
        /// </summary>
        [JsonProperty("server_memory")]
        public long Memory { get; set; }

        /// <summary>
        /// Date added
        /// </summary>
        [JsonProperty("server_date_added")]
        public string DateAdded { get; set; }

        /// <summary>
        /// Server type - paid or trial.
        /// </summary>
        [JsonProperty("server_type")]
        public string Type { get; set; }

        /// <summary>
        /// Server region
        /// </summary>
        [JsonProperty("server_region")]
        public string Region { get; set; }

        /// <summary>
        /// Server IP address
        /// </summary>
        [JsonProperty("server_ip")]
        public string IpAddress { get; set; }


        /// <summary>
        /// Server version number.
        /// </summary>
        [JsonProperty("server_version")]
        public string Version { get; set; }

        /// <summary>
        /// Server status - up or down.
        /// </summary>
        [JsonProperty("server_status")]
        public string Status { get; set; }
    }
}
