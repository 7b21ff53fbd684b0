using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DrateNo;
using DrateNo.Http;
using DrateNo.Responses;
using DrateNo.v1.Requests.Models;
using DrateNo.v1.Responses.DimensionRoutes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sign-in, tokens, home directory, catalogues, cell formula, REST routes and raw calls against the
    /// server stand-in.
    /// </summary>
    public class ServerTests : StandInTest
    {
        [Fact]
        public async Task LoginKeepsTheSessionForLaterCalls()
        {
            // These are the same credentials that SignIn in the base class uses.
            LoginResponse login = await Api.Server.LoginAsync("anna", "secret");

            Assert.True(login.Success);
            Assert.Equal(1, login.ID);
            Assert.Equal("Anna Berg", login.Name);
            Assert.Equal("admin", login.Role);
            Assert.Equal(0, login.TFA);
            // No credentials are passed here, so this call only succeeds if the login stored its
            // session inside Api.
            Assert.Equal("Planning", (await Api.Model.ModelListAsync()).Models.Single().Name);
        }

        [Fact]
        public async Task WrongPasswordKeepsNoSession()
        {
            LoginResponse login = await Api.Server.LoginAsync("anna", "wrong");

            Assert.False(login.Success);
            Assert.Equal("Wrong user name or password", login.Error);
            // A failed login leaves the client without a session, so the next call fails with
            // HttpError. Its message has the form "HTTP Error - Code: {code}, Content: {body}".
            HttpError error = await Assert.ThrowsAsync<HttpError>(() => Api.Model.ModelListAsync());
            Assert.Equal(401, error.Code);
            Assert.Equal("HTTP Error - Code: 401, Content: Not signed in", error.Message);
        }

        [Fact]
        public async Task SecondFactorIsAskedForThenAccepted()
        {
            // Without a code the reply has Success false and TFA 1, which tells the caller a
            // second factor is needed. A wrong code gets the same reply, and only "424242" is
            // accepted.
            LoginResponse missing = await Api.Server.LoginAsync("ben", "pass2");
            Assert.False(missing.Success);
            Assert.Equal(1, missing.TFA);

            LoginResponse wrong = await Api.Server.LoginAsync("ben", "pass2", "111111");
            Assert.False(wrong.Success);
            Assert.Equal(1, wrong.TFA);

            LoginResponse given = await Api.Server.LoginAsync("ben", "pass2", "424242");
            Assert.True(given.Success);
            Assert.Equal("Ben Okafor", given.Name);
            Assert.NotNull(await Api.Model.ModelListAsync());
        }

        [Fact]
        public async Task LoginViaProviderSignsAKnownEmailIn()
        {
            Assert.False((await Api.Server.LoginViaProviderAsync("oid", "sub", "Nobody", "nobody@example.com", "provider-token")).Success);
            Assert.False((await Api.Server.LoginViaProviderAsync("oid", "sub", "Anna", "anna@example.com", "")).Success);

            LoginResponse login = await Api.Server.LoginViaProviderAsync("oid", "sub", "Anna", "anna@example.com", "provider-token");

            Assert.True(login.Success);
            Assert.Equal(1, login.ID);
            Assert.Single((await Api.Model.ModelListAsync()).Models);
        }

        [Fact]
        public async Task ExpiredBearerTokenIsRefreshedOnceForGetAndPost()
        {
            // A planted token whose access part the server rejects forces the 401 path, where the
            // client refreshes with the refresh token and retries.
            Api.JwtToken = new Token { AccessToken = "expired", RefreshToken = "refresh-anna" };

            Assert.Equal("101", (await Api.GetModels()).Single().Id);

            // The first refresh replaced JwtToken, so the expired pair is planted again to send
            // the second kind of call through the same refresh path.
            Api.JwtToken = new Token { AccessToken = "expired", RefreshToken = "refresh-anna" };
            Assert.Equal("Planning", (await Api.Model.ModelListAsync()).Models.Single().Name);
        }

        [Fact]
        public async Task FailedRefreshThrowsTheOriginal401()
        {
            Api.JwtToken = new Token { AccessToken = "expired", RefreshToken = "unknown" };

            HttpError error = await Assert.ThrowsAsync<HttpError>(() => Api.GetModels());
            Assert.Equal(401, error.Code);
            Assert.Contains("Unknown or expired token", error.Message);

            // A server that refreshes but still refuses the new token gets one refresh, not a loop.
            var listener = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            // Both counters are written on the serving thread and read after it ends, so they are
            // incremented with Interlocked.
            int refreshes = 0, calls = 0;
            var serving = Task.Run(() =>
            {
                while (true)
                {
                    // GetContext blocks until a request arrives, so this loop serves one request
                    // at a time on a pool thread.
                    HttpListenerContext context = listener.GetContext();
                    bool refresh = context.Request.Url.AbsolutePath == "/api/v1/auth/refresh";
                    if (refresh) Interlocked.Increment(ref refreshes); else Interlocked.Increment(ref calls);
                    // The refresh route always hands out a new token pair, and every other path
                    // answers 401 with "still refused".
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(refresh ? "{\"access_token\":\"new\",\"refresh_token\":\"r\"}" : "{\"message\":\"still refused\"}");
                    context.Response.StatusCode = refresh ? 200 : 401;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    // The expected traffic is the first call, one refresh and one retry. After the
                    // second refused call the task returns, which lets the await on serving
                    // complete.
                    if (calls == 2) return;
                }
            });
            Api.JwtToken = new Token { AccessToken = "expired", RefreshToken = "r" };

            HttpError refused = await Assert.ThrowsAsync<HttpError>(() => Api.Request.GetAsync(url + "api/v1/models"));
            await serving;
            listener.Stop();

            Assert.Equal("HTTP Error - Code: 401, Content: still refused", refused.Message);
            // One refresh and two calls show that the retry's 401 is thrown rather than starting
            // another refresh. The message comes from the retry's body.
            Assert.Equal(1, refreshes);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task HomeDirectoryListsModelsAndActivities()
        {
            await SignIn();

            // With no argument the listing is brief. Passing 1 adds fields such as dimensionCount,
            // which comes back as a JSON string value.
            var brief = await Api.Server.HomeDirectory();
            var full = await Api.Server.HomeDirectory(1);

            Assert.Equal(new JArray(new JObject { ["id"] = "101", ["name"] = "Planning" }).ToString(), brief.Models.ToString());
            Assert.Equal("act-1", (string)brief.Activities[0]["id"]);
            Assert.Equal("3", (string)full.Models[0]["dimensionCount"]);
        }

        [Fact]
        public async Task FunctionCataloguesGiveTitlesAndTypes()
        {
            await SignIn();

            // FunctionsListSet returns a wider type, so the result is cast to Set to reach its
            // groups.
            var set = (DrateNo.Responses.Functions.List.Set)await Api.Server.FunctionsListSet("json");
            var formula = await Api.Server.FunctionsListFormula();

            var group = set.Groups.Single();
            Assert.Equal("Dimension Sets", group.GetTitleName);
            Assert.Equal(new[] { "Children", "All Leaves" }, group.Functions.Select(f => f.GetTitleName));
            // All Leaves comes with no arguments key at all.
            Assert.Equal(new[] { "element", "default" }, group.Functions.Select(f => f.Type));
            var round = formula.Content.Groups.Single().Functions.Single();
            Assert.Equal("ROUND", round.Name);
            Assert.Equal(new[] { "value", "digits" }, round.Arguments.Select(a => a.Name));
        }

        [Fact]
        public async Task CellFormulaComesOverRest()
        {
            await SignIn();

            // The coordinates name one element per dimension. A cell without a formula yields an
            // empty string, and a cube the model lacks gives 404.
            Assert.Equal("['Budget'] = ['Actual'] * 1.1", await Api.Server.GetCellFormulaAsync("101", "sales", new[] { "North", "Helmets", "Budget" }));
            Assert.Equal("", await Api.Server.GetCellFormulaAsync("101", "sales", new[] { "South", "Helmets", "Budget" }));
            Assert.Equal(404, (await Assert.ThrowsAsync<HttpError>(() => Api.Server.GetCellFormulaAsync("101", "costs", new[] { "North" }))).Code);
        }

        [Fact]
        public async Task RestRoutesListModelsDimensionsAndHierarchies()
        {
            await SignIn();

            // Single also asserts that the signed-in user sees exactly one model.
            var model = (await Api.GetModels()).Single();
            var dimensions = await Api.GetDimensions(model.Id);
            var hierarchies = await Api.GetHierarchies(model.Id, "region");
            // With "code" passed, each element's Name holds its code, such as "TOT", while
            // Principal keeps the principal name, such as "Total".
            var flat = await Api.GetElementsFlat(model.Id, "region", hierarchies[0].Id, "code");

            Assert.Equal(1, model.CubeCount);
            Assert.Equal(12, model.CellCount);
            Assert.Equal(new[] { "Region", "Product", "Version" }, dimensions.Select(d => d.Name));
            Assert.Equal(new[] { DimensionType.Geography, DimensionType.Standard, DimensionType.Scenario }, dimensions.Select(d => d.Type).ToArray());
            // The hierarchy's ToString gives its name.
            Assert.Equal("Region", hierarchies.Single().ToString());
            Assert.Equal(new[] { "TOT", "NO", "SO" }, flat.Select(e => e.Name));
            Assert.Equal(new[] { "Total", "North", "South" }, flat.Select(e => e.Principal));
            // An unknown model id comes back as 404, not as an empty list.
            Assert.Equal(404, (await Assert.ThrowsAsync<HttpError>(() => Api.GetDimensions("999"))).Code);
        }

        [Fact]
        public async Task GetDimensionAddsAliasesOnlyWhenAsked()
        {
            await SignIn();

            DimensionData plain = await Api.GetDimension("101", "product");
            // The third argument asks for aliases. Without it Aliases stays null rather than
            // becoming an empty list.
            DimensionData withAliases = await Api.GetDimension("101", "product", true);

            Assert.Equal("Products sold", plain.Description);
            Assert.Null(plain.Aliases);
            Assert.Equal("SKU", withAliases.Aliases.Single().ToString());
        }

        [Fact]
        public async Task ElementsTreeNestsByDepth()
        {
            await SignIn();

            // The returned root has no element of its own, and its children are the top-level
            // elements.
            var root = await Api.GetElementsTree("101", "product", "product-main");

            var all = root.Children.Single();
            Assert.Equal("All Products", all.Value.Name);
            Assert.Equal(new[] { "Bikes", "Helmets" }, all.Children.Select(c => c.Value.Name));
            Assert.Equal(new[] { "Bikes»Road", "Bikes»Mountain" }, all.Children[0].Children.Select(c => c.Value.Name));
            // A leaf has an empty Children list, not null.
            Assert.Empty(all.Children[1].Children);
        }

        [Fact]
        public async Task RawCallsSendOnlyTheCallersAuthorization()
        {
            await SignIn();
            // The session from SignIn is not sent on raw calls. The refresh route is given only
            // the refresh token in the body and returns a new access token.
            string tokenJson = await Api.Request.PostRawAsync(BaseUrl + "api/v1/auth/refresh", "{\"RefreshToken\":\"refresh-anna\"}");
            string accessToken = (string)JObject.Parse(tokenJson)["access_token"];

            // The Authorization header value is passed in full, including the "Bearer " prefix.
            string models = await Api.Request.GetRawAsync(BaseUrl + "api/v1/models", "Bearer " + accessToken);

            Assert.Equal("Anna Berg", (string)JObject.Parse(tokenJson)["user"]["name"]);
            Assert.Equal("Planning", (string)JArray.Parse(models)[0]["name"]);
            // Without that argument the raw call gets 401 even though Api is signed in, which
            // shows the session is not attached.
            Assert.Equal(401, (await Assert.ThrowsAsync<HttpError>(() => Api.Request.GetRawAsync(BaseUrl + "api/v1/models"))).Code);
            // model.service takes a batch of tasks, and the single task's answer is read from
            // results[0].
            string list = await Api.Request.PostRawAsync(BaseUrl + "model.service", "{\"tasks\":[{\"task\":\"model.list\"}]}", "Bearer " + accessToken);
            Assert.Equal("1", (string)JObject.Parse(list)["results"][0]["result"]);
        }
    }
}
