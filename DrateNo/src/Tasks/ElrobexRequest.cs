using DrateNo.Http;
using DrateNo.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrateNo.Tasks
{

    /// <summary>
    /// Holds a batch of tasks plus one expected response type per task, index for index, so replies
    /// can be typed in order.
    /// </summary>
    public class ElrobexRequest
    {
        [Serializable()]
        public class ElrobexTaskContainer
        {
            [JsonProperty("tasks")]
            public IElrobexTask[] Tasks;
        }

        /// <summary>
        /// Must stay the same length and order as _types.
        /// </summary>
        private IElrobexTask[] _tasks;

		[JsonIgnore]
		private string _response;
		[JsonIgnore]
		private Type[] _types;

		/// <summary>
		/// Create a new Elrobex request for a single task.
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		public static ElrobexRequest Create(IElrobexTask task)
		{
			ElrobexRequest request = new ElrobexRequest();
			// A single task gives arrays of length one.
			request._types = new Type[1];
			request._tasks = new IElrobexTask[1];

			request._types[0] = task.ResponseType;
			request._tasks[0] = task;

			return request;
		}

		/// <summary>
		/// Create a new Elrobex request for multiple tasks.
		/// </summary>
		/// <param name="tasks"></param>
		/// <returns></returns>
		public static ElrobexRequest Create(List<IElrobexTask> tasks)
		{
			ElrobexRequest request = new ElrobexRequest();
			// The list is copied, so later changes to the list do not reach the request. Tasks
			// within it are not copied.
			request._tasks = tasks.ToArray();
			request._types = new Type[tasks.Count];

			for(int i=0;i<tasks.Count;i++)
			{
				request._types[i] = tasks[i].ResponseType;
			}

			return request;
		}

		/// <summary>
		/// Create a new Elrobex request for multiple tasks.
		/// </summary>
		/// <param name="tasks"></param>
		/// <returns></returns>
		public static ElrobexRequest Create(IElrobexTask[] tasks)
		{
			ElrobexRequest request = new ElrobexRequest();
			// The caller's array is kept by reference, so later changes to it change what is
			// posted.
			request._tasks = tasks;
			request._types = new Type[tasks.Length];

			for (int i = 0; i < tasks.Length; i++)
			{
				request._types[i] = tasks[i].ResponseType;
			}

			return request;
		}

		/// <summary>
		/// Wraps the tasks as {"tasks":[...]}. Each task is serialized by its runtime type, so its
		/// own JsonProperty names apply.
		/// </summary>
		private string ToJson()
		{
			// Task container to group tasks together (and not forget the word "tasks"!)
			ElrobexTaskContainer taskContainer = new ElrobexTaskContainer();
			taskContainer.Tasks = new IElrobexTask[_tasks.Length];
			for(int i=0;i<_tasks.Length;i++)
			{
				taskContainer.Tasks[i] = _tasks[i];
			}

			// Plain JSON!
			return Newtonsoft.Json.JsonConvert.SerializeObject(taskContainer, Formatting.None);
		}


		/// <summary>
		/// Post the current tasks to Elrobex
		/// </summary>
		/// <param name="url">URL to post to.</param>
		/// <param name="request">Request object.</param>
		/// <returns></returns>
		public async Task<string> PostAsync(string url, Request request, bool useInstanceBaseURL = false)
		{
			// The raw reply is kept on the instance; each post overwrites it.
			_response = await request.PostAsync(url, ToJson(), useInstanceBaseURL).ConfigureAwait(false);
			return _response;
		}

		/// <summary>
		/// Post the current tasks to Elrobex
		/// </summary>
		/// <param name="url">URL to post to.</param>
		/// <param name="request">Request object.</param>
		/// <returns></returns>
		public async Task<ElrobexResponse> PostAndGetElrobexResponseAsync(string url, Request request, bool useInstanceBaseURL = false)
		{
			string json = await this.PostAsync(url, request, useInstanceBaseURL).ConfigureAwait(false);
			// _types gives the type for each reply in task order. A mismatch in count or order
			// would mis-type the replies.
			return ElrobexResponse.Deserialize(json, _types);
		}

		/// <summary>
		/// Post and get JObject returned from the server. Used primarilly for tasks whose reply is not documented (ie undocumented behaviour).
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public async Task<JObject> PostAndGetJsonObjectAsync(string url, Request request, bool useInstanceBaseURL = false)
		{
			// JObject.Parse throws if the reply is not a JSON object.
			string json = await this.PostAsync(url, request, useInstanceBaseURL).ConfigureAwait(false);
			return JObject.Parse(json);
		}

	}
}
