using DrateNo.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace DrateNo.Http
{
    /// <summary>
    /// HTTP Request class for handling network requests and handling ELROBEX tokens
    /// Part of DRATENO
    /// </summary>
    public sealed class Request
    {
        /// <summary>
        /// Internal ELROBEX http client
        /// </summary>
        private HttpClient _client;

        /// <summary>
        /// Generic session token
        /// </summary>
        private string _elrobexToken;

        /// <summary>
        /// JWT token used for bearer authorization
        /// </summary>
        private Token _jwtToken;

        /// <summary>
        /// Server address to send requests to
        /// </summary>
        private string _instanceURL;

        /// <summary>
        /// Get or set the instance URL
        /// </summary>
        public string InstanceURL
        {
            get
            {
                return _instanceURL;
            }
            set
            {
                _instanceURL = value;
            }
        }

        /// <summary>
        /// Set the current instance URL
        /// </summary>
        /// <param name="url">URL to set</param>
        public void SetInstanceURL(string url)
        {
            InstanceURL = url;
        }

        /// <summary>
        /// Set the current ELROBEX websocket token
        /// </summary>
        /// <param name="token">Token string</param>
        public void SetToken(string token)
        {
            _elrobexToken = token;
        }

        /// <summary>
        /// Set the current JWT token
        /// </summary>
        /// <param name="token">JWT token</param>
        public void SetJwtToken(Token token)
        {
            _jwtToken = token;
        }

        /// <summary>
        /// Return base url
        /// </summary>
        /// <param name="uri">Source URI</param>
        /// <returns>Scheme, host and port of the URI</returns>
        private static string GetBaseUrl(Uri uri)
        {
            var uriBuilder = new UriBuilder(uri)
            {
                Path = string.Empty,
                Query = string.Empty,
                Fragment = string.Empty
            };
            return uriBuilder.Uri.ToString();
        }


        /// <summary>
        /// New request object
        /// </summary>
        /// <param name="version">Version of the add in for the User-Agent header </param>
        public Request(string version)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            // The |= adds TLS 1.1 and 1.2 without removing protocols already enabled.
            // ServicePointManager settings are process-wide, so this affects every connection in
            // the app domain.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // This replaces any callback set elsewhere in the process. A certificate is accepted
            // only when there are no policy errors at all.
            ServicePointManager.ServerCertificateValidationCallback = (object _s, X509Certificate _certificate, X509Chain _chain, SslPolicyErrors _sslPolicyErrors) =>
            {
                return _sslPolicyErrors == SslPolicyErrors.None;
            };
            _client = new HttpClient(httpClientHandler);
            // Long-running server jobs need a long timeout. A request that exceeds 25 minutes ends
            // in a TaskCanceledException, not an HttpError.
            _client.Timeout = TimeSpan.FromMinutes(25);

            _client.DefaultRequestHeaders.UserAgent.ParseAdd("ELROBEX Excel V" + version);
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
        }


        /// <summary>
        /// Return contents of an HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="content">The form encoded request body</param>
        /// <param name="useInstanceBaseURL">Prefix the URL with the instance URL</param>
        /// <returns>Response body</returns>
        public async Task<string> PostURLEncodedAsync(string url, FormUrlEncodedContent content, bool useInstanceBaseURL = false)
        {
            // Whatever is in InstanceURL and url is joined as plain text, so one of them must
            // supply the slash between them. If the result is not an absolute URI, new Uri throws
            // UriFormatException before anything is sent.
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri((useInstanceBaseURL ? (InstanceURL + url) : (url))));
            request.Content = content;
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            request.Headers.Add("Accept", "application/json");

            // When a JWT is set, the bearer token takes precedence and the session header is left
            // out. The session header is sent only when no JWT is set.
            if (_jwtToken != null)
            {
                request.Headers.Add("Authorization", "Bearer " + _jwtToken.AccessToken);
            }
            else if (!string.IsNullOrEmpty(_elrobexToken))
            {
                request.Headers.Add("ELROBEX-Authentication", _elrobexToken);
            }

            using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    // The session token is taken from the response only while none is held, so the
                    // first value received is kept until SetToken replaces it.
                    if (string.IsNullOrEmpty(_elrobexToken) && response.Headers.Contains("x-Elrobex-token"))
                    {
                        string[] tokens = response.Headers.GetValues("x-Elrobex-token").ToArray();
                        if (tokens != null && tokens.Length > 0)
                        {
                            _elrobexToken = tokens[0];
                        }
                    }

                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                else
                {
                    // HttpError carries the numeric status and the raw body, so callers can read
                    // the server's error text. This method never refreshes a token on 401.
                    int status = (int)response.StatusCode;
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new HttpError(status, body);
                }
            }
        }

        /// <summary>
        /// Return contents of an HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="json">The HTTP request body in JSON form</param>
        /// <param name="useInstanceBaseURL">Prefix the URL with the instance URL</param>
        /// <param name="isRetry">Whether this call is a retry after a token refresh</param>
        /// <returns>Response body</returns>
        public async Task<string> PostAsync(string url, string json, bool useInstanceBaseURL = false, bool isRetry = false)
        {
            StringContent content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            var builtUri = new Uri(useInstanceBaseURL ? (InstanceURL + url) : (url));

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, builtUri);
            request.Content = content;
            request.Headers.Add("Accept", "application/json");

            if (_jwtToken != null)
            {
                request.Headers.Add("Authorization", "Bearer " + _jwtToken.AccessToken);
            }
            else if (!string.IsNullOrEmpty(_elrobexToken))
            {
                request.Headers.Add("ELROBEX-Authentication", _elrobexToken);
            }

            using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    if (string.IsNullOrEmpty(_elrobexToken) && response.Headers.Contains("x-Elrobex-token"))
                    {
                        string[] tokens = response.Headers.GetValues("x-Elrobex-token").ToArray();
                        if (tokens != null && tokens.Length > 0)
                        {
                            _elrobexToken = tokens[0];
                        }
                    }

                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                else
                {
                    // A refresh is tried only once: the retry call passes isRetry = true, which
                    // stops a loop if the new token is also rejected. Without a refresh token, or
                    // if the refresh fails, the original 401 is thrown below.
                    if (!isRetry && response.StatusCode == HttpStatusCode.Unauthorized && _jwtToken != null && _jwtToken.RefreshToken != null)
                    {
                        // The refresh goes to the host of the failing request, not to InstanceURL,
                        // so an absolute URL on another host refreshes against that host.
                        Token refreshedToken = await RefreshTokenAsync(_jwtToken, builtUri).ConfigureAwait(false);
                        if (refreshedToken != null)
                        {
                            _jwtToken = refreshedToken;
                            // The call recurses so that a fresh HttpRequestMessage and fresh
                            // content are built, because a request message cannot be sent a second
                            // time.
                            return await PostAsync(url, json, useInstanceBaseURL, true);
                        }
                    }

                    int status = (int)response.StatusCode;
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new HttpError(status, body);
                }
            }
        }

        /// <summary>
        /// Return contents of a form encoded HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="addParameters">Adds the form parameters to the request</param>
        /// <param name="useInstanceBaseURL">Prefix the URL with the instance URL</param>
        /// <returns>Response body</returns>
        public async Task<string> PostAsync(string url, Action<FormRequest> addParameters, bool useInstanceBaseURL = false)
        {
            var form = new FormRequest();
            addParameters(form);
            return await PostURLEncodedAsync(url, new FormUrlEncodedContent(form.Parameters), useInstanceBaseURL).ConfigureAwait(false);
        }

        /// <summary>
        /// Return contents of an HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="useInstanceBaseURL">Prefix the URL with the instance URL</param>
        /// <param name="isRetry">Whether this call is a retry after a token refresh</param>
        /// <returns>Response body</returns>
        public async Task<string> GetAsync(string url, bool useInstanceBaseURL = false, bool isRetry = false)
        {
            var builtUri = new Uri(useInstanceBaseURL ? (InstanceURL + url) : (url));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, builtUri);
            request.Headers.Add("Accept", "application/json");

            if (_jwtToken != null)
            {
                request.Headers.Add("Authorization", "Bearer " + _jwtToken.AccessToken);
            }
            else if (!string.IsNullOrEmpty(_elrobexToken))
            {
                request.Headers.Add("ELROBEX-Authentication", _elrobexToken);
            }

            using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    if (string.IsNullOrEmpty(_elrobexToken) && response.Headers.Contains("x-Elrobex-token"))
                    {
                        string[] tokens = response.Headers.GetValues("x-Elrobex-token").ToArray();
                        if (tokens != null && tokens.Length > 0)
                        {
                            _elrobexToken = tokens[0];
                        }
                    }
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                else
                {
                    if (!isRetry && response.StatusCode == HttpStatusCode.Unauthorized && _jwtToken != null && _jwtToken.RefreshToken != null)
                    {
                        // Same single-retry rule as PostAsync. The refresh target is the base of
                        // the failing URI.
                        Token refreshedToken = await RefreshTokenAsync(_jwtToken, builtUri).ConfigureAwait(false);
                        if (refreshedToken != null)
                        {
                            _jwtToken = refreshedToken;
                            return await GetAsync(url, useInstanceBaseURL, true);
                        }
                    }

                    int status = (int)response.StatusCode;
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new HttpError(status, body);
                }
            }
        }

        /// <summary>
        /// Return contents of an HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="authorizationHeader">Used as the HTTP Authorization header if provided</param>
        /// <returns>Response body</returns>
        public async Task<string> GetRawAsync(string url, string authorizationHeader = null)
        {
            // No session or JWT header is added and no refresh is tried. Only the caller's
            // authorization header, if given, is sent.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (!string.IsNullOrEmpty(authorizationHeader))
                {
                    request.Headers.Add("Authorization", authorizationHeader);
                    
                }

                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        int status = (int)response.StatusCode;
                        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new HttpError(status, body);
                    }
                }
            }
        }

        /// <summary>
        /// Return contents of an HTTP request as a string
        /// </summary>
        /// <param name="url">Absolute URL</param>
        /// <param name="payload">The HTTP request body in JSON form</param>
        /// <param name="authorizationHeader">Used as the HTTP Authorization header if provided</param>
        /// <returns>Response body</returns>
        public async Task<string> PostRawAsync(string url, string payload = "", string authorizationHeader = null)
        {
            // Like GetRawAsync, this ignores the stored tokens. An empty payload still sends a
            // JSON content type.
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                StringContent content = new StringContent(payload, System.Text.Encoding.UTF8, "application/json");
                request.Content = content;

                if (!string.IsNullOrEmpty(authorizationHeader))
                {
                    request.Headers.Add("Authorization", authorizationHeader);
                }

                request.Headers.Add("Accept", "application/json");

                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        int status = (int)response.StatusCode;
                        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new HttpError(status, body);
                    }
                }
            }
        }

        /// <summary>
        /// Request a new JWT token using the refresh token
        /// </summary>
        /// <param name="jwtToken">Current JWT token</param>
        /// <param name="originalUri">URI of the request that failed, used to find the server</param>
        /// <returns>The new token, or null if the refresh failed</returns>
        private async Task<Token> RefreshTokenAsync(Token jwtToken, Uri originalUri)
        {
            // The anonymous object takes its property name from the member, so the body is
            // {"RefreshToken": "..."}.
            StringContent content = new StringContent(JsonConvert.SerializeObject(new { jwtToken.RefreshToken }), System.Text.Encoding.UTF8, "application/json");

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(GetBaseUrl(originalUri) + "api/v1/auth/refresh"));
            request.Content = content;
            request.Headers.Add("Accept", "application/json");
            // The expired access token is sent along with the refresh token.
            request.Headers.Add("Authorization", "Bearer " + jwtToken.AccessToken);

            using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    // A body that fails to parse, or that parses to null, throws here and is
                    // swallowed. The method then returns null, which makes the caller throw the
                    // original 401.
                    try
                    {
                        Token refreshedToken = JsonConvert.DeserializeObject<Token>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        // A response without an access token counts as a failed refresh, so an
                        // empty bearer value is never stored.
                        if (string.IsNullOrEmpty(refreshedToken.AccessToken))
                        {
                            return null;
                        }
                        return refreshedToken;
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Collects the parameters of a form encoded request
    /// </summary>
    public sealed class FormRequest
    {
        internal List<KeyValuePair<string, string>> Parameters { get; } = new List<KeyValuePair<string, string>>();

        public void AddParameter(string name, string value)
        {
            Parameters.Add(new KeyValuePair<string, string>(name, value));
        }
    }
}
