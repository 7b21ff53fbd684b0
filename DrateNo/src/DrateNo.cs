using DrateNo.Http;
using DrateNo.Services;
using Newtonsoft.Json;
using System;

namespace DrateNo
{
    /// <summary>
    /// Sign-in token. Assigning it through JwtToken hands it to the shared Request.
    /// </summary>
    [Serializable]
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
        /// <summary>
        /// ExpiresAt and RefreshExpiresAt are kept as the raw numbers the service sends.
        /// </summary>
        [JsonProperty("expires_at")]
        public long ExpiresAt { get; set; }
        [JsonProperty("refresh_expires_at")]
        public long RefreshExpiresAt { get; set; }
        [JsonProperty("user")]
        public TokenUser User { get; set; }
    }

    [Serializable]
    public class TokenUser
    {
        [JsonProperty("uuid")]
        public string UUID { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
    }
    
    /// <summary>
    /// Allows access to the Elrobex™ API
    /// </summary>
    public sealed class DrateNo
    {
        /// <summary>
        /// An HTTP client used to request / receive data
        /// </summary>
        private Request _request;
        /// <summary>
        /// A service for safely managing server tasks
        /// </summary>
        private ServerService _server;
        /// <summary>
        /// A service for safely modify / receive model data
        /// </summary>
        private ModelService _model;

        /// <summary>
        /// Gets the server task service
        /// </summary>
        public ServerService Server => _server;

        /// <summary>
        /// Model data service, sharing the same Request as Server.
        /// </summary>
        public ModelService Model => _model;

        /// <summary>
        /// The URL of the API, used internally to build requests
        /// </summary>
        public const string API_URL = "https://api.elrobex.co/api/v1";

        /// <summary>
        /// Gets the underlying request object
        /// </summary>
        public Request Request => _request;

        /// <summary>
        /// The token received after signing in
        /// </summary>
        private Token _jwtToken;
        public Token JwtToken
        {
            get => _jwtToken;
            set
            {
                _jwtToken = value;
                // Every assignment is passed on to the Request, so the services sharing it pick it
                // up on their next call.
                _request.SetJwtToken(_jwtToken);
            }
        }

        
        /// <summary>
        /// Constructs a new <see cref="DrateNo"/> object
        /// </summary>
        /// <param name="version">Version of the API to use</param>
        public DrateNo(string version)
        {
            // The Request is created first because both services take it and share it. Replacing
            // _request later would not reach them.
            _request = new Request(version);
            _server = new ServerService(_request);
            _model = new ModelService(_request);
        }
        
        /// <summary>
        /// Same effect as SetInstanceURL; the value is read back from the Request.
        /// </summary>
        public string InstanceUrl
        {
            get => _request.InstanceURL;
            set => _request.SetInstanceURL(value);
        }

        /// <summary>
        /// Sets the server's current URL
        /// </summary>
        /// <param name="url">The server's URL</param>
        public void SetInstanceURL(string url)
        {
            _request.SetInstanceURL(url);
        }

        /// <summary>
        /// Sets a plain token on the Request, apart from JwtToken, which is left unchanged.
        /// </summary>
        public void SetToken(string token) => _request.SetToken(token);
    }
}
