/*
 * Gives callers one async method per model-level server task, all built on the Request handed to
 * the constructor. Each method copies its arguments into a new task object, awaits that task's
 * RunAsync with the stored request, and takes the first entry of the results, casting it to a
 * concrete reply type where one is named. The job-based calls come in pairs:
 * WorkviewExecuteExAsync then WorkviewExecuteReturnAsync, and CubeCellAuditAsync then
 * CubeCellAuditReturnAsync, where the second call takes the job id from the first reply. Formula,
 * trace and value calls flatten their element arrays into one pipe-joined string before sending.
 * The class holds no state beyond the request.
 */
namespace DrateNo.Services
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using global::DrateNo.Responses;
    using global::DrateNo.Tasks;
    using global::DrateNo.Tasks.Dimension.Hierarchy;
    using global::DrateNo.Tasks.Process;
    using global::DrateNo.Tasks.Workview;
    using global::DrateNo.Http;
    using global::DrateNo.Responses.Workview;
    using global::DrateNo.Responses.Dimension.Hierarchy;
    using global::DrateNo.Responses.Cube.Cell;
    using global::DrateNo.Responses.Cube.Formula;
    using global::DrateNo.Responses.Cube.Value;
    using global::DrateNo.Tasks.Cube.Cell;
    using global::DrateNo.Tasks.Cube.Formula;
    using global::DrateNo.Tasks.Cube.Value;
    using global::DrateNo.Tasks.Dimension.Set;
    using global::DrateNo.Responses.Dimension.Set;

    /// <summary>
    /// Wraps model-level server tasks. Each method sends one task and returns only the first
    /// result, Results[0]. The cast throws if the reader built a different response type.
    /// </summary>
    public class ModelService
    {
        /// <summary>
        /// Shared by every call, so all tasks here go out over the same request settings.
        /// </summary>
        private Request _request;

        /// <summary>
        /// The request is stored as given, with no null check here, and every method passes this
        /// same object to RunAsync.
        /// </summary>
        public ModelService(Request request)
        {
            _request = request;
        }

        /// <summary>
        /// The flags map straight onto the task fields. Both default to false.
        /// </summary>
        public async Task<VariableListResponse> VariableListAsync(string modelID, bool ommitLarge = false, bool extended = false)
        {
            // A new task object is built on every call, so calls share no task state, only the
            // request.
            var task = new ModelVariableList()
            {
                ModelID = modelID,
                OmmitLarge = ommitLarge,
                Extended = extended
            };

            // Throws InvalidCastException if the first result is not a VariableListResponse.
            return (VariableListResponse)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<IElrobexTaskResponse> VariableSetAsync(string modelID, string key, string value)
        {
            // Key and value are sent as plain strings, with no conversion or validation in this
            // method.
            var task = new ModelVariableSet()
            {
                ModelID = modelID,
                Key = key,
                Value = value
            };

            // Returns the base response. Callers check Success or Error themselves.
            return (await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// The reply comes back as the base type, so a refusal shows up in Success and Error rather
        /// than as a cast error here.
        /// </summary>
        public async Task<IElrobexTaskResponse> VariableDeleteAsync(string modelID, string key)
        {
            var task = new ModelVariableDelete()
            {
                ModelID = modelID,
                Key = key
            };

            // Results[0] throws ArgumentOutOfRangeException if the results list comes back empty,
            // as in every method of this class.
            return (await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<ModelListResponse> ModelListAsync()
        {
            // ModelList takes no arguments, so every call sends the same task content.
            var task = new ModelList();

            // Models stays null if the reply has no "models" key, because ModelListResponse gives
            // the list no default.
            return (ModelListResponse)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// The name and definition go with the source view id, so the copy can differ from the
        /// source.
        /// </summary>
        public async Task<global::DrateNo.Responses.Workview.Duplicate> WorkviewDuplicateAsync(string modelID, string workviewID, string name, global::DrateNo.Responses.Workview.Definition definition)
        {
            // WorkviewGetAsync returns the same Definition type, so its result can be edited and
            // passed here along with a new name.
            var task = new global::DrateNo.Tasks.Workview.Duplicate()
            {
                ModelID = modelID,
                WorkviewID = workviewID,
                Definition = definition,
                Name = name
            };

            // The Duplicate reply carries the id of the new view.
            return (global::DrateNo.Responses.Workview.Duplicate)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// The whole Definition is sent, not just changed fields, and the reply is returned uncast.
        /// </summary>
        public async Task<IElrobexTaskResponse> WorkviewUpdateAsync(string modelID, string workviewID, global::DrateNo.Responses.Workview.Definition definition)
        {
            var task = new global::DrateNo.Tasks.Workview.Update()
            {
                ModelID = modelID,
                WorkviewID = workviewID,
                Definition = definition
            };

            return (await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Returned as the base type. Any reply keys that the built type does not map end up in
        /// Fields through its extension-data attribute.
        /// </summary>
        public async Task<IElrobexTaskResponse> WorkviewMetadataAsync(string modelID, string workviewID)
        {
            var task = new global::DrateNo.Tasks.Workview.Metadata()
            {
                ModelID = modelID,
                WorkviewID = workviewID
            };

            return (await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Workview.Definition> WorkviewGetAsync(string modelID, string workviewID)
        {
            // Only the model and view ids are set; they alone pick the view to read.
            var task = new global::DrateNo.Tasks.Workview.Get()
            {
                ModelID = modelID,
                WorkviewID = workviewID,
            };

            return (global::DrateNo.Responses.Workview.Definition)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Starts a view run and returns a job reply. WorkviewExecuteReturnAsync then collects or
        /// cancels that job.
        /// </summary>
        public async Task<global::DrateNo.Responses.Workview.ExecuteEx> WorkviewExecuteExAsync(string modelID, string workviewID, string activityID, List<global::DrateNo.Tasks.Workview.Title> titles, global::DrateNo.Responses.Workview.Definition definition, JObject options, bool visualize, string service = "model.service")
        {
            // Options is a raw JObject and goes out unchanged, as do visualize and activityID.
            var task = new global::DrateNo.Tasks.Workview.ExecuteEx()
            {
                ModelID = modelID,
                WorkviewID = workviewID,
                Titles = titles,
                Definition = definition,
                Options = options,
                Visualize = visualize,
                ActivityID = activityID
            };
            // This method forwards its service argument, so the caller can route the job to
            // another service name; the return call takes the same kind of argument.
            return (global::DrateNo.Responses.Workview.ExecuteEx)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Pass the job id from the ExecuteEx reply. Set cancel to true to stop the job instead of
        /// reading it.
        /// </summary>
        public async Task<global::DrateNo.Responses.Workview.ExecuteReturn> WorkviewExecuteReturnAsync(string jobid, bool cancel = false, string service = "model.service")
        {
            // Only the job id and cancel flag are sent. No model or view id is needed at this
            // step.
            var task = new global::DrateNo.Tasks.Workview.ExecuteReturn()
            {
                JobID = jobid,
                Cancel = cancel
            };
            // The result is cast to ExecuteReturn whether or not cancel was set.
            return (global::DrateNo.Responses.Workview.ExecuteReturn)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Elements go as an array here. Trace and value calls send one joined string instead.
        /// </summary>
        public async Task<global::DrateNo.Responses.Cube.Cell.Audit> CubeCellAuditAsync(string activityID, string cubeID, string modelID, string[] elements, Dictionary<string, AuditFileDetail> initialSettings, string service = "model.service")
        {
            global::DrateNo.Tasks.Cube.Cell.Audit task = new global::DrateNo.Tasks.Cube.Cell.Audit()
            {
                // initialSettings maps string keys to AuditFileDetail entries and is passed as
                // given, null included, since nothing here checks it.
                ActivityID = activityID,
                CubeID = cubeID,
                ModelID = modelID,
                Elements = elements,
                InitialSettings = initialSettings
            };
            return (global::DrateNo.Responses.Cube.Cell.Audit)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Follow-up to CubeCellAuditAsync, keyed by the job id from that reply.
        /// </summary>
        public async Task<global::DrateNo.Responses.Cube.Cell.AuditReturn> CubeCellAuditReturnAsync(string jobId, bool cancel = false, string service = "model.service")
        {
            // Mirrors WorkviewExecuteReturnAsync: the job id and cancel flag are the only inputs,
            // and the service argument is forwarded.
            global::DrateNo.Tasks.Cube.Cell.AuditReturn task = new global::DrateNo.Tasks.Cube.Cell.AuditReturn()
            {
                JobID = jobId,
                Cancel = cancel
            };
            return (global::DrateNo.Responses.Cube.Cell.AuditReturn)(await task.RunAsync(_request, service).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Cube.Formula.Get> CubeFormulaGetAsync(string activityID, string cubeID, string modelID, string[] elements)
        {
            var task = new global::DrateNo.Tasks.Cube.Formula.Get()
            {
                // Elements are joined with "|" first, then every "»" becomes "&raquo". Example:
                // {"Sales", "A»B"} gives "Sales|A&raquoB". A null array makes string.Join throw
                // ArgumentNullException before anything is sent.
                ActivityID = activityID,
                CubeID = cubeID,
                ModelID = modelID,
                Elements = string.Join("|", elements).Replace("»", "&raquo"),
            };

            // No service is passed, so the default "model.service" in the formula task's RunAsync
            // is used.
            return (global::DrateNo.Responses.Cube.Formula.Get)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Cube.Value.Trace> CubeValueTraceAsync(string activityID, string cubeID, string modelID, string[] elements)
        {
            var task = new global::DrateNo.Tasks.Cube.Value.Trace()
            {
                // Same encoding as CubeFormulaGetAsync. An empty array yields an empty string, and
                // string.Join treats a null entry as empty, so {"A", null} gives "A|".
                ActivityID = activityID,
                CubeID = cubeID,
                Elements = string.Join("|", elements).Replace("»", "&raquo"),
                ModelID = modelID
            };

            // Like the formula call, the service falls back to the trace task's default
            // "model.service".
            return (global::DrateNo.Responses.Cube.Value.Trace)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// No model id is sent. The tag is echoed back in the response's Tag field.
        /// </summary>
        public async Task<IElrobexTaskResponse> CubeValuesAsync(string activityID, string cubeID, string[] elements, string tag)
        {
            // Tasks.CubeValue resolves to DrateNo.Tasks.CubeValue. Elements get the same join and
            // replace as the formula and trace calls.
            var task = new Tasks.CubeValue()
            {
                ActivityID = activityID,
                CubeID = cubeID,
                Elements = string.Join("|", elements).Replace("»", "&raquo"),
                Tag = tag
            };
            // The result is not cast, so no InvalidCastException can come from this line, though
            // an empty results list still throws.
            return (await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Dimension.Set.Evaluate> DimensionSetEvaluateAsync(string modelID, string dimensionID, global::DrateNo.Responses.Workview.SetInstruction[] instructions)
        {
            // The instructions array is a response-side type reused here as input, and is sent as
            // given.
            var task = new global::DrateNo.Tasks.Dimension.Set.Evaluate()
            {
                ModelID = modelID,
                DimensionID = dimensionID,
                Instructions = instructions
            };

            return (global::DrateNo.Responses.Dimension.Set.Evaluate)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Dimension.Hierarchy.Search> DimensionHierarchySearchAsync(string modelID, string hierarchyID, string dimensionID, string alias, string pattern, int limit)
        {
            // Pattern and limit go to the server unchanged; this method does not range-check
            // limit.
            var task = new global::DrateNo.Tasks.Dimension.Hierarchy.Search()
            {
                ModelID = modelID,
                HierarchyID = hierarchyID,
                Alias = alias,
                DimensionID = dimensionID,
                Limit = limit,
                Pattern = pattern
            };

            return (global::DrateNo.Responses.Dimension.Hierarchy.Search)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        public async Task<global::DrateNo.Responses.Dimension.Hierarchy.Get> DimensionHierarchyGetAsync(string modelID, string hierarchyID, string dimensionID, string alias, int limit)
        {
            // Same fields as the search call without the pattern.
            var task = new global::DrateNo.Tasks.Dimension.Hierarchy.Get()
            {
                ModelID = modelID,
                HierarchyID = hierarchyID,
                Alias = alias,
                DimensionID = dimensionID,
                Limit = limit
            };

            return (global::DrateNo.Responses.Dimension.Hierarchy.Get)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }

        /// <summary>
        /// Always sent with Blocking set to false, whatever the caller wants.
        /// </summary>
        public async Task<global::DrateNo.Responses.Process.Execute> ProcessExecuteAsync(string modelID, string processID, int confirm, List<ProcessFilter> filters)
        {
            var task = new global::DrateNo.Tasks.Process.Execute()
            {
                // Confirm is an integer and filters a list; both go through unchanged, and a null
                // filters list is not replaced here.
                ModelID = modelID,
                ProcessID = processID,
                Blocking = false,
                Confirm = confirm,
                Filters = filters
            };

            return (global::DrateNo.Responses.Process.Execute)(await task.RunAsync(_request).ConfigureAwait(false)).Results[0];
        }
    }
}
