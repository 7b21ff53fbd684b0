// Stand-in for the Elrobex server (see README.md): the model.service tasks, computed from the data
// file's models. Rules are stored text and are never evaluated.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElrobexServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// Audit records one cube.cell.audit.return page holds at most.
        /// </summary>
        private const int AuditPageSize = 2;

        private JObject ModelOf(JObject task) => string.IsNullOrEmpty((string)task["id"]) ? ModelOfActivity(task["activityid"]) : Model(task["id"]);

        private JObject VariableList(JObject task)
        {
            bool omitLarge = (bool?)task["omitlarge"] == true;
            return new JObject
            {
                ["variables"] = new JArray(Model(task["id"])["variables"].Select(v =>
                {
                    var variable = (JObject)v.DeepClone();
                    bool omitted = omitLarge && ((string)v["value"] ?? "").Length > 256;
                    variable["value"] = omitted ? null : v["value"];
                    variable["valueOmitted"] = omitted;
                    return variable;
                }))
            };
        }

        private static JObject Variable(JObject model, JToken key)
        {
            return model["variables"].Cast<JObject>().FirstOrDefault(v => (string)v["key"] == (string)key)
                ?? throw new TaskError("Unknown variable " + key);
        }

        private JObject VariableSet(JObject task)
        {
            JObject model = Model(task["id"]);
            JObject variable = model["variables"].Cast<JObject>().FirstOrDefault(v => (string)v["key"] == (string)task["key"]);
            if (variable == null)
            {
                variable = new JObject { ["key"] = task["key"], ["date created"] = Now(), ["is locked"] = false, ["locked by id"] = 0, ["owner id"] = long.TryParse((string)model["id"], out long owner) ? owner : 0 };
                ((JArray)model["variables"]).Add(variable);
            }
            variable["value"] = task["value"];
            variable["date modified"] = Now();
            return new JObject();
        }

        private JObject VariableDelete(JObject task)
        {
            Variable(Model(task["id"]), task["key"]).Remove();
            return new JObject();
        }

        private JObject VariableGet(JObject task) => new JObject { ["value"] = Variable(ModelOfActivity(task["activityid"]), task["variable"])["value"] };

        /// <summary>
        /// A definition as sent back by a caller, less the status fields of the reply it was read from.
        /// </summary>
        private static JObject StoredDefinition(JToken definition)
        {
            var copy = (JObject)(definition as JObject ?? throw new TaskError("No definition given")).DeepClone();
            foreach (string key in new[] { "task", "tag", "result", "error", "message", "abort" })
            {
                copy.Remove(key);
            }
            copy["date modified"] = DateTime.UtcNow;
            return copy;
        }

        private JObject WorkviewUpdate(JObject task)
        {
            JObject stored = Workview(Model(task["id"]), task["workviewid"]);
            JObject definition = StoredDefinition(task["definition"]);
            definition["id"] = stored["id"];
            stored.Replace(definition);
            return new JObject();
        }

        private JObject WorkviewDuplicate(JObject task)
        {
            JObject model = Model(task["id"]);
            JObject source = Workview(model, task["workviewid"]);
            JObject definition = StoredDefinition(task["definition"] as JObject ?? source);
            definition["id"] = NewId("wv");
            definition["name"] = task["name"];
            ((JArray)model["workviews"]).Add(definition);
            return new JObject { ["id"] = definition["id"] };
        }

        private JObject WorkviewMetadata(JObject task)
        {
            JObject model = Model(task["id"]);
            JObject workview = Workview(model, task["workviewid"]);
            JObject cube = Cube(model, workview["cube"]);
            return new JObject
            {
                ["name"] = workview["name"],
                ["cube"] = cube["id"],
                ["cubeName"] = cube["name"],
                ["dimensions"] = new JArray(CubeDimensions(model, cube).Select(d => d["name"]))
            };
        }

        private JObject JobReturn(JObject task, string kind, Func<JObject, JToken> read)
        {
            string jobID = (string)task["jobid"];
            if (jobID == null || !_jobs.TryGetValue(jobID, out JObject job) || (string)job["kind"] != kind)
            {
                throw new TaskError("Unknown job " + jobID);
            }
            _jobs.Remove(jobID);
            if ((bool?)task["cancel"] == true)
            {
                return new JObject { ["job"] = new JObject { ["id"] = jobID, ["status"] = "cancelled" } };
            }
            return new JObject { ["job"] = read(job) };
        }

        private static List<JObject> CubeDimensions(JObject model, JObject cube) => cube["dimensions"].Select(d => Dimension(model, d)).ToList();

        /// <summary>
        /// Element names as DrateNo joins them with "|", where a name's "»" arrives as "&amp;raquo".
        /// </summary>
        private static string[] JoinedElements(JToken elements) => ((string)elements ?? "").Split('|').Select(e => e.Replace("&raquo", "»")).ToArray();

        /// <summary>
        /// Checks that the names give one element of each of the cube's dimensions, in order.
        /// </summary>
        private static List<JObject> CheckCell(JObject model, JObject cube, string[] names)
        {
            var dimensions = CubeDimensions(model, cube);
            if (names.Length != dimensions.Count)
            {
                throw new TaskError("Cube " + cube["name"] + " needs " + dimensions.Count + " elements");
            }
            for (int i = 0; i < names.Length; i++)
            {
                IndexOf(Hierarchy(dimensions[i], null), names[i]);
            }
            return dimensions;
        }

        /// <summary>
        /// A leaf cell's stored value, or a consolidated cell's sum of its leaf cells.
        /// </summary>
        private static double CellValue(JObject model, JObject cube, string[] names)
        {
            var dimensions = CheckCell(model, cube, names);
            for (int i = 0; i < names.Length; i++)
            {
                var children = Children(Hierarchy(dimensions[i], null), names[i]);
                if (children.Count > 0)
                {
                    return children.Sum(child => CellValue(model, cube, WithElement(names, i, (string)child["name"])));
                }
            }
            return (double?)cube["values"][string.Join("|", names)] ?? 0;
        }

        private static string[] WithElement(string[] names, int index, string name)
        {
            var copy = (string[])names.Clone();
            copy[index] = name;
            return copy;
        }

        private JObject CubeValue(JObject task)
        {
            JObject model = ModelOfActivity(task["activityid"]);
            return new JObject { ["value"] = CellValue(model, Cube(model, task["cubeid"]), JoinedElements(task["elements"])) };
        }

        private JObject CubeValueTrace(JObject task)
        {
            JObject model = ModelOf(task);
            JObject cube = Cube(model, task["cubeid"]);
            string[] names = JoinedElements(task["elements"]);
            var dimensions = CheckCell(model, cube, names);
            var children = new JArray();
            // A consolidated cell is traced through its first consolidated element's children.
            for (int i = 0; i < names.Length && children.Count == 0; i++)
            {
                foreach (var child in Children(Hierarchy(dimensions[i], null), names[i]))
                {
                    string[] childNames = WithElement(names, i, (string)child["name"]);
                    children.Add(new JObject { ["elements"] = new JArray(childNames), ["value"] = CellValue(model, cube, childNames) });
                }
            }
            return new JObject { ["elements"] = new JArray(names), ["value"] = CellValue(model, cube, names), ["children"] = children };
        }

        private static string Formula(JObject model, JObject cube, string[] names)
        {
            CheckCell(model, cube, names);
            return (string)cube["rules"]?[string.Join("|", names)] ?? "";
        }

        private JObject CubeFormulaGet(JObject task)
        {
            JObject model = ModelOf(task);
            return new JObject { ["formula"] = Formula(model, Cube(model, task["cubeid"]), JoinedElements(task["elements"])) };
        }

        private JObject CubeUpdate(JObject task, JObject user)
        {
            JObject model = ModelOfActivity(task["activityid"]);
            JObject cube = Cube(model, task["cubeid"]);
            JObject definition = task["definition"] as JObject ?? throw new TaskError("No definition given");
            var writes = new List<Tuple<JObject, string[], double>>();
            foreach (var update in definition["updates"] ?? new JArray())
            {
                if (!double.TryParse((string)update["value"], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    throw new TaskError("Not a number: " + update["value"]);
                }
                writes.Add(Tuple.Create(cube, update["elements"].Select(e => (string)e).ToArray(), value));
            }
            if (definition["source"] is JObject source && !string.IsNullOrEmpty((string)source["cell"]))
            {
                int operation = (int?)definition["operation"]?["type"] ?? 0;
                if (operation != 0)
                {
                    throw new TaskError("Unknown operation " + operation);
                }
                JObject sourceCube = string.IsNullOrEmpty((string)source["cube"]) ? cube : Cube(model, source["cube"]);
                writes.Add(Tuple.Create(sourceCube, JoinedElements(source["cell"]), (double)source["value"]));
            }

            // Every target is checked before anything is written.
            foreach (var write in writes)
            {
                var dimensions = CheckCell(model, write.Item1, write.Item2);
                for (int i = 0; i < dimensions.Count; i++)
                {
                    if (Children(Hierarchy(dimensions[i], null), write.Item2[i]).Count > 0)
                    {
                        throw new TaskError("Cell " + string.Join("|", write.Item2) + " is consolidated and can't be written");
                    }
                }
            }
            foreach (var write in writes)
            {
                string key = string.Join("|", write.Item2);
                double original = (double?)write.Item1["values"][key] ?? 0;
                write.Item1["values"][key] = write.Item3;
                ((JArray)write.Item1["audit"]).Add(new JObject
                {
                    ["cell"] = key,
                    ["timestamp"] = DateTime.UtcNow.ToString("o"),
                    ["original"] = original.ToString(CultureInfo.InvariantCulture),
                    ["modified"] = write.Item3.ToString(CultureInfo.InvariantCulture),
                    ["user"] = user["username"]
                });
            }
            return new JObject { ["updated"] = writes.Count };
        }

        private JObject CubeCellAudit(JObject task)
        {
            JObject model = ModelOf(task);
            JObject cube = Cube(model, task["cubeid"]);
            string[] names = (task["elements"] ?? new JArray()).Select(e => (string)e).ToArray();
            CheckCell(model, cube, names);
            string jobID = NewId("audit");
            _jobs[jobID] = new JObject
            {
                ["kind"] = "audit",
                ["id"] = jobID,
                ["model"] = model["id"],
                ["cube"] = cube["id"],
                ["cell"] = string.Join("|", names),
                ["settings"] = task["initial_settings"]
            };
            return new JObject { ["jobid"] = jobID };
        }

        /// <summary>
        /// One page of a cell's audit records, read from the cube's log after the offset that the
        /// initial settings give, up to the log's length when the first page was read.
        /// </summary>
        private JToken AuditPage(JObject job)
        {
            JObject cube = Cube(Model(job["model"]), job["cube"]);
            var log = (JArray)cube["audit"];
            string logName = cube["id"] + ".log";
            JToken settings = job["settings"]?.Type == JTokenType.Object ? job["settings"][logName] : null;
            int position = (int?)settings?["offset"] ?? 0;
            int length = (int?)settings?["initial_file_length"] ?? log.Count;
            var records = new JArray();
            bool hasMore = false;
            for (; position < length && position < log.Count; position++)
            {
                var record = (JObject)log[position];
                if ((string)record["cell"] != (string)job["cell"])
                {
                    continue;
                }
                if (records.Count == AuditPageSize)
                {
                    hasMore = true;
                    break;
                }
                records.Add(new JObject { ["timestamp"] = record["timestamp"], ["original"] = record["original"], ["modified"] = record["modified"], ["user"] = record["user"] });
            }
            return new JObject
            {
                ["id"] = job["id"],
                ["status"] = "completed",
                ["result"] = new JObject
                {
                    ["records"] = records,
                    ["has_more"] = hasMore,
                    ["byte_read_limit"] = false,
                    ["row_read_limit"] = hasMore,
                    ["file_info"] = new JObject { [logName] = new JObject { ["offset"] = position, ["initial_file_length"] = length } }
                }
            };
        }

        /// <summary>
        /// Runs set instructions in order: add appends the named elements, remove takes them out,
        /// children appends each named element's children.
        /// </summary>
        private static List<Tuple<JObject, JObject>> EvaluateSet(JObject dimension, JToken instructions)
        {
            var result = new List<Tuple<JObject, JObject>>();
            foreach (var instruction in instructions)
            {
                string action = (string)instruction["action"];
                if (action != "add" && action != "remove" && action != "children")
                {
                    throw new TaskError("Unknown set action " + action);
                }
                foreach (var item in instruction["set"] ?? new JArray())
                {
                    JObject hierarchy = Hierarchy(dimension, item["hierarchy"]);
                    string name = (string)item["name"];
                    JObject element = Element(hierarchy, name);
                    if (action == "add")
                    {
                        result.Add(Tuple.Create(hierarchy, element));
                    }
                    else if (action == "remove")
                    {
                        result.RemoveAll(x => (string)x.Item2["name"] == name);
                    }
                    else
                    {
                        result.AddRange(Children(hierarchy, name).Select(child => Tuple.Create(hierarchy, child)));
                    }
                }
            }
            return result;
        }

        private static JObject ElementInfo(JObject hierarchy, JObject element, string aliasID = null)
        {
            return new JObject
            {
                ["principal"] = element["name"],
                ["name"] = DisplayName(element, aliasID),
                ["children"] = Children(hierarchy, (string)element["name"]).Count,
                ["access"] = 1,
                ["level"] = element["depth"],
                ["hierarchy"] = hierarchy["id"],
                ["format"] = ""
            };
        }

        private JObject DimensionSetEvaluate(JObject task)
        {
            JObject dimension = Dimension(Model(task["id"]), task["dimensionid"]);
            return new JObject
            {
                ["elements"] = new JArray(EvaluateSet(dimension, task["instructions"] ?? new JArray()).Select(x => ElementInfo(x.Item1, x.Item2))),
                ["date created"] = DateTime.UtcNow
            };
        }

        private JObject DimensionHierarchyGet(JObject task)
        {
            JObject dimension = Dimension(Model(task["id"]), task["dimensionid"]);
            JObject hierarchy = Hierarchy(dimension, task["hierarchyid"]);
            string aliasID = string.IsNullOrEmpty((string)task["alias"]) ? null : AliasID(dimension, (string)task["alias"]);
            int remaining = (int?)task["limit"] > 0 ? (int)task["limit"] : int.MaxValue;

            JArray Nodes(IEnumerable<JObject> elements)
            {
                var nodes = new JArray();
                foreach (var element in elements.TakeWhile(_ => remaining > 0))
                {
                    remaining--;
                    var node = new JObject { ["name"] = DisplayName(element, aliasID), ["principal"] = element["name"], ["type"] = element["type"] };
                    node["children"] = Nodes(Children(hierarchy, (string)element["name"]));
                    nodes.Add(node);
                }
                return nodes;
            }

            return new JObject
            {
                ["id"] = hierarchy["id"],
                ["name"] = hierarchy["name"],
                ["dimension"] = dimension["id"],
                ["date created"] = dimension["date created"],
                ["root"] = Nodes(Elements(hierarchy).Where(e => (int)e["depth"] == 0))
            };
        }

        private JObject DimensionHierarchySearch(JObject task)
        {
            JObject dimension = Dimension(Model(task["id"]), task["dimensionid"]);
            JObject hierarchy = Hierarchy(dimension, task["hierarchyid"]);
            string aliasID = string.IsNullOrEmpty((string)task["alias"]) ? null : AliasID(dimension, (string)task["alias"]);
            string pattern = (string)task["pattern"] ?? "";
            int limit = (int?)task["limit"] > 0 ? (int)task["limit"] : int.MaxValue;
            var found = Elements(hierarchy).Where(e => ((string)e["name"]).IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0
                || DisplayName(e, aliasID).IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0);
            return new JObject { ["elements"] = new JArray(found.Take(limit).Select(e => ElementInfo(hierarchy, e, aliasID))) };
        }

        private List<JObject> Relatives(JObject task, bool parents)
        {
            JObject dimension = Dimension(ModelOfActivity(task["activityid"]), task["dimension"]);
            JObject hierarchy = Hierarchy(dimension, task["hierarchy"]);
            return parents ? Parents(hierarchy, (string)task["element"]) : Children(hierarchy, (string)task["element"]);
        }

        private JObject RelativeGet(JObject task, bool parents)
        {
            var relatives = Relatives(task, parents);
            int index = (int?)task["index"] ?? 0;
            if (index < 0 || index >= relatives.Count)
            {
                throw new TaskError("Index " + index + " is out of range: " + task["element"] + " has " + relatives.Count);
            }
            return new JObject { ["element"] = relatives[index]["name"] };
        }

        private JObject DimensionAliasGet(JObject task)
        {
            JObject dimension = Dimension(ModelOfActivity(task["activityid"]), task["dimension"]);
            string aliasID = AliasID(dimension, (string)task["alias"]);
            JObject element = Element(Hierarchy(dimension, null), (string)task["element"]);
            return new JObject { ["value"] = element["aliases"]?[aliasID] ?? "" };
        }

        private JObject ProcessExecute(JObject task)
        {
            JObject process = Process(Model(task["id"]), task["processid"]);
            var given = (task["filters"] as JArray ?? new JArray()).ToDictionary(f => (string)f["name"], f => (string)f["value"]);
            var filters = (process["filters"] ?? new JArray()).Select(f => new JObject
            {
                ["filter"] = f["filter"],
                ["mode"] = f["mode"],
                ["default"] = f["default"],
                ["build"] = f["build"],
                ["type"] = f["type"],
                ["value"] = given.TryGetValue((string)f["filter"], out string value) ? value : (string)f["default"]
            }).ToList();
            if ((int?)task["confirm"] != 1)
            {
                return new JObject { ["processid"] = process["processid"], ["feedback"] = new JArray(filters) };
            }

            var log = new JArray { new JObject { ["level"] = "info", ["message"] = "Process " + process["name"] + " started" } };
            foreach (var filter in filters)
            {
                log.Add(new JObject { ["level"] = "info", ["message"] = "Filter " + filter["filter"] + " = " + filter["value"] });
            }
            log.Add(new JObject { ["level"] = "info", ["message"] = "Process " + process["name"] + " finished" });
            return new JObject { ["jobid"] = NewId("job"), ["processid"] = process["processid"], ["log"] = log };
        }

        /// <summary>
        /// Builds the grid of a workview run: the column and row dimensions' members from their first
        /// set, the title dimensions' chosen elements, and each data cell's value.
        /// </summary>
        private JObject WorkviewExecute(JObject task)
        {
            JObject model = Model(task["id"]);
            JObject definition = task["definition"] as JObject ?? Workview(model, task["workviewid"]);
            JObject cube = Cube(model, definition["cube"]);
            var dimensions = CubeDimensions(model, cube);
            JObject columnDimension = Dimension(model, definition["positioning"]?["columns"]?[0]?["id"] ?? throw new TaskError("The workview has no column dimension"));
            JObject rowDimension = Dimension(model, definition["positioning"]?["rows"]?[0]?["id"] ?? throw new TaskError("The workview has no row dimension"));
            var columns = AxisMembers(definition, columnDimension);
            var rows = AxisMembers(definition, rowDimension);

            var names = new string[dimensions.Count];
            var titles = new JArray();
            for (int i = 0; i < dimensions.Count; i++)
            {
                string id = (string)dimensions[i]["id"];
                if (id == (string)columnDimension["id"] || id == (string)rowDimension["id"])
                {
                    continue;
                }
                names[i] = (string)task["titles"]?.FirstOrDefault(t => (string)t["id"] == id)?["element"]
                    ?? (string)definition["titles"]?[id]?["default"]?["name"]
                    ?? (string)Hierarchy(dimensions[i], null)["elements"][0]["name"];
                titles.Add(new JObject { ["dimension"] = dimensions[i]["name"], ["element"] = names[i] });
            }

            string jobID = NewId("job");
            var grid = new JObject
            {
                ["cubeName"] = cube["name"],
                ["dimensions"] = new JArray(dimensions.Select(d => d["name"])),
                ["titles"] = titles,
                ["columns"] = new JArray(AxisHeader(columnDimension, columns, "column")),
                ["rows"] = new JArray(AxisHeader(rowDimension, rows, "row"))
            };
            int columnIndex = dimensions.IndexOf(columnDimension);
            int rowIndex = dimensions.IndexOf(rowDimension);
            for (int c = 0; c < columns.Count; c++)
            {
                for (int r = 0; r < rows.Count; r++)
                {
                    string[] cell = WithElement(WithElement(names, columnIndex, (string)columns[c].Item2["name"]), rowIndex, (string)rows[r].Item2["name"]);
                    grid["c" + c + "r" + r] = new JObject
                    {
                        ["address"] = "c" + c + "r" + r,
                        ["elements"] = new JArray(cell),
                        ["value"] = new JObject { ["number"] = CellValue(model, cube, cell), ["type"] = "number" }
                    };
                }
            }

            _jobs[jobID] = new JObject
            {
                ["kind"] = "workview",
                ["job"] = new JObject
                {
                    ["modelid"] = model["id"],
                    ["activityId"] = task["activityid"],
                    ["name"] = definition["name"],
                    ["id"] = jobID,
                    ["status"] = "completed",
                    ["columns"] = columns.Count,
                    ["rows"] = rows.Count,
                    ["start_time"] = DateTime.UtcNow,
                    ["finish_time"] = DateTime.UtcNow,
                    ["workview"] = grid
                }
            };
            return new JObject { ["jobid"] = jobID };
        }

        /// <summary>
        /// A dimension's first set: its instructions when it has any, else its element followed by
        /// that element's children.
        /// </summary>
        private static List<Tuple<JObject, JObject>> AxisMembers(JObject definition, JObject dimension)
        {
            JToken set = definition["dimensions"]?[(string)dimension["id"]]?["set"]?[0] ?? throw new TaskError("No set for dimension " + dimension["name"]);
            if (set["instructions"] is JArray instructions && instructions.Count > 0)
            {
                return EvaluateSet(dimension, instructions);
            }
            JObject hierarchy = Hierarchy(dimension, set["hierarchy"]);
            string element = (string)set["element"];
            return new[] { Element(hierarchy, element) }.Concat(Children(hierarchy, element)).Select(e => Tuple.Create(hierarchy, e)).ToList();
        }

        private static JObject AxisHeader(JObject dimension, List<Tuple<JObject, JObject>> members, string position)
        {
            return new JObject
            {
                ["index"] = 0,
                ["id"] = dimension["id"],
                ["type"] = "dimension",
                ["headerid"] = 0,
                ["element"] = members.Count > 0 ? members[0].Item2["name"] : null,
                ["members"] = new JArray(members.Select((m, i) =>
                {
                    JObject member = ElementInfo(m.Item1, m.Item2);
                    member["set"] = 0;
                    member[position] = i;
                    return member;
                }))
            };
        }
    }
}
