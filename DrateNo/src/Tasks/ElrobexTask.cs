/*
 * Defines task payloads that are serialized to JSON, each naming its kind through a fixed "task"
 * string alongside an activity ID, a tag and task-specific fields. Every class implements
 * IElrobexTask and reports ElrobexTaskResponse as the type its reply is read into. CubeUpdate
 * carries a nested CubeUpdateDefinition, while the three dimension tasks address one element by
 * dimension plus a hierarchy or an alias.
 */
using DrateNo.Data;
using DrateNo.Utility;
using DrateNo.Responses;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace DrateNo.Tasks
{
    [Serializable]
    public class CubeUpdate : IElrobexTask
    {
        /// <summary>
        /// JsonIgnore keeps this out of the serialized body, so only the task fields are sent.
        /// </summary>
        [JsonIgnore]
        public Type ResponseType => typeof(ElrobexTaskResponse);
        /// <summary>
        /// Get-only, yet Newtonsoft still writes it, so every serialized CubeUpdate carries "task":
        /// "cube.update"; because it has no setter it is never filled from incoming JSON.
        /// </summary>
        [JsonProperty("task")]
        public string TaskName => "cube.update";
        [JsonProperty("activityid")]
        public string ActivityID { get; set; }
        [JsonProperty("cubeid")]
        public string CubeID { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
        /// <summary>
        /// Serialized inline as a nested object under "definition", holding source, operation and
        /// element selection.
        /// </summary>
        [JsonProperty("definition")]
        public CubeUpdateDefinition Definition { get; set; }
    }

    [Serializable]
    public class DimensionHierarchyParentCount : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType => typeof(ElrobexTaskResponse);
        [JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.parent.count";
        [JsonProperty("activityid")]
        public string ActivityID { get; set; }
        [JsonProperty("dimension")]
        public string Dimension { get; set; }
        [JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
    }

    [Serializable]
    public class DimensionHierarchyChildCount : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType => typeof(ElrobexTaskResponse);
        /// <summary>
        /// This class matches DimensionHierarchyParentCount field for field; only this task string
        /// differs.
        /// </summary>
        [JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.child.count";
        [JsonProperty("activityid")]
        public string ActivityID { get; set; }
        [JsonProperty("dimension")]
        public string Dimension { get; set; }
        [JsonProperty("hierarchy")]
        public string Hierarchy { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
    }

    [Serializable]
    public class DimensionAliasGet : IElrobexTask
    {
        [JsonIgnore]
        public Type ResponseType => typeof(ElrobexTaskResponse);
        [JsonProperty("task")]
        public string TaskName => "dimension.alias.get";
        [JsonProperty("activityid")]
        public string ActivityID { get; set; }
        [JsonProperty("dimension")]
        public string Dimension { get; set; }
        [JsonProperty("alias")]
        public string Alias { get; set; }
        [JsonProperty("element")]
        public string Element { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
    }
}
