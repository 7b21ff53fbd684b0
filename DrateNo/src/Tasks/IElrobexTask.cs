using Newtonsoft.Json;

namespace DrateNo.Tasks
{
    /// <summary>
    /// Request task object to send a task message over a websocket - will transform into JSON for request
    /// </summary>
    public interface IElrobexTask
    {
        /// <summary>
        /// Name of task to send
        /// </summary>
        [JsonProperty("task")]
        string TaskName { get; }

        /// <summary>
        /// Class of expected class type
        /// </summary>
        [JsonIgnore]
        System.Type ResponseType { get; }
    }
}
