/*
 * Exercises the cube and dimension calls of Api.Model against fixed model data, and each test
 * first awaits SignIn from the StandInTest base. The expected numbers follow the cube's
 * consolidations. Total sums North and South, and Bikes sums Road and Mountain, so a leaf write
 * shows up in its parents. Two tests build lists of IElrobexTask objects and post them in one
 * request through ElrobexRequest.Create to "model.service". They check that the results come back
 * in task order with each tag echoed. The update test reads values, traces and audit records after
 * its write, so those assertions depend on the write being applied first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrateNo.Data;
using DrateNo.Responses;
using DrateNo.Responses.Workview;
using DrateNo.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Cube audit, formula, trace, values and updates, set evaluation, hierarchies and batched look-ups
    /// against the server stand-in.
    /// </summary>
    public class CubeTests : StandInTest
    {
        /// <summary>
        /// One element per dimension, in the order the cube takes them: region, product, version.
        /// Several tests reuse this leaf cell.
        /// </summary>
        private static readonly string[] RoadNorth = { "North", "Bikes»Road", "Actual" };

        /// <summary>
        /// Reads one cell of cube "sales" in activity "act-1" with no tag and casts its "value"
        /// field to double, so tests can compare cell values as plain numbers.
        /// </summary>
        private async Task<double> Value(params string[] elements)
        {
            return (double)(await Api.Model.CubeValuesAsync("act-1", "sales", elements, null)).Fields["value"];
        }

        [Fact]
        public async Task CellAuditIsReadPageByPage()
        {
            await SignIn();

            // A null file position starts the audit from the beginning, and the returned JobID is
            // then redeemed by the matching Return call.
            var first = await Api.Model.CubeCellAuditAsync("act-1", "sales", "101", RoadNorth, null);
            var page1 = (await Api.Model.CubeCellAuditReturnAsync(first.JobID)).Job;
            // Passing page 1's FileInfo back resumes the audit where page 1 stopped, so page 2
            // holds only the third change, 115>120.
            var next = await Api.Model.CubeCellAuditAsync("act-1", "sales", "101", RoadNorth, page1.Result.FileInfo);
            var page2 = (await Api.Model.CubeCellAuditReturnAsync(next.JobID)).Job;

            Assert.Equal("completed", page1.Status);
            Assert.Equal(new[] { "100>110", "110>115" }, page1.Result.Records.Select(r => r.Original + ">" + r.Modified));
            // The three recorded changes arrive split two and one, so HasMore is true after the
            // first page and false after the second.
            Assert.True(page1.Result.HasMore);
            Assert.Equal(4, page1.Result.FileInfo["sales.log"].InitialFileLength);
            Assert.Equal(new[] { "115>120" }, page2.Result.Records.Select(r => r.Original + ">" + r.Modified));
            Assert.Equal("anna", page2.Result.Records[0].User);
            Assert.False(page2.Result.HasMore);
        }

        [Fact]
        public async Task CancelledAuditIsDropped()
        {
            await SignIn();
            var audit = await Api.Model.CubeCellAuditAsync("act-1", "sales", "101", RoadNorth, null);

            // The true argument cancels the job, and the reply still carries the job with status
            // "cancelled". Fetching the same JobID again then fails, so a cancelled audit can't be
            // read later.
            Assert.Equal("cancelled", (await Api.Model.CubeCellAuditReturnAsync(audit.JobID, true)).Job.Status);
            Assert.False((await Api.Model.CubeCellAuditReturnAsync(audit.JobID)).Success);
        }

        [Fact]
        public async Task CubeFormulaIsTheCellsRule()
        {
            await SignIn();

            // Helmets Budget carries a rule deriving Budget from Actual. The leaf Road Actual
            // carries none and reports an empty formula string rather than leaving the field out.
            var rule = await Api.Model.CubeFormulaGetAsync("act-1", "sales", "101", new[] { "North", "Helmets", "Budget" });
            var none = await Api.Model.CubeFormulaGetAsync("act-1", "sales", "101", RoadNorth);

            Assert.Equal("['Budget'] = ['Actual'] * 1.1", (string)rule.UnmappedFields["formula"]);
            Assert.Equal("", (string)none.UnmappedFields["formula"]);
        }

        [Fact]
        public async Task ValueTraceListsAConsolidatedCellsChildren()
        {
            await SignIn();

            // The Total region is consolidated, so the trace lists one child per region with its
            // full coordinates. The parent value 180 is their sum, 120 + 60.
            var trace = await Api.Model.CubeValueTraceAsync("act-1", "sales", "101", new[] { "Total", "Bikes»Road", "Actual" });

            Assert.Equal(180, (double)trace.UnmappedFields["value"]);
            Assert.Equal(new[] { "North|Bikes»Road|Actual=120", "South|Bikes»Road|Actual=60" },
                trace.UnmappedFields["children"].Select(c => string.Join("|", c["elements"].Select(e => (string)e)) + "=" + (double)c["value"]));
        }

        [Fact]
        public async Task CubeValuesEchoTheTag()
        {
            await SignIn();

            var leaf = await Api.Model.CubeValuesAsync("act-1", "sales", new[] { "North", "Bikes»Mountain", "Budget" }, "tag-7");
            // Bikes»City is no element of the product dimension, so this call fails, but the tag
            // is echoed on failure as on success.
            var unknown = await Api.Model.CubeValuesAsync("act-1", "sales", new[] { "North", "Bikes»City", "Budget" }, "tag-8");

            Assert.True(leaf.Success);
            Assert.Equal("tag-7", leaf.Tag);
            Assert.Equal("cube.value", leaf.Task);
            Assert.Equal(90, (double)leaf.Fields["value"]);
            // A cell consolidated over both regions and all products, read through the untagged
            // helper.
            Assert.Equal(390, await Value("Total", "All Products", "Budget"));
            Assert.False(unknown.Success);
            Assert.Equal("tag-8", unknown.Tag);
            Assert.Equal("Unknown element Bikes»City", unknown.Error);
        }

        [Fact]
        public async Task DimensionSetIsEvaluatedFromClonedInstructions()
        {
            await SignIn();
            // Instructions apply in order to a running set. "add" puts All Products and Bikes in,
            // "children" adds Bikes's children Road and Mountain, and "remove" takes Bikes out
            // again. That leaves All Products at level 0 and the two Bikes children at level 2.
            var add = new SetInstruction { Action = "add", Set = new[] { new SetData { Name = "All Products", Hierarchy = "product-main" }, new SetData { Name = "Bikes" } } };
            // The later assertion that add's Action is still "add" checks that changing the
            // clone's Action leaves the original untouched.
            var children = add.Clone();
            children.Action = "children";
            children.Set = new[] { children.Set[1] };
            var remove = children.Clone();
            remove.Action = "remove";
            remove.Set[0].Name = "Bikes";

            var result = await Api.Model.DimensionSetEvaluateAsync("101", "product", new[] { add, children, remove });
            // An action the server doesn't know fails the whole evaluation, and the error names
            // the action.
            var unknown = await Api.Model.DimensionSetEvaluateAsync("101", "product", new[] { new SetInstruction { Action = "sort", Set = add.Set } });

            Assert.Equal("add", add.Action);
            Assert.Equal("Bikes", children.Set[0].Name);
            Assert.Equal(new[] { "All Products:2", "Bikes»Road:0", "Bikes»Mountain:0" }, result.Elements.Select(e => e.Name + ":" + e.Children));
            Assert.Equal(new[] { 0, 2, 2 }, result.Elements.Select(e => e.Level));
            Assert.False(unknown.Success);
            Assert.Equal("Unknown set action sort", unknown.Error);
        }

        [Fact]
        public async Task HierarchyIsReadNestedAndSearched()
        {
            await SignIn();

            // The last argument caps how many elements come back, and 0 means no cap. With the
            // "sku" alias the names read as alias values, such as ALL, BK and BK-R. With a null
            // alias they read as principal names, and a cap of 2 leaves only the root and Bikes,
            // whose children list is empty.
            var tree = await Api.Model.DimensionHierarchyGetAsync("101", "product-main", "product", "sku", 0);
            var limited = await Api.Model.DimensionHierarchyGetAsync("101", "product-main", "product", null, 2);
            // Search ignores case, so "BIKES" matches Bikes and both its children. A cap of 1
            // keeps only the first match. Searching by alias matches "bk-" against alias values
            // but still reports principal names.
            var search = await Api.Model.DimensionHierarchySearchAsync("101", "product-main", "product", null, "BIKES", 0);
            var firstOnly = await Api.Model.DimensionHierarchySearchAsync("101", "product-main", "product", null, "bikes", 1);
            var byAlias = await Api.Model.DimensionHierarchySearchAsync("101", "product-main", "product", "sku", "bk-", 0);

            Assert.Equal("product", tree.Dimension);
            Assert.Equal("ALL", (string)tree.Root.Single()["name"]);
            Assert.Equal(new[] { "BK", "HL" }, tree.Root[0]["children"].Select(c => (string)c["name"]));
            Assert.Equal(new[] { "BK-R", "BK-M" }, tree.Root[0]["children"][0]["children"].Select(c => (string)c["name"]));
            Assert.Equal("Bikes", (string)limited.Root[0]["children"].Single()["name"]);
            Assert.Empty(limited.Root[0]["children"][0]["children"]);
            Assert.Equal(new[] { "Bikes", "Bikes»Road", "Bikes»Mountain" }, search.Elements.Select(e => e.Name));
            Assert.Equal(new[] { "Bikes" }, firstOnly.Elements.Select(e => e.Principal));
            Assert.Equal(new[] { "Bikes»Road", "Bikes»Mountain" }, byAlias.Elements.Select(e => e.Principal));
        }

        [Fact]
        public async Task CubeUpdateWritesCellsInABatch()
        {
            await SignIn();
            // The Updates entry writes 125.5, given as a string, to Road North. The Source part
            // with operation Set is what puts 1234567.89 into South Helmets Actual, as the reads
            // below show.
            var update = new CubeUpdate
            {
                ActivityID = "act-1",
                CubeID = "sales",
                Tag = "write-1",
                Definition = new CubeUpdateDefinition
                {
                    Updates = new List<CubeUpdateData> { new CubeUpdateData { Elements = RoadNorth.ToList(), Value = "125.5" } },
                    Source = new CubeUpdateSource { Cube = "sales", CellCoordinates = "South|Helmets|Actual", Value = 1234567.89 },
                    Operation = new CubeUpdateOperation { Type = CubeUpdateOperationType.Set }
                }
            };
            // Targets a consolidated cell, which can't be written, so this task is refused.
            var refused = new CubeUpdate
            {
                ActivityID = "act-1",
                CubeID = "sales",
                Tag = "write-2",
                Definition = new CubeUpdateDefinition { Updates = new List<CubeUpdateData> { new CubeUpdateData { Elements = new List<string> { "Total", "Helmets", "Actual" }, Value = "1" } } }
            };

            // Both tasks go out in one request. The refused task fails on its own, and the first
            // task's write still takes effect.
            ElrobexResponse response = await ElrobexRequest.Create(new List<IElrobexTask> { update, refused }).PostAndGetElrobexResponseAsync("model.service", Api.Request, true);

            Assert.True(response.Results[0].Success);
            Assert.Equal("write-1", response.Results[0].Tag);
            Assert.False(response.Results[1].Success);
            Assert.Equal("Cell Total|Helmets|Actual is consolidated and can't be written", response.Results[1].Error);
            Assert.Equal(125.5, await Value(RoadNorth));
            Assert.Equal(1234567.89, await Value("South", "Helmets", "Actual"));
            // Total Helmets Actual is North's 30 plus the new South value. The precision of 6
            // decimal places allows for rounding in the floating-point sum.
            Assert.Equal(30 + 1234567.89, await Value("Total", "Helmets", "Actual"), 6);
            var trace = await Api.Model.CubeValueTraceAsync("act-1", "sales", "101", new[] { "North", "Bikes", "Actual" });
            // North Bikes Actual is the new Road value 125.5 plus Mountain's unchanged 80.
            Assert.Equal(125.5 + 80, (double)trace.UnmappedFields["value"]);
            var audit = await Api.Model.CubeCellAuditAsync("act-1", "sales", "101", new[] { "South", "Helmets", "Actual" }, null);
            var records = (await Api.Model.CubeCellAuditReturnAsync(audit.JobID)).Job.Result.Records;
            // The audit keeps the earlier change 18>20 and appends the new write as 20>1234567.89.
            Assert.Equal(new[] { "18>20", "20>1234567.89" }, records.Select(r => r.Original + ">" + r.Modified));
        }

        [Fact]
        public async Task LookupsRunInOneBatch()
        {
            await SignIn();
            // Each lookup traced against the assertions: North has 1 parent in region-main, and
            // Total has 2 children. Bikes»Road's parent 0 is Bikes, and Total's child 1 is South,
            // since the index is zero-based. North's Code alias is NO and Currency is EUR. North
            // has no parent at index 1, so "g" fails.
            var tasks = new List<IElrobexTask>
            {
                new DimensionHierarchyParentCount { ActivityID = "act-1", Dimension = "region", Hierarchy = "region-main", Element = "North", Tag = "a" },
                new DimensionHierarchyChildCount { ActivityID = "act-1", Dimension = "region", Element = "Total", Tag = "b" },
                new DimensionHierarchyParentGet { ActivityID = "act-1", Dimension = "product", Element = "Bikes»Road", Index = 0, Tag = "c" },
                new DimensionHierarchyChildGet { ActivityID = "act-1", Dimension = "region", Element = "Total", Index = 1, Tag = "d" },
                new DimensionAliasGet { ActivityID = "act-1", Dimension = "region", Alias = "Code", Element = "North", Tag = "e" },
                new VariableGet { ActivityID = "act-1", Variable = "Currency", Tag = "f" },
                new DimensionHierarchyParentGet { ActivityID = "act-1", Dimension = "region", Element = "North", Index = 1, Tag = "g" }
            };

            ElrobexResponse typed = await ElrobexRequest.Create(tasks).PostAndGetElrobexResponseAsync("model.service", Api.Request, true);
            // The same read-only tasks are posted again as an array and read back as raw JSON.
            // There "result" is "1" or "0" and each lookup's value sits directly on its result
            // object.
            var json = await ElrobexRequest.Create(tasks.ToArray()).PostAndGetJsonObjectAsync("model.service", Api.Request, true);

            // The cast exposes Fields, which holds the task-specific values of each result.
            var results = typed.Results.Cast<ElrobexTaskResponse>().ToList();
            Assert.Equal(new[] { "a", "b", "c", "d", "e", "f", "g" }, results.Select(r => r.Tag));
            Assert.Equal(1, (int)results[0].Fields["count"]);
            Assert.Equal(2, (int)results[1].Fields["count"]);
            Assert.Equal("Bikes", (string)results[2].Fields["element"]);
            Assert.Equal("South", (string)results[3].Fields["element"]);
            Assert.Equal("NO", (string)results[4].Fields["value"]);
            Assert.Equal("EUR", (string)results[5].Fields["value"]);
            Assert.False(results[6].Success);
            Assert.Equal(new[] { "1", "1", "1", "1", "1", "1", "0" }, json["results"].Select(r => (string)r["result"]));
            Assert.Equal("NO", (string)json["results"][4]["value"]);
        }
    }
}
