/*
 * Runs DownloadManager against a local TestServer and checks both the files on disk and the lines
 * a Lua module logs through the bound download handler. Each test calls the module's reset, binds
 * the table it returns as the handler, queues downloads, then runs frames with Game.Until until
 * the expected log lines appear. Log lines are matched by prefix: start, ok or fail, then the path
 * and a number.
 */
using System.IO;
using System.Linq;
using System.Text;
using JalbeRix;
using LuaInterface;
using Xunit;

namespace Game.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Goes through Game.Module, so each read runs require again. Lua's require returns the
        /// already loaded module, so reset, log_ and the handler all see one table.
        /// </summary>
        private static LuaTable Download
        {
            get { return Game.Module("tests.download"); }
        }

        private static string Log()
        {
            return (string)Game.Call(Download, "log_")[0];
        }

        [Fact]
        public void MoreFilesThanAgentsAllArriveAndLuaHearsEach()
        {
            using (TestServer server = new TestServer())
            {
                GameLuaWrappers.BindDownloadHandler((LuaTable)Game.Call(Download, "reset")[0]);
                string dir = Path.Combine(Game.TempDir(), "sub");
                DownloadManager manager = JalbeRixEntry.GetManager<DownloadManager>();
                for (int i = 0; i < 5; i++)
                {
                    // File i holds 10 + i copies of one letter, so f2 is twelve c's and its log
                    // lines end in 12.
                    server.Files["f" + i] = Encoding.UTF8.GetBytes(new string((char)('a' + i), 10 + i));
                    manager.AddDownload(Path.Combine(dir, "f" + i), server.Url + "/files/f" + i);
                }
                // All five downloads are queued before any frame runs. The wait ends only when
                // five ok lines are logged.
                Game.Until(() => Log().Split('\n').Count(l => l.StartsWith("ok ")) == 5);
                for (int i = 0; i < 5; i++)
                {
                    string path = Path.Combine(dir, "f" + i);
                    Assert.Equal(server.Files["f" + i], File.ReadAllBytes(path));
                    Assert.Contains("start " + path + " " + (10 + i), Log());
                    Assert.Contains("ok " + path + " " + (10 + i), Log());
                }
            }
        }

        [Fact]
        public void AMissingFileFailsWith404AndUnbindingSilencesLua()
        {
            using (TestServer server = new TestServer())
            {
                GameLuaWrappers.BindDownloadHandler((LuaTable)Game.Call(Download, "reset")[0]);
                DownloadManager manager = JalbeRixEntry.GetManager<DownloadManager>();
                string missing = Path.Combine(Game.TempDir(), "missing");
                manager.AddDownload(missing, server.Url + "/files/nope");
                // A URL the server has no file for ends in a fail line with code 404 and leaves no
                // file. A string that is not a URL fails with code 0.
                Game.Until(() => Log().Contains("fail " + missing + " 404"));
                Assert.False(File.Exists(missing));
                string bad = Path.Combine(Game.TempDir(), "bad");
                manager.AddDownload(bad, "not a url");
                Game.Until(() => Log().Contains("fail " + bad + " 0"));

                // After unbinding, the download still completes on disk and reaches the server.
                // Ten more frames give any late callback a chance to run before the log is checked
                // for the path.
                GameLuaWrappers.UnBindDownHandler();
                server.Files["late"] = new byte[] { 1, 2, 3 };
                string late = Path.Combine(Game.TempDir(), "late");
                manager.AddDownload(late, server.Url + "/files/late");
                Game.Until(() => File.Exists(late) && server.Seen.ContainsKey("/files/late"));
                for (int i = 0; i < 10; i++)
                {
                    UnityEngine.Player.Step();
                }
                Assert.DoesNotContain(late, Log());
            }
        }
    }
}
