/*
 * Same shape as the hierarchy get task plus a pattern field, sent as dimension.hierarchy.search
 * and read back as Responses.Dimension.Hierarchy.Search.
 */
using DrateNo.Responses;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks.Dimension.Hierarchy
{
    [Serializable()]
    public class Search : IElrobexTask
    {
		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Dimension.Hierarchy.Search);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.search";

		[Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

		[Newtonsoft.Json.JsonProperty("hierarchyid")]
        public string HierarchyID { get; set; }

		[Newtonsoft.Json.JsonProperty("dimensionid")]
        public string DimensionID { get; set; }

		[Newtonsoft.Json.JsonProperty("alias")]
        public string Alias { get; set; }

		/// <summary>
		/// Always serialized; an unset limit is sent as 0.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("limit")]
        public int Limit { get; set; }


		/// <summary>
		/// Unset, this goes into the body as null, since SerializeObject is called without settings
		/// that drop nulls.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("pattern")]
        public string Pattern { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // The reply is deserialized with the one type taken from ResponseType.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
