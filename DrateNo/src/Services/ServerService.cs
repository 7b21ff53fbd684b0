using DrateNo.Http;
using DrateNo.Responses;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace DrateNo.Services
{
    /// <summary>
    /// Provides access to endpoints for executing tasks
    /// </summary>
    public partial class ServerService
    {
        /// <summary>
        /// The base request object
        /// </summary>

        private Request _request;
        /// <summary>
        /// Gets the base request object
        /// </summary>
        public Request Request => _request;

        /// <summary>
        /// Constructs a new <see cref="ServerService"/> object
        /// </summary>
        /// <param name="request">The base request object</param>
        
        public ServerService(Request request)
        {
            // Keeps the caller's Request, so a token set on it later also applies here.
            _request = request;
        }
        
        /// <summary>
        /// Requests a cell's formula 
        /// </summary>
        /// <param name="modelId">Model ID</param>
        /// <param name="cubeId">Cube ID</param>
        /// <param name="elements">Cell elements</param>
        /// <returns>The cell data</returns>
        public async Task<string> GetCellFormulaAsync(string modelId, string cubeId, string[] elements)
        {
            // Elements go as one comma-joined parameter, so {"A","B"} becomes "A,B". A null array
            // throws from string.Join.
            var response = await _request.PostAsync($"api/v1/server/model/{modelId}/cube/{cubeId}/cell", request =>
            {
                request.AddParameter("elements", string.Join(",", elements));
            }, true);
            
            if (string.IsNullOrEmpty(response))
                throw new Exception("No response was received!");

            // The reply is a task envelope whose Response is itself JSON text, so the cell is
            // deserialized a second time.
            var task = JsonConvert.DeserializeObject<ElrobexTaskResponse>(response);

            return JsonConvert.DeserializeObject<string>(task.Response);
        }
    }
}
