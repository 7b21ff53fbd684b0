using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateNo.Data
{
    /// <summary>
    /// Implements model variable data for transformation
    /// </summary>
    [System.Serializable]
    public class Variable
    {
        /// <summary>
        /// Creation of variable
        /// </summary>
        [JsonProperty("date created")]
        public long CreatedAt { get; set; }

        /// <summary>
        /// Date last modified
        /// </summary>
        [JsonProperty("date modified")]
        public long LastModified { get; set; }

        /// <summary>
        /// Is variable locked
        /// </summary>
        [JsonProperty("is locked")]
        public bool Locked { get; set; }

        /// <summary>
        /// ID of user locking the variable
        /// </summary>
        [JsonProperty("locked by id")]
        public long LockedByID { get; set; }

        /// <summary>
        /// ID of the model containing the variable
        /// </summary>
        [JsonProperty("owner id")]
        public long OwnerID { get; set; }

        /// <summary>
        /// Key of the variable
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Value of the variable
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Is value omitted. If true - call to get full model to get value.
        /// </summary>
        [JsonProperty("valueOmitted")]
        public bool Omitted { get; set; }
    }
}
