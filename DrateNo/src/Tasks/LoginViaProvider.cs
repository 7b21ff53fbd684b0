/*
 * Builds a login.via.provider task carrying oid, sub, name, email, access-token and 2fa fields in
 * place of a username and password. RunAsync always posts it to server.service and reads the reply
 * as Responses.LoginResponse, the same type Login uses.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class LoginViaProvider : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.LoginResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "login.via.provider";

        [Newtonsoft.Json.JsonProperty("oid")]
        public string OId { get; set; }

        [Newtonsoft.Json.JsonProperty("sub")]
        public string Sub { get; set; }

        [Newtonsoft.Json.JsonProperty("2fa")]
        public string TFA { get; set; }


        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// The JSON name contains a hyphen, which the attribute supplies; the value is written into
        /// the request body as is.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("access-token")]
        public string AccessToken { get; set; }


        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("server.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
        }
    }
}
