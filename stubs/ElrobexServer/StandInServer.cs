// Stand-in for the Elrobex server (see README.md): transport, sessions, REST routes, server.service
// tasks and the look-ups into its data. Every answer is computed from the data file and the request.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ElrobexServer
{
    /// <summary>
    /// A task that can't be done: its reason, and any fields its result carries beside it.
    /// </summary>
    public class TaskError : Exception
    {
        public JObject Fields { get; }

        public TaskError(string message, JObject fields = null) : base(message)
        {
            Fields = fields;
        }
    }

    /// <summary>
    /// A request answered with an HTTP error status and {"message": reason}.
    /// </summary>
    public class HttpFailure : Exception
    {
        public int Status { get; }

        public HttpFailure(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    public partial class StandInServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _basePath;
        private readonly JObject _data;
        private readonly object _lock = new object();
        // Session and access tokens, each with the user it signs in.
        private readonly Dictionary<string, JObject> _sessions = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _jobs = new Dictionary<string, JObject>();

        public StandInServer(string prefix, string data)
        {
            _listener.Prefixes.Add(prefix);
            _basePath = new Uri(prefix).AbsolutePath;
            _data = JObject.Parse(data);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_lock)
                {
                    Handle(context);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                body = Route(context.Request, context.Response).ToString(Formatting.None);
            }
            catch (HttpFailure failure)
            {
                status = failure.Status;
                body = new JObject { ["message"] = failure.Message }.ToString(Formatting.None);
            }
            catch (Exception e)
            {
                status = 500;
                body = new JObject { ["message"] = e.Message }.ToString(Formatting.None);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.Substring(_basePath.Length);
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            bool post = request.HttpMethod == "POST";

            if (post && path == "api/v1/auth/refresh")
            {
                return Refresh(JObject.Parse(body));
            }
            if (post && (path == "server.service" || path == "model.service"))
            {
                var tasks = (JArray)JObject.Parse(body)["tasks"];
                JObject user = tasks.All(t => ((string)t["task"]).StartsWith("login")) ? null : Authenticate(request);
                return new JObject { ["results"] = new JArray(tasks.Select(t => RunTask((JObject)t, user, response))) };
            }
            if (path.StartsWith("api/v1/"))
            {
                JObject user = Authenticate(request);
                try
                {
                    return Rest(request.HttpMethod, path.Substring("api/v1/".Length).Split('/'), request.QueryString, body);
                }
                catch (TaskError e)
                {
                    throw new HttpFailure(404, e.Message);
                }
            }
            throw new HttpFailure(404, "No route " + path);
        }

        private JObject Authenticate(HttpListenerRequest request)
        {
            string token = request.Headers["ELROBEX-Authentication"];
            string authorization = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(token) && authorization != null && authorization.StartsWith("Bearer "))
            {
                token = authorization.Substring("Bearer ".Length);
            }
            if (string.IsNullOrEmpty(token))
            {
                throw new HttpFailure(401, "Not signed in");
            }
            if (!_sessions.TryGetValue(token, out JObject user))
            {
                throw new HttpFailure(401, "Unknown or expired token");
            }
            return user;
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");

        private static string NewId(string kind) => kind + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private JObject Refresh(JObject body)
        {
            string refreshToken = (string)body["RefreshToken"];
            JObject user = _data["users"].Cast<JObject>().FirstOrDefault(u => !string.IsNullOrEmpty(refreshToken) && (string)u["refresh_token"] == refreshToken);
            if (user == null)
            {
                throw new HttpFailure(401, "Unknown refresh token");
            }
            string accessToken = NewToken();
            _sessions[accessToken] = user;
            return new JObject
            {
                ["access_token"] = accessToken,
                ["refresh_token"] = refreshToken,
                ["expires_at"] = Now() + 3600,
                ["refresh_expires_at"] = Now() + 86400,
                ["user"] = new JObject { ["uuid"] = "user-" + user["id"], ["name"] = user["name"], ["email"] = user["email"] }
            };
        }

        private JObject RunTask(JObject task, JObject user, HttpListenerResponse response)
        {
            var result = new JObject { ["task"] = task["task"], ["tag"] = task["tag"] };
            try
            {
                JObject fields = Dispatch((string)task["task"], task, user, response);
                result["result"] = "1";
                result.Merge(fields);
            }
            catch (TaskError e)
            {
                result["result"] = "0";
                result["error"] = e.Message;
                if (e.Fields != null)
                {
                    result.Merge(e.Fields);
                }
            }
            return result;
        }

        private JObject Dispatch(string name, JObject task, JObject user, HttpListenerResponse response)
        {
            switch (name)
            {
                case "login": return Login(task, response);
                case "login.via.provider": return LoginViaProvider(task, response);
                case "functions.list.set": return new JObject { ["groups"] = _data["functions"]["set"] };
                case "functions.list.formula": return new JObject { ["content"] = new JObject { ["groups"] = _data["functions"]["formula"] } };
                case "home.directory": return HomeDirectory(task);
                case "model.list": return new JObject { ["models"] = new JArray(Models.Select(ModelSummary)) };
                case "model.variable.list": return VariableList(task);
                case "model.variable.set": return VariableSet(task);
                case "model.variable.delete": return VariableDelete(task);
                case "workview.get": return (JObject)Workview(Model(task["id"]), task["workviewid"]).DeepClone();
                case "workview.update": return WorkviewUpdate(task);
                case "workview.duplicate": return WorkviewDuplicate(task);
                case "workview.metadata": return WorkviewMetadata(task);
                case "workview.execute.ex": return WorkviewExecute(task);
                case "workview.execute.return": return JobReturn(task, "workview", job => job["job"]);
                case "process.list": return new JObject { ["processes"] = Model(task["id"])["processes"] };
                case "process.execute": return ProcessExecute(task);
                case "cube.value": return CubeValue(task);
                case "cube.update": return CubeUpdate(task, user);
                case "cube.value.trace": return CubeValueTrace(task);
                case "cube.formula.get": return CubeFormulaGet(task);
                case "cube.cell.audit": return CubeCellAudit(task);
                case "cube.cell.audit.return": return JobReturn(task, "audit", AuditPage);
                case "dimension.set.evaluate": return DimensionSetEvaluate(task);
                case "dimension.hierarchy.get": return DimensionHierarchyGet(task);
                case "dimension.hierarchy.search": return DimensionHierarchySearch(task);
                case "dimension.hierarchy.parent.count": return new JObject { ["count"] = Relatives(task, true).Count };
                case "dimension.hierarchy.child.count": return new JObject { ["count"] = Relatives(task, false).Count };
                case "dimension.hierarchy.parent.get": return RelativeGet(task, true);
                case "dimension.hierarchy.child.get": return RelativeGet(task, false);
                case "dimension.alias.get": return DimensionAliasGet(task);
                case "variable.get": return VariableGet(task);
                default: throw new TaskError("Unknown task " + name);
            }
        }

        private JObject Login(JObject task, HttpListenerResponse response)
        {
            JObject user = _data["users"].Cast<JObject>().FirstOrDefault(u => (string)u["username"] == (string)task["username"]);
            if (user == null || (string)user["password"] != (string)task["password"])
            {
                throw new TaskError("Wrong user name or password");
            }
            string code = (string)user["2fa"];
            if (!string.IsNullOrEmpty(code) && code != (string)task["2fa"])
            {
                throw new TaskError(string.IsNullOrEmpty((string)task["2fa"]) ? "Second factor needed" : "Wrong second factor", new JObject { ["2fa"] = 1 });
            }
            return SignIn(user, response);
        }

        private JObject LoginViaProvider(JObject task, HttpListenerResponse response)
        {
            JObject user = _data["users"].Cast<JObject>().FirstOrDefault(u => (string)u["email"] == (string)task["email"]);
            if (user == null || string.IsNullOrEmpty((string)task["access-token"]))
            {
                throw new TaskError("The identity provider did not sign this user in");
            }
            return SignIn(user, response);
        }

        private JObject SignIn(JObject user, HttpListenerResponse response)
        {
            string token = NewToken();
            _sessions[token] = user;
            response.Headers["x-Elrobex-token"] = token;
            return new JObject { ["id"] = user["id"], ["role"] = user["role"], ["name"] = user["name"], ["email"] = user["email"], ["2fa"] = 0 };
        }

        private JObject HomeDirectory(JObject task)
        {
            bool full = (int?)task["full"] == 1;
            return new JObject
            {
                ["models"] = new JArray(Models.Select(m => full ? ModelSummary(m) : new JObject { ["id"] = m["id"], ["name"] = m["name"] })),
                ["activities"] = _data["activities"]
            };
        }

        /// <summary>
        /// A model as Data.Model.Model reads it.
        /// </summary>
        private JObject ModelSummary(JObject model)
        {
            return new JObject
            {
                ["id"] = model["id"],
                ["name"] = model["name"],
                ["variables"] = model["variables"],
                ["processes"] = model["processes"],
                ["styles"] = model["styles"],
                ["workviews"] = new JArray(((JArray)model["workviews"]).Select(w => new JObject { ["id"] = w["id"], ["name"] = w["name"], ["cube"] = w["cube"], ["cubeName"] = w["cubeName"] })),
                ["dimensions"] = new JArray(((JArray)model["dimensions"]).Select(d => new JObject
                {
                    ["id"] = d["id"],
                    ["name"] = d["name"],
                    ["type"] = d["type"],
                    ["date created"] = d["date created"],
                    ["aliases"] = d["aliases"],
                    ["hierarchies"] = new JArray(d["hierarchies"].Select(h => new JObject { ["id"] = h["id"], ["name"] = h["name"], ["dimension"] = d["id"], ["date created"] = d["date created"] }))
                })),
                ["variableCount"] = model["variables"].Count().ToString(),
                ["processCount"] = model["processes"].Count().ToString(),
                ["workviewCount"] = model["workviews"].Count().ToString(),
                ["dimensionCount"] = model["dimensions"].Count().ToString(),
                ["cubeCount"] = model["cubes"].Count().ToString()
            };
        }

        private JToken Rest(string method, string[] route, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (method == "GET" && route.Length == 1 && route[0] == "models")
            {
                return new JArray(Models.Select(m => new JObject
                {
                    ["id"] = m["id"],
                    ["name"] = m["name"],
                    ["cell_count"] = m["cubes"].Sum(c => ((JObject)c["values"]).Count),
                    ["cube_count"] = m["cubes"].Count(),
                    ["dimension_count"] = m["dimensions"].Count(),
                    ["process_count"] = m["processes"].Count(),
                    ["variable_count"] = m["variables"].Count(),
                    ["workview_count"] = m["workviews"].Count(),
                    ["applications"] = new JArray()
                }));
            }
            if (method == "POST" && route.Length == 6 && route[0] == "server" && route[1] == "model" && route[3] == "cube" && route[5] == "cell")
            {
                JObject model = Model(route[2]);
                JObject cube = Cube(model, route[4]);
                string elements = body.Split('&').Select(p => p.Split('=')).Where(p => p[0] == "elements").Select(p => Uri.UnescapeDataString(p[1].Replace('+', ' '))).FirstOrDefault() ?? "";
                return new JObject { ["result"] = "1", ["response"] = JsonConvert.SerializeObject(Formula(model, cube, elements.Split(','))) };
            }
            if (method != "GET" || route.Length < 3 || route[0] != "model")
            {
                throw new HttpFailure(404, "No route " + string.Join("/", route));
            }

            JObject routeModel = Model(route[1]);
            if (route.Length == 3 && route[2] == "dimensions")
            {
                return new JArray(routeModel["dimensions"].Select(d => new JObject
                {
                    ["id"] = d["id"],
                    ["name"] = d["name"],
                    ["type"] = d["type"],
                    ["description_cutoff"] = false,
                    ["short_description"] = d["description"],
                    ["tags"] = d["tags"]
                }));
            }
            JObject dimension = route[2] == "dimension" && route.Length >= 4 ? Dimension(routeModel, route[3]) : throw new HttpFailure(404, "No route " + string.Join("/", route));
            if (route.Length == 4)
            {
                var result = new JObject
                {
                    ["model_id"] = routeModel["id"],
                    ["id"] = dimension["id"],
                    ["name"] = dimension["name"],
                    ["tags"] = dimension["tags"],
                    ["description"] = dimension["description"]
                };
                if (query["alias"] == "true")
                {
                    result["aliases"] = dimension["aliases"];
                }
                return result;
            }
            if (route.Length == 5 && route[4] == "hierarchies")
            {
                return new JArray(dimension["hierarchies"].Select(h => new JObject { ["id"] = h["id"], ["name"] = h["name"] }));
            }
            if (route.Length == 6 && route[4] == "hierarchy")
            {
                JObject hierarchy = Hierarchy(dimension, route[5]);
                string alias = string.IsNullOrEmpty(query["alias"]) ? null : AliasID(dimension, query["alias"]);
                return new JArray(Elements(hierarchy).Select(e => new JObject
                {
                    ["principal"] = e["name"],
                    ["name"] = DisplayName(e, alias),
                    ["type"] = e["type"],
                    ["depth"] = e["depth"]
                }));
            }
            throw new HttpFailure(404, "No route " + string.Join("/", route));
        }

        // Look-ups into the data. Each finds by id or by name and refuses what it does not hold.

        private IEnumerable<JObject> Models => _data["models"].Cast<JObject>();

        private static JObject Find(JToken list, JToken key, string what)
        {
            string name = (string)key;
            return list?.Cast<JObject>().FirstOrDefault(x => (string)x["id"] == name || (string)x["name"] == name)
                ?? throw new TaskError("Unknown " + what + " " + name);
        }

        private JObject Model(JToken key) => Find(_data["models"], key, "model");

        private JObject ModelOfActivity(JToken activityID) => Model(Find(_data["activities"], activityID, "activity")["model"]);

        private static JObject Dimension(JObject model, JToken key) => Find(model["dimensions"], key, "dimension");

        private static JObject Cube(JObject model, JToken key) => Find(model["cubes"], key, "cube");

        private static JObject Workview(JObject model, JToken key) => Find(model["workviews"], key, "workview");

        private static JObject Process(JObject model, JToken key)
        {
            string name = (string)key;
            return model["processes"].Cast<JObject>().FirstOrDefault(p => (string)p["processid"] == name || (string)p["name"] == name)
                ?? throw new TaskError("Unknown process " + name);
        }

        /// <summary>
        /// A dimension's hierarchy by id or name; with none named, its first.
        /// </summary>
        private static JObject Hierarchy(JObject dimension, JToken key)
        {
            return string.IsNullOrEmpty((string)key) ? (JObject)dimension["hierarchies"][0] : Find(dimension["hierarchies"], key, "hierarchy");
        }

        private static List<JObject> Elements(JObject hierarchy) => hierarchy["elements"].Cast<JObject>().ToList();

        private static int IndexOf(JObject hierarchy, string name)
        {
            int index = Elements(hierarchy).FindIndex(e => (string)e["name"] == name);
            return index >= 0 ? index : throw new TaskError("Unknown element " + name);
        }

        private static JObject Element(JObject hierarchy, string name) => Elements(hierarchy)[IndexOf(hierarchy, name)];

        /// <summary>
        /// The elements one level below, read from the parent-first order and depths.
        /// </summary>
        private static List<JObject> Children(JObject hierarchy, string name)
        {
            var elements = Elements(hierarchy);
            int index = IndexOf(hierarchy, name);
            int depth = (int)elements[index]["depth"];
            var children = new List<JObject>();
            for (int i = index + 1; i < elements.Count && (int)elements[i]["depth"] > depth; i++)
            {
                if ((int)elements[i]["depth"] == depth + 1)
                {
                    children.Add(elements[i]);
                }
            }
            return children;
        }

        private static List<JObject> Parents(JObject hierarchy, string name)
        {
            var elements = Elements(hierarchy);
            int index = IndexOf(hierarchy, name);
            int depth = (int)elements[index]["depth"];
            for (int i = index - 1; i >= 0 && depth > 0; i--)
            {
                if ((int)elements[i]["depth"] == depth - 1)
                {
                    return new List<JObject> { elements[i] };
                }
            }
            return new List<JObject>();
        }

        private static string AliasID(JObject dimension, string alias) => (string)Find(dimension["aliases"], alias, "alias")["id"];

        private static string DisplayName(JObject element, string aliasID)
        {
            return aliasID == null ? (string)element["name"] : (string)element["aliases"]?[aliasID] ?? (string)element["name"];
        }
    }
}
