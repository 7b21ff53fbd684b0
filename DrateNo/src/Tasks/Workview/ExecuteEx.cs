using DrateNo.Http;
using DrateNo.Responses;
using DrateNo.Responses.Workview;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    /// <summary>
    /// Runs a workview with optional overrides; the reply is read as Responses.Workview.ExecuteEx.
    /// </summary>
    [Serializable()]
    public class ExecuteEx : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Workview.ExecuteEx);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.execute.ex";

        /// <summary>
        /// Sent under "id".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        /// <summary>
        /// Workview ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("workviewid")]
        public string WorkviewID { get; set; }

        /// <summary>
        /// Sent as given; it may be null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activityid")]
        public string ActivityID { get; set; }

        /// <summary>
		/// Lets you change page titles and set custom axis
		/// </summary>
        [Newtonsoft.Json.JsonProperty("titles")]
        public List<Title> Titles { get; set; }

        /// <summary>
        /// Workview Definition
        /// </summary>
        [Newtonsoft.Json.JsonProperty("definition")]
        public Responses.Workview.Definition Definition { get; set; }

        /// <summary>
        /// Workview Option changes
        /// </summary>
        [Newtonsoft.Json.JsonProperty("options")]
        public JObject Options { get; set; }

        /// <summary>
        /// Workview Visualise when refreshing
        /// </summary>
        [Newtonsoft.Json.JsonProperty("visualise")]
        public bool Visualize { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Service defaults to "model.service".
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
