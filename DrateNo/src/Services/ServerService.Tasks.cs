/*
 * Wraps server tasks in awaitable calls. Each method fills a task object, runs it against the
 * shared _request on a service endpoint, and returns the first result of the reply cast to the
 * expected response type. The cast throws if that first result is of another type, and an empty
 * results list makes Results[0] throw.
 */
namespace DrateNo.Services
{
    using global::DrateNo.Http;
    using global::DrateNo.Responses;
    using global::DrateNo.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public partial class ServerService
    {
        public async Task<LoginResponse> LoginAsync(string username, string password, string twoFactor = null)
        {
            var task = new Login()
            {
                Username = username,
                Password = password,
                TFA = string.IsNullOrEmpty(twoFactor) ? null : twoFactor
            };

            return (LoginResponse)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Signs in with the given provider identity fields and access token instead of a password.
        /// </summary>
        public async Task<LoginResponse> LoginViaProviderAsync(string oid, string sub, string name, string email, string accessToken)
        {
            var task = new LoginViaProvider()
            {
                AccessToken = accessToken,
                Email = email,
                Name = name,
                OId = oid,
                Sub = sub
            };

            return (LoginResponse)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// The return and task types are fully qualified because, inside this class, the bare name
        /// HomeDirectory refers to this method.
        /// </summary>
        public async Task<global::DrateNo.Responses.HomeDirectory> HomeDirectory(int full = 0, string service = "model.service")
        {
            var task = new global::DrateNo.Tasks.HomeDirectory()
            {
                Full = full
            };

            return (global::DrateNo.Responses.HomeDirectory)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        public async Task<IElrobexTaskResponse> FunctionsListSet(string format, string service = "server.service")
        {
            var task = new Tasks.Functions.List.Set()
            {
                Format = format
            };

            // Left as the base response type, with no cast.
            return (await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        public async Task<Responses.Functions.List.Formula> FunctionsListFormula(string format = "json", string service = "server.service")
        {
            var task = new Tasks.Functions.List.Formula()
            {
                Format = format
            };

            return (Responses.Functions.List.Formula)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }
    }
}
