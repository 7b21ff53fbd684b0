using DrateNo.Http;
using DrateNo.Tasks;
using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DrateNo.Data.Model
{
    /// <summary>
    /// Workview metadata
    /// </summary>
    [System.Serializable]
    public class Workview
    {
        /// <summary>
        /// Name of the workview
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// ID of the workview
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// Cube ID
        /// </summary>
        [JsonProperty("cube")]
        public string Cube { get; set; }

        /// <summary>
        /// Cube Name
        /// </summary>
        [JsonProperty("cubeName")]
        public string CubeName { get; set; }
    }

    /// <summary>
    /// Implements model data for transformation of models
    /// </summary>
    [System.Serializable]
    public class Model
    {
        /// <summary>
        /// Model name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Model ID
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// Variables
        /// </summary>
        [JsonProperty("variables")]
        public List<Variable> Variables { get; set; }

        /// <summary>
        /// Processes
        /// </summary>
        [JsonProperty("processes")]
        public List<Process> Processes { get; set; }

        /// <summary>
        /// Workviews
        /// </summary>
        [JsonProperty("workviews")]
        public List<Workview> Workviews { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("cellsCount")]
        public string CellsCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("cardCount")]
        public string CardCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("workviewCount")]
        public string WorkviewCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("variableCount")]
        public string VariableCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("mappingCount")]
        public string MappingCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("tableCount")]
        public string TableCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("scheduleCount")]
        public string ScheduleCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("processCount")]
        public string ProcessCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("applicationCount")]
        public string ApplicationCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("dimensionCount")]
        public string DimensionCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("cubeCount")]
        public string CubeCount { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("styles")]
        public Style[] Styles { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("dimensions")]
        public Dimension[] Dimensions { get; set; }

        /// <summary>
        /// Newtonsoft.Json collects any JSON property without a matching member here, so fields not
        /// modelled still survive a later serialization.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// Implements dimension data for transformation of dimensions
    /// </summary>
    [System.Serializable]
    public class Dimension
    {
        /// <summary>
        /// Created DateTime
        /// </summary>
        [JsonProperty("date created")]
        public System.DateTime CreatedAt { get; set; }

        /// <summary>
        /// Dimension type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        
        /// <summary>
        /// Dimension name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Dimension ID
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("hierarchies")]
        public Hierarchy[] Hierarchies { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        [JsonProperty("aliases")]
        public Alias[] Aliases { get; set; }

        /// <summary>
        /// This collects unmatched dimension properties, as on Model.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// Implements alias data for transformation of aliases
    /// </summary>
    [System.Serializable]
    public class Alias
    {
        /// <summary>
        /// Alias name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Alias ID
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// This collects unmatched alias properties.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }

    /// <summary>
    /// Implements hierarchy data for transformation of hierarchies
    /// </summary>
    [System.Serializable]
    public class Hierarchy
    {
        /// <summary>
        /// Created DateTime
        /// </summary>
        [JsonProperty("date created")]
        public System.DateTime CreatedAt { get; set; }

        /// <summary>
        /// Dimension the hierarchy belongs to
        /// </summary>
        [JsonProperty("dimension")]
        public string Dimension { get; set; }

        /// <summary>
        /// Hierarchy name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Hierarchy ID
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// This collects unmatched hierarchy properties.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> UnmappedFields { get; set; }
    }
}
