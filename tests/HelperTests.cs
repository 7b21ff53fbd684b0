/*
 * Unit tests for helpers that need no server: gzip compression, splitting PascalCase text into
 * words, parsing inline CSS, nesting depth-tagged elements into a tree, HttpError messages, and
 * response deserialization. The last test builds a response type at run time after one Deserialize
 * call. It then checks that a later call with that type returns instances of it, so the types
 * passed on each call are honoured.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using DrateNo.Http;
using DrateNo.Responses;
using DrateNo.Utility;
using DrateNo.v1.Responses.DimensionRoutes;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void CompressAndDecompressRoundTrip()
        {
            // 200 repeats of an 8-byte word give 1600 highly repetitive bytes, so the gzip output
            // must come out shorter.
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Elrobex ", 200)));
            byte[] packed = Utilities.Compress(data);

            Assert.True(packed.Length < data.Length);
            // 0x1f 0x8b is the gzip magic number that opens every gzip stream.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, packed.Take(2).ToArray());
            Assert.Equal(data, Utilities.Decompress(packed));
        }

        [Fact]
        public void AddSpacesToSentenceKeepsOrSplitsAcronyms()
        {
            // With true, an acronym is split from the word that follows it ("HTML Page"). With
            // false it stays joined ("HTMLPage"). Whitespace-only input gives an empty string.
            Assert.Equal("This Is An HTML Page", "ThisIsAnHTMLPage".AddSpacesToSentence(true));
            Assert.Equal("This Is An HTMLPage", "ThisIsAnHTMLPage".AddSpacesToSentence(false));
            Assert.Equal("", "  ".AddSpacesToSentence(true));
        }

        [Fact]
        public void ParseCSSReadsAStyleAndRefusesBadInput()
        {
            CSS css = Utilities.ParseCSS("color: red; font-weight: bold; background-color: #00ff00; border-top-width: 2px");

            // Named colours and hex colours both come back in rgb() form. Properties absent from
            // the input read as empty strings, not null.
            Assert.Equal("rgb(255, 0, 0)", css.FontColor);
            Assert.Equal("bold", css.FontWeight);
            Assert.Equal("rgb(0, 255, 0)", css.BackgroundColor);
            Assert.Equal("2px", css.BorderTopWidth);
            Assert.Equal("", css.BorderLeftWidth);

            // An unknown colour, a property with no value and stray braces all leave their fields
            // empty instead of throwing.
            CSS bad = Utilities.ParseCSS("color: notacolor; font-weight; }{ border-color: red");
            Assert.Equal("", bad.FontColor);
            Assert.Equal("", bad.FontWeight);
        }

        [Fact]
        public void BuildTreeNestsElementsByDepth()
        {
            // Traced: A and E at depth 0 become root children, B and D at depth 1 go under A, and
            // C at depth 2 goes under B. The array and list overloads must give the same tree.
            var elements = new[] { "A:0", "B:1", "C:2", "D:1", "E:0" }
                .Select(x => new Element { Name = x.Split(':')[0], Depth = int.Parse(x.Split(':')[1]) }).ToArray();

            TreeNode<Element> root = ElementUtilities.BuildTree(elements);
            TreeNode<Element> rootFromList = ElementUtilities.BuildTree(elements.ToList());

            foreach (var tree in new[] { root, rootFromList })
            {
                Assert.Equal(new[] { "A", "E" }, tree.Children.Select(x => x.Value.Name));
                Assert.Equal(new[] { "B", "D" }, tree.Children[0].Children.Select(x => x.Value.Name));
                Assert.Equal("C", tree.Children[0].Children[0].Children.Single().Value.Name);
                Assert.Empty(tree.Children[1].Children);
            }
        }

        [Fact]
        public void HttpErrorMessageAddsTheServersMessage()
        {
            // The content is appended only when the body is JSON with a "message" field. Other
            // JSON or HTML yields just the code, and ToString matches Message.
            Assert.Equal("HTTP Error - Code: 404, Content: no such model", new HttpError(404, "{\"message\":\"no such model\"}").Message);
            Assert.Equal("HTTP Error - Code: 500", new HttpError(500, "{\"error\":\"x\"}").Message);
            Assert.Equal("HTTP Error - Code: 502", new HttpError(502, "<html>Bad gateway</html>").ToString());
        }

        [Fact]
        public void ResponseOfATypeLoadedAfterTheFirstReplyIsRead()
        {
            const string reply = "{\"results\":[{\"task\":\"late\",\"result\":\"1\",\"value\":5}]}";
            ElrobexResponse.Deserialize(reply, new[] { typeof(ElrobexTaskResponse) });
            // Emits a public type implementing IElrobexTaskResponse with a default constructor,
            // created only after the first Deserialize call has run.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("LateResponses"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("LateResponses").DefineType("LateResponse", TypeAttributes.Public, typeof(IElrobexTaskResponse));
            builder.DefineDefaultConstructor(MethodAttributes.Public);
            var lateType = builder.CreateType();

            var result = ElrobexResponse.Deserialize(reply, new[] { lateType }).Results.Single();

            Assert.IsType(lateType, result);
            Assert.Equal(5, (int)result.Fields["value"]);
        }
    }
}
