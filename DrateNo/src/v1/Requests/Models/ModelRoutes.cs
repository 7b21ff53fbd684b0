/*
 * Adds a GetModels extension on DrateNo that GETs api/v1/models and deserializes the JSON array
 * into Model objects.
 */
using DrateNo.v1.Responses.ModelRoutes;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace DrateNo.v1.Requests.Models
{
    public static class ModelRoutes
    {
        public static async Task<Model[]> GetModels(this DrateNo api)
        {
            return JsonConvert.DeserializeObject<Model[]>(await api.Request.GetAsync($"api/v1/models", true, false));
        }
    }
}
