/*
 * Sends a dimension.set.evaluate task for one dimension of a model, carrying an array of
 * SetInstruction objects. RunAsync posts it alone and reads the reply as
 * Responses.Dimension.Set.Evaluate.
 */
using DrateNo.Responses;
using DrateNo.Responses.Workview;
using System;
using System.Threading.Tasks;
using DrateNo.Http;

namespace DrateNo.Tasks.Dimension.Set
{
    [Serializable()]
    public class Evaluate : IElrobexTask
    {
        /// <summary>
        /// Kept out of the JSON body; ElrobexRequest.Create copies it into its type list so the
        /// single reply entry is deserialized as this type.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Dimension.Set.Evaluate);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "dimension.set.evaluate";

        /// <summary>
        /// Elrobex Model ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

        /// <summary>
        /// Dimension ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dimensionid")]
        public string DimensionID { get; set; }

        /// <summary>
        /// Set Instructions
        /// </summary>
        [Newtonsoft.Json.JsonProperty("instructions")]
        public SetInstruction[] Instructions { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            // useInstanceBaseURL: true is passed through ElrobexRequest.PostAsync to
            // Request.PostAsync.
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
