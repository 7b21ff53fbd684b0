/*
 * Builds a login task with username, password and a 2fa code, always posting it to server.service
 * since RunAsync takes no service argument, and reads the reply as Responses.LoginResponse.
 */
using DrateNo.Http;
using DrateNo.Responses;
using System;
using System.Threading.Tasks;

namespace DrateNo.Tasks
{
    [Serializable()]
    public class Login : IElrobexTask
    {
        [Newtonsoft.Json.JsonIgnore]
        public Type ResponseType => typeof(Responses.LoginResponse);

        [Newtonsoft.Json.JsonProperty("task")]
        public string TaskName => "login";

        [Newtonsoft.Json.JsonProperty("username")]
        public string Username { get; set; }

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// The JSON name starts with a digit, so the attribute supplies it; unset, it is sent as
        /// null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("2fa")]
        public string TFA { get; set; }

        /// <summary>
        /// Run the current task against Elrobex.
        /// </summary>
        public async Task<ElrobexResponse> RunAsync(Request request)
        {
            return await ElrobexRequest.Create(this).PostAndGetElrobexResponseAsync("server.service", request, useInstanceBaseURL: true).ConfigureAwait(false);
		}
    }
}
