using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DrateNo.Data
{
    /// <summary>
    /// Definition to update on a cube (includes list of updates)
    /// </summary>
    public partial class CubeUpdateDefinition
    {
        /// <summary>
        /// Collection of updates
        /// </summary>
        [JsonProperty("updates")]
        public List<CubeUpdateData> Updates { get; set; }
    }
}
