using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DrateNo.Data
{

    /// <summary>
    /// One entry of Process.Sources. These are public fields, not properties, and Newtonsoft.Json
    /// binds them the same way.
    /// </summary>
    [System.Serializable]
    public class ProcessSource
    {
        [JsonProperty("source")]
        public string Source;
        [JsonProperty("type")]
        public string Type;
    }

    /// <summary>
    /// Implements process data for transformation
    /// </summary>
    [System.Serializable]
    public class Process
    {
        /// <summary>
        /// Process name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Process action (FileImport, DatabaseImport, RunProcess, CallProcess, ExportData)
        /// Also file types for sources
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// Datasource name
        /// </summary>
        [JsonProperty("datasource_name")]
        public string DatasourceName { get; set; }

        /// <summary>
        /// Process datasource
        /// </summary>
        [JsonProperty("datasource")]
        public string Datasource { get; set; }

        /// <summary>
        /// Unique process ID of the process
        /// </summary>
        [JsonProperty("processid")]
        public string ProcessID { get; set; }

        /// <summary>
        /// Is the process valid
        /// </summary>
        [JsonProperty("valid")]
        public string Valid { get; set; }

        /// <summary>
        /// Holds a list of source file paths
        /// </summary>
        [JsonProperty("sources")]
        public List<ProcessSource> Sources { get; set; }
    }
}
