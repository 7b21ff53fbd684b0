/*
 * Covers model-level calls of Api.Model after SignIn: model listing, variables, workview
 * definitions and runs, and processes. Several tests change server state and read it back, such as
 * variables set and deleted, or a workview updated and then duplicated. Runs follow a
 * start-then-return pattern, where an Execute call yields a JobID that the matching Return call
 * fetches or, given true, cancels. The workview run test hands the fetched definition and the
 * finished job to TransformedWorkview.Transform. Transform lays the result out as a grid indexed
 * [column, row], with headers in column 0 and row 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrateNo.Data.Workview;
using DrateNo.Tasks.Process;
using DrateNo.Tasks.Workview;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Models, variables, workviews and processes against the server stand-in.
    /// </summary>
    public class ModelTests : StandInTest
    {
        [Fact]
        public async Task ModelListReadsModels()
        {
            await SignIn();

            var model = (await Api.Model.ModelListAsync()).Models.Single();

            Assert.Equal("101", model.ID);
            Assert.Equal(new[] { "Year", "Currency" }, model.Variables.Select(v => v.Key));
            Assert.Equal(new[] { "Import sales", "Clear budget" }, model.Processes.Select(p => p.Name));
            Assert.Equal("Sales", model.Workviews.Single().CubeName);
            Assert.Equal(new[] { "region-main" }, model.Dimensions[0].Hierarchies.Select(h => h.ID));
            // A model style stores its CSS as a string, which ParseCSS turns into fields.
            Assert.Equal("bold", DrateNo.Utility.Utilities.ParseCSS(model.Styles.Single().CSS).FontWeight);
        }

        [Fact]
        public async Task VariablesAreListedSetAndDeleted()
        {
            await SignIn();

            // Year is overwritten, Owner is new and Currency is removed, so the list keeps Year in
            // place and appends Owner.
            Assert.True((await Api.Model.VariableSetAsync("101", "Year", "2027")).Success);
            Assert.True((await Api.Model.VariableSetAsync("101", "Owner", "Anna")).Success);
            Assert.True((await Api.Model.VariableDeleteAsync("101", "Currency")).Success);
            var variables = (await Api.Model.VariableListAsync("101")).Variables;

            Assert.Equal(new[] { "Year:2027", "Owner:Anna" }, variables.Select(v => v.Key + ":" + v.Value));
            // The new variable's owner is the model, 101, as a number.
            Assert.Equal(101, variables[1].OwnerID);
            Assert.True(variables[1].CreatedAt > 0);
        }

        [Fact]
        public async Task VariableRulesForDeletesUnknownModelsAndLargeValues()
        {
            await SignIn();
            // The 300-character value is large enough to be omitted, while the short Year value
            // isn't.
            string large = new string('x', 300);
            await Api.Model.VariableSetAsync("101", "Notes", large);

            // With true the list flags large values as Omitted and sends no Value. Without the
            // flag the whole value is returned.
            var omitted = (await Api.Model.VariableListAsync("101", true)).Variables.Single(v => v.Key == "Notes");
            var whole = (await Api.Model.VariableListAsync("101")).Variables.Single(v => v.Key == "Notes");
            Assert.True(omitted.Omitted);
            Assert.Null(omitted.Value);
            Assert.False(whole.Omitted);
            Assert.Equal(large, whole.Value);
            Assert.False((await Api.Model.VariableListAsync("101", true)).Variables.Single(v => v.Key == "Year").Omitted);

            Assert.True((await Api.Model.VariableDeleteAsync("101", "Notes")).Success);
            // A second delete of the same key fails and names the variable.
            var again = await Api.Model.VariableDeleteAsync("101", "Notes");
            Assert.False(again.Success);
            Assert.Equal("Unknown variable Notes", again.Error);

            // An unknown model fails, and Variables is null rather than empty.
            var unknown = await Api.Model.VariableListAsync("999");
            Assert.False(unknown.Success);
            Assert.Equal("Unknown model 999", unknown.Error);
            Assert.Null(unknown.Variables);
        }

        [Fact]
        public async Task WorkviewDefinitionsAreReadUpdatedDuplicatedAndDescribed()
        {
            await SignIn();

            var definition = await Api.Model.WorkviewGetAsync("101", "wv-1");
            Assert.Equal("Sales by region", definition.Name);
            Assert.Equal("Actual", definition.Titles["version"].Default.Name);
            Assert.Equal(new[] { "version" }, definition.Titles.Keys);
            Assert.Equal("Bikes", definition.Dimensions["product"].Set[0].Element);

            definition.Name = "Sales by region, road bikes";
            definition.Dimensions["product"].Set[0].Element = "Bikes»Road";
            // Titles keeps key order. Inserting at 0 puts region before version, so index 1 then
            // reaches version's title.
            definition.Titles.Insert(0, "region", new DrateNo.Responses.Workview.Title { Dimension = "region" });
            Assert.True((await Api.Model.WorkviewUpdateAsync("101", "wv-1", definition)).Success);
            var updated = await Api.Model.WorkviewGetAsync("101", "wv-1");
            Assert.Equal("Sales by region, road bikes", updated.Name);
            Assert.Equal(new[] { "region", "version" }, updated.Titles.Keys);
            Assert.Equal("Actual", updated.Titles[1].Default.Name);
            Assert.Equal("Bikes»Road", updated.Dimensions["product"].Set[0].Element);

            // The copy gets a new ID and takes the definition as updated above, including
            // Bikes»Road.
            var copy = await Api.Model.WorkviewDuplicateAsync("101", "wv-1", "Copy of sales", null);
            Assert.True(copy.Success);
            var copied = await Api.Model.WorkviewGetAsync("101", copy.ID);
            Assert.Equal(copy.ID, copied.ID);
            Assert.NotEqual("wv-1", copied.ID);
            Assert.Equal("Copy of sales", copied.Name);
            Assert.Equal("Bikes»Road", copied.Dimensions["product"].Set[0].Element);

            var metadata = await Api.Model.WorkviewMetadataAsync("101", copy.ID);
            Assert.Equal("Copy of sales", (string)metadata.Fields["name"]);
            Assert.Equal("Sales", (string)metadata.Fields["cubeName"]);
            Assert.Equal(new[] { "Region", "Product", "Version" }, metadata.Fields["dimensions"].Select(d => (string)d));
            // An unknown workview ID fails instead of returning an empty definition.
            Assert.False((await Api.Model.WorkviewGetAsync("101", "wv-9")).Success);
        }

        [Fact]
        public async Task WorkviewRunIsTransformedIntoAGrid()
        {
            await SignIn();
            var definition = await Api.Model.WorkviewGetAsync("101", "wv-1");

            // No title overrides are passed, so the run uses the definition's default version,
            // Actual.
            var started = await Api.Model.WorkviewExecuteExAsync("101", "wv-1", "act-1", null, definition, null, false);
            var job = (await Api.Model.WorkviewExecuteReturnAsync(started.JobID)).Job;
            // The grid is 4 by 4: three product columns and three region rows, plus one header
            // column and one header row. The corner cell [0, 0] stays null.
            var grid = TransformedWorkview.Transform(definition, job);

            Assert.Equal("completed", job.Status);
            Assert.Equal(4, grid.ColumnCount);
            Assert.Equal(4, grid.RowCount);
            Assert.Null(grid.Cells[0, 0]);
            Assert.Equal(new[] { "Bikes", "Bikes»Road", "Bikes»Mountain" }, Enumerable.Range(1, 3).Select(c => grid.Cells[c, 0].HeaderData.Name));
            Assert.Equal(new[] { "Total", "North", "South" }, Enumerable.Range(1, 3).Select(r => grid.Cells[0, r].HeaderData.Name));
            Assert.True(grid.Cells[0, 2].InHeader);
            // Each data cell holds the cube's value for its column and row members (Actual).
            var expected = new double[,] { { 300, 200, 100 }, { 180, 120, 60 }, { 120, 80, 40 } };
            for (int c = 0; c < 3; c++)
            {
                for (int r = 0; r < 3; r++)
                {
                    Assert.False(grid.Cells[c + 1, r + 1].InHeader);
                    var cell = grid.Cells[c + 1, r + 1].CellData;
                    Assert.Equal(expected[c, r], cell.Value.Number);
                    // A data cell's elements are its row region, its column product and the
                    // version, in the cube's dimension order.
                    Assert.Equal(new[] { grid.Cells[0, r + 1].HeaderData.Name, grid.Cells[c + 1, 0].HeaderData.Name, "Actual" }, cell.Elements);
                }
            }

            // Overriding the version title with Budget changes the values. The definition fetched
            // earlier is reused for the transform because this run passes none.
            var budgetRun = await Api.Model.WorkviewExecuteExAsync("101", "wv-1", "act-1", new List<Title> { new Title { ID = "version", Element = "Budget" } }, null, null, false);
            var budget = TransformedWorkview.Transform(definition, (await Api.Model.WorkviewExecuteReturnAsync(budgetRun.JobID)).Job);
            // Bikes Total Budget sums the four leaf Budget cells under Bikes, including Mountain
            // North's 90 and Mountain South's 45.
            Assert.Equal(130 + 90 + 70 + 45, budget.Cells[1, 1].CellData.Value.Number);
            Assert.Equal("Budget", budget.Cells[2, 3].CellData.Elements[2]);
            Assert.Equal(45, budget.Cells[3, 3].CellData.Value.Number);
        }

        [Fact]
        public async Task CancelledWorkviewJobIsDropped()
        {
            await SignIn();
            var started = await Api.Model.WorkviewExecuteExAsync("101", "wv-1", "act-1", null, null, null, false);

            // Cancelling returns the job without a Workview, and the job is then gone, so the next
            // fetch reports an unknown job.
            var cancelled = await Api.Model.WorkviewExecuteReturnAsync(started.JobID, true);
            var after = await Api.Model.WorkviewExecuteReturnAsync(started.JobID);

            Assert.Equal("cancelled", cancelled.Job.Status);
            Assert.Null(cancelled.Job.Workview);
            Assert.False(after.Success);
            Assert.Equal("Unknown job " + started.JobID, after.Error);
        }

        [Fact]
        public async Task ProcessesAreListedThenConfirmedAndRun()
        {
            await SignIn();

            // Runs the process List task directly instead of through Api.Model, then casts its
            // first result to reach Processes.
            var list = (DrateNo.Responses.Process.List)(await new List { ModelID = "101" }.RunAsync(Api.Request)).Results[0];
            Assert.Equal(new[] { "p-import", "p-clear" }, list.Processes.Select(p => p.ProcessID));
            Assert.Equal("sales.csv", list.Processes[0].Sources.Single().Source);

            var filters = new List<ProcessFilter> { new ProcessFilter { Name = "Region", Value = "South" } };
            // Mode 0 only checks the filters: it returns Feedback and no Log. Region takes the
            // passed South, and Version, not passed, falls back to its default Actual.
            var confirm = await Api.Model.ProcessExecuteAsync("101", "p-import", 0, filters);
            Assert.Null(confirm.Log);
            Assert.Equal(new[] { "Region:South:North", "Version:Actual:Actual" }, confirm.Feedback.Select(f => f.Filter + ":" + f.Value + ":" + f.Default));

            // Mode 1 runs the process: it returns a JobID and a log that records each filter value
            // used, and no Feedback.
            var run = await Api.Model.ProcessExecuteAsync("101", "p-import", 1, filters);
            Assert.NotNull(run.JobID);
            Assert.Null(run.Feedback);
            Assert.Equal(new[] { "Process Import sales started", "Filter Region = South", "Filter Version = Actual", "Process Import sales finished" }, run.Log.Select(l => l.Message));
            // An unknown process ID fails.
            Assert.False((await Api.Model.ProcessExecuteAsync("101", "p-none", 1, null)).Success);
        }
    }
}
