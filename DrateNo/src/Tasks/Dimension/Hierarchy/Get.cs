/*
 * Describes a dimension.hierarchy.get request whose reply is read as
 * Responses.Dimension.Hierarchy.Get; RunAsync sends it alone through ElrobexRequest to
 * model.service unless another service path is passed.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Dimension.Hierarchy
{
    [Serializable()]
    public class Get : IElrobexTask
    {
		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Dimension.Hierarchy.Get);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "dimension.hierarchy.get";

		[Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

		[Newtonsoft.Json.JsonProperty("hierarchyid")]
        public string HierarchyID { get; set; }

		[Newtonsoft.Json.JsonProperty("dimensionid")]
        public string DimensionID { get; set; }

		[Newtonsoft.Json.JsonProperty("alias")]
        public string Alias { get; set; }

		/// <summary>
		/// An int, so it is always written to the JSON; left unset, it goes out as 0.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("limit")]
        public int Limit { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
