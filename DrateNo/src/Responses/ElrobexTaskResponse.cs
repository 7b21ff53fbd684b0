/*
 * Turns a batch reply into typed results. Deserialize passes the JSON and a list of expected types
 * to ElrobexTaskResponseConverter, which reads the "results" array and deserializes each entry as
 * the type at the same position. The first converter built scans the loaded assemblies for types
 * assignable to IElrobexTaskResponse. It caches a closed JsonConvert.DeserializeObject<T> for each
 * type in static state that all instances share, guarded by a lock and a volatile flag. The other
 * classes are response shapes mapped to JSON names.
 */
namespace DrateNo.Responses
{
    using global::DrateNo.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    [Serializable]
    public class HomeDirectory : IElrobexTaskResponse
    {
        /// <summary>
        /// Models and Activities stay raw JSON tokens and are not mapped to typed objects here.
        /// </summary>
        [JsonProperty(PropertyName = "models")]
        public JToken Models { get; set; }

        [JsonProperty(PropertyName = "activities")]
        public JToken Activities { get; set; }
    }

    [Serializable]
    public class ElrobexResponse
    {
        [JsonProperty(PropertyName = "results")]
        public List<IElrobexTaskResponse> Results { get; set; }

        /// <summary>
        /// types must hold one entry per element of the reply's "results" array, in the same order,
        /// because entry i is read as types[i].
        /// </summary>
        public static ElrobexResponse Deserialize(string data, Type[] types)
        {
            return JsonConvert.DeserializeObject<ElrobexResponse>(data, new ElrobexTaskResponseConverter(types));
        }

        internal class ElrobexTaskResponseConverter : CustomCreationConverter<ElrobexResponse>
        {
            /// <summary>
            /// Built once per AppDomain, and given each type first read after that. It maps each
            /// response type to a closed JsonConvert.DeserializeObject&lt;T&gt;.
            /// </summary>
            private static ConcurrentDictionary<Type, MethodInfo> s_deserializers;

            /// <summary>
            /// The generic DeserializeObject&lt;T&gt;(string, JsonSerializerSettings) overload,
            /// kept so that types found after the first scan can still be closed in GetOrAdd.
            /// </summary>
            private static MethodInfo s_jsonConvertFunction;

            /// <summary>
            /// Shared by every result: $type hints in the reply are ignored, and JSON nulls leave
            /// the property's default value instead of overwriting it.
            /// </summary>
            private static readonly JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore
            };

            private Type[] _types;

            internal ElrobexTaskResponseConverter(Type[] types)
            {
                _types = types;
                // Fast path without the lock. The flag is volatile and set last, so a thread that
                // sees true also sees the filled s_deserializers and s_jsonConvertFunction.
                if (s_initialized)
                {
                    return;
                }

                lock (s_lock)
                {
                    // Checked again under the lock, because another thread may have finished the
                    // setup while this one waited.
                    if (s_initialized)
                    {
                        return;
                    }

                    var interfaceType = typeof(IElrobexTaskResponse);
                    // Scans the assemblies loaded at this moment, skipping the types an assembly
                    // cannot load. Types loaded later get their entry when first read.
                    var responseTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly =>
                    {
                        try
                        {
                            return assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            return e.Types.Where(type => type != null).ToArray();
                        }
                    }).Where(type => interfaceType.IsAssignableFrom(type)).ToArray();

                    // Matched by exact parameter types, so among the generic DeserializeObject
                    // methods only the (string, JsonSerializerSettings) overload is picked.
                    var parameterTypes = new[] { typeof(string), typeof(JsonSerializerSettings) };
                    var jsonConvertFunction = typeof(JsonConvert).GetMethods(BindingFlags.Public | BindingFlags.Static)
                        .Where(methodInfo => methodInfo.Name.Equals("DeserializeObject", StringComparison.InvariantCulture))
                        .Where(methodInfo => methodInfo.IsGenericMethod)
                        .Where(methodInfo => methodInfo.GetParameters().Select(paramInfo => paramInfo.ParameterType).SequenceEqual(parameterTypes))
                        .FirstOrDefault();

                    // When no overload matches, the throw leaves s_initialized false, so the next
                    // converter that is built runs the scan again.
                    if (jsonConvertFunction == null)
                    {
                        throw new Exception("DrateNo Json Deserializer not found.");
                    }

                    s_jsonConvertFunction = jsonConvertFunction;
                    s_deserializers = new ConcurrentDictionary<Type, MethodInfo>();
                    for (var i = 0; i < responseTypes.Length; ++i)
                    {
                        // The scan yields each type once, so no key is added twice.
                        s_deserializers.TryAdd(responseTypes[i], jsonConvertFunction.MakeGenericMethod(responseTypes[i]));
                    }

                    s_initialized = true;
                }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                            JsonSerializer serializer)
            {
                // ReadJson is overridden, so the reply is built by CreateElrobexResponse from the
                // loaded object rather than populated into the instance from Create.
                JObject jObject = JObject.Load(reader);
                return CreateElrobexResponse(objectType, jObject);
            }

            public override ElrobexResponse Create(Type objectType)
            {
                return new ElrobexResponse();
            }

            private static object s_lock = new object();
            private static volatile bool s_initialized = false;

            private ElrobexResponse CreateElrobexResponse(Type objectType, JObject jObject)
            {
                var responses =
                    new List<IElrobexTaskResponse>();
                // The reply must carry a "results" array, and its element count drives the loop: a
                // reply with three entries reads _types[0] through _types[2].
                var results = jObject["results"].Children().ToList();
                for (var i = 0; i < results.Count; ++i)
                {
                    // Each entry is written back to JSON text and parsed again through the cached
                    // closed method. For example, a LoginResponse entry goes through
                    // DeserializeObject<LoginResponse>(text, settings).
                    var response =
                        (IElrobexTaskResponse)s_deserializers.GetOrAdd(_types[i], type => s_jsonConvertFunction.MakeGenericMethod(type)).Invoke(null, new object[] { results[i].ToString(), settings });
                    responses.Add(response);
                }

                return new ElrobexResponse
                {
                    Results = responses
                };
            }
        }
    }

    [Serializable]
    public class LoginResponse : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "id")]
        public long ID { get; set; }

        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "2fa")]
        public int TFA { get; set; }
    }

    [Serializable]
    public class ModelListResponse : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "models")]
        public List<Data.Model.Model> Models { get; set; }
    }

    [Serializable]
    public class VariableListResponse : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "variables")]
        public List<Data.Variable> Variables { get; set; }
    }

    [Serializable]
    public class WorkviewExecuteExResponse : IElrobexTaskResponse
    {
        [JsonProperty(PropertyName = "jobid")]
        public string JobID { get; set; }
    }
}
