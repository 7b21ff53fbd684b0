using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace DrateNo.Http
{
    /// <summary>
    /// HTTP failure carrying the status code and the raw body.
    /// </summary>
    public class HttpError : Exception
    {
        public int Code { get; }

        public string Content { get; }

        public HttpError(int code, string content) : base(GenerateMessage(code, content))
        {
            Code = code;
            Content = content;
        }

        /// <summary>
        /// Builds "HTTP Error - Code: 500", then adds ", Content: x" when the body is JSON with a
        /// "message" key.
        /// </summary>
        private static string GenerateMessage(int code, string content)
        {
            string message = string.Format("HTTP Error - Code: {0}", code);

            // A body that is not JSON must not hide the status code.
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    // This means we recived a json response with error infromation
                    JObject obj = JObject.Parse(content);
                    // A JSON body without "message" leaves just the code.
                    if(obj["message"] != null)
                        message += string.Format(", Content: {0}", obj["message"]);
                }
            }
            catch (JsonReaderException)
            {
                //checking if this is a json error response from server otherwise leave message blank
            }

            return message;
        }

        /// <summary>
        /// Returns only the built message, without the type name or stack trace.
        /// </summary>
        public override string ToString() => Message;
    }
}
