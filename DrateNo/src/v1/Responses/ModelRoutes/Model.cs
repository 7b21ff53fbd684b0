/*
 * Describes one model in the GetModels reply: its id and name, counts of the objects it contains,
 * and its applications. Cell and mapping counts are long and the rest int, so those two can pass
 * int's limit of about 2.1 billion without a deserialization error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrateNo.v1.Responses.ModelRoutes
{
    [Serializable]
    public class Model
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("application_count")]
        public int ApplicationCount { get; set; }
        /// <summary>
        /// long, because cell totals can exceed the int range.
        /// </summary>
        [JsonProperty("cell_count")]
        public long CellCount { get; set; }
        [JsonProperty("card_count")]
        public int CardCount { get; set; }
        [JsonProperty("cube_count")]
        public int CubeCount { get; set; }
        [JsonProperty("dimension_count")]
        public int DimensionCount { get; set; }
        [JsonProperty("mapping_count")]
        public long MappingCount { get; set; }
        [JsonProperty("process_count")]
        public int ProcessCount { get; set; }
        [JsonProperty("schedule_count")]
        public int ScheduleCount { get; set; }
        [JsonProperty("table_count")]
        public int TableCount { get; set; }
        [JsonProperty("variable_count")]
        public int VariableCount { get; set; }
        [JsonProperty("workview_count")]
        public int WorkviewCount { get; set; }
        /// <summary>
        /// Null if the reply omits "applications"; otherwise one entry per application.
        /// </summary>
        [JsonProperty("applications")]
        public List<Application> Applications { get; set; }

        /// <summary>
        /// Nested type, referenced as Model.Application, giving each application's id, name and
        /// counts of collaborators, pages and screens.
        /// </summary>
        public class Application
        {
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("collaborator_count")]
            public int CollaboratorCount { get; set; }
            [JsonProperty("page_count")]
            public int PageCount { get; set; }
            [JsonProperty("screen_count")]
            public int ScreenCount { get; set; }
        }
    }
}
