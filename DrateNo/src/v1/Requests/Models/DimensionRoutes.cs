/*
 * Adds extension methods on DrateNo that GET dimension, hierarchy and element data for a model and
 * deserialize the JSON into response types. Each method builds a relative path from the IDs,
 * awaits api.Request.GetAsync and passes the string straight to JsonConvert. GetElementsTree
 * requests the same path as GetElementsFlat and then nests the result by depth.
 */
using DrateNo.Utility;
using DrateNo.v1.Responses.DimensionRoutes;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace DrateNo.v1.Requests.Models
{
    public static class DimensionRoutes
    {
        public static async Task<Dimension[]> GetDimensions(this DrateNo api, string modelId)
        {
            return JsonConvert.DeserializeObject<Dimension[]>(await api.Request.GetAsync($"api/v1/model/{modelId}/dimensions", true, false).ConfigureAwait(false));
        }

        public static async Task<DimensionData> GetDimension(this DrateNo api, string modelId, string dimensionId, bool withAliases = false)
        {
            // withAliases only appends ?alias=true; when false the path has no query string at
            // all.
            return JsonConvert.DeserializeObject<DimensionData>(await api.Request.GetAsync($"api/v1/model/{modelId}/dimension/{dimensionId}{(withAliases ? "?alias=true" : "")}", true, false));
        }

        public static async Task<Hierarchy[]> GetHierarchies(this DrateNo api, string modelId, string dimensionId)
        {
            return JsonConvert.DeserializeObject<Hierarchy[]>(await api.Request.GetAsync($"api/v1/model/{modelId}/dimension/{dimensionId}/hierarchies", true, false).ConfigureAwait(false));
        }

        public static async Task<Element[]> GetElementsFlat(this DrateNo api, string modelId, string dimensionId, string hierarchyId, string alias = null)
        {
            // The alias is URL-escaped, so an alias such as "Q1 Totals" is sent as Q1%20Totals; a
            // null or empty alias adds no query.
            return JsonConvert.DeserializeObject<Element[]>(await api.Request.GetAsync($"api/v1/model/{modelId}/dimension/{dimensionId}/hierarchy/{hierarchyId}{(string.IsNullOrEmpty(alias) ? "" : "?alias=" + Uri.EscapeDataString(alias))}", true, false).ConfigureAwait(false));
        }

        public static async Task<TreeNode<Element>> GetElementsTree(this DrateNo api, string modelId, string dimensionId, string hierarchyId, string alias = null)
        {
            // BuildTree attaches each element to the latest element one level shallower, so the
            // reply must list elements in depth-first order with correct depths.
            return ElementUtilities.BuildTree(JsonConvert.DeserializeObject<Element[]>(await api.Request.GetAsync($"api/v1/model/{modelId}/dimension/{dimensionId}/hierarchy/{hierarchyId}{(string.IsNullOrEmpty(alias) ? "" : "?alias=" + Uri.EscapeDataString(alias))}", true, false).ConfigureAwait(false)));
        }
    }
}
