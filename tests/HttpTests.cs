/*
 * Sends each request kind through the tests.http Lua module to a local TestServer. It checks both
 * the result string the module stores and what the server recorded. send takes the kind, URL, form
 * sections, a file path and a number. result(kind) returns nil until a reply arrives, so Result
 * polls it across frames. The server records each request as method, content type and body joined
 * by |.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LuaInterface;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class HttpTests
    {
        private static LuaTable Http
        {
            get { return Game.Module("tests.http"); }
        }

        private static string Result(string kind)
        {
            string result = null;
            // The assignment inside the condition keeps the last value read, so the first non-null
            // result is returned.
            Game.Until(() => (result = (string)Game.Call(Http, "result", kind)[0]) != null);
            return result;
        }

        /// <summary>
        /// The upload and file kinds report a numeric status such as 200, while the others report
        /// OK. Each kind's server record must start with its seen value.
        /// </summary>
        [Theory]
        [InlineData("get", "GET||", "OK|echo:GET:")]
        [InlineData("post", "POST|multipart/form-data", "OK|echo:POST:")]
        [InlineData("put", "PUT||put-body", "OK|echo:PUT:put-body")]
        [InlineData("json", "POST|application/json|{\"a\":1}", "OK|echo:POST:{\"a\":1}")]
        [InlineData("upload", "PUT|image/png|\u0001\u0002\u0003", "200|echo:PUT:\u0001\u0002\u0003")]
        [InlineData("file", "PUT|text/plain|file text", "200|echo:PUT:file text")]
        public void EachRequestKindFromLua(string kind, string seen, string result)
        {
            using (TestServer server = new TestServer())
            {
                string file = Path.Combine(Game.TempDir(), "up.txt");
                File.WriteAllText(file, "file text");
                List<IMultipartFormSection> form = new List<IMultipartFormSection> { new MultipartFormDataSection("field", "value") };
                Game.Call(Http, "send", kind, server.Url + "/" + kind, form, file, 5);
                Assert.StartsWith(result, Result(kind));
                Assert.StartsWith(seen, server.Seen["/" + kind]);
                if (kind == "post")
                {
                    Assert.Contains("name=field", server.Seen["/post"]);
                    Assert.Contains("value", server.Seen["/post"]);
                }
            }
        }

        [Fact]
        public void FailuresGiveErrorTimeoutOrTheCode()
        {
            using (TestServer server = new TestServer())
            {
                // FreePort gives a port with no listener, so get reports ERROR. A 404 reports
                // ERROR with the status line. /slow with 1 reports TIMEOUT. upload to a dead port
                // reports status 0.
                Game.Call(Http, "send", "get", "http://127.0.0.1:" + TestServer.FreePort() + "/", null, null, 0);
                Assert.StartsWith("ERROR|", Result("get"));
                Game.Call(Http, "send", "put", server.Url + "/missing", null, null, 0);
                Assert.Equal("ERROR|HTTP/1.1 404 Not Found", Result("put"));
                Game.Call(Http, "send", "get", server.Url + "/slow", null, null, 1);
                Assert.Equal("TIMEOUT|Request timeout", Result("get"));
                Game.Call(Http, "send", "upload", "http://127.0.0.1:" + TestServer.FreePort() + "/", null, null, 0);
                Assert.StartsWith("0|", Result("upload"));
            }
        }

        [Fact]
        public void UploadFileOfAMissingFileSendsNothing()
        {
            using (TestServer server = new TestServer())
            {
                // With a missing file, nothing reaches the server and no result is stored. Twenty
                // frames with sleeps give any request time to show up.
                Game.Call(Http, "send", "file", server.Url + "/file", null, "/no/such/file", 0);
                for (int i = 0; i < 20; i++)
                {
                    UnityEngine.Player.Step();
                    Thread.Sleep(10);
                }
                Assert.Empty(server.Seen);
                Assert.Null(Game.Call(Http, "result", "file")[0]);
            }
        }
    }
}
