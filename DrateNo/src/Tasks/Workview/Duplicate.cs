/*
 * Sends a workview.duplicate task naming a model and a workview, along with a name and a full
 * workview definition object. RunAsync posts it to model.service by default and reads the reply as
 * Responses.Workview.Duplicate.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Workview
{
    [Serializable()]
    public class Duplicate : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Workview.Duplicate);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "workview.duplicate";

        /// <summary>
		/// Workview Name
		/// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Serialized under "id", the same key the other model tasks use for the model.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

		/// <summary>
		/// Workview ID
		/// </summary>
        [Newtonsoft.Json.JsonProperty("workviewid")]
        public string WorkviewID { get; set; }

		/// <summary>
		/// Workview Definition
		/// </summary>
        [Newtonsoft.Json.JsonProperty("definition")]
        public Responses.Workview.Definition Definition { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // Definition is serialized as a nested object with whatever JSON mapping
            // Responses.Workview.Definition declares.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
