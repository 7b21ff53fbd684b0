/*
 * Sends a process.execute task naming a model and a process, with a list of name-value
 * ProcessFilter entries, a blocking flag and an int confirm field. RunAsync posts it to
 * model.service by default and reads the reply as Responses.Process.Execute.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrateNo.Tasks.Process
{
    [Serializable()]
    public class Execute : IElrobexTask
    {

		[Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.Process.Execute);

		[Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "process.execute";

		[Newtonsoft.Json.JsonProperty("id")]
        public string ModelID { get; set; }

		[Newtonsoft.Json.JsonProperty("processid")]
        public string ProcessID { get; set; }

		/// <summary>
		/// Each entry serializes as an object with name and value; a null list is sent as null, not
		/// as an empty array.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("filters")]
        public List<ProcessFilter> Filters { get; set; }

		[Newtonsoft.Json.JsonProperty("blocking")]
        public bool Blocking { get; set; }


		[Newtonsoft.Json.JsonProperty("confirm")]
        public int Confirm { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request, string service = "model.service")
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync(service, request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
