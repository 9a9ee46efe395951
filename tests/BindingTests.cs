/*
 * Runs functions of the Lua module tests.bindings through Game.Call and checks what they return
 * and what they change on the C# side. Game.Call hands back the Lua results as an object array,
 * with Lua integers arriving as long, so each test either indexes it or compares the whole array.
 */
using System;
using System.IO;
using FairyGUI;
using JalbeRix;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BindingTests
    {
        private static LuaTable Bindings
        {
            get { return Game.Module("tests.bindings"); }
        }

        [Fact]
        public void UtilFuncFromLua()
        {
            Game.Boot();
            // Builds root with child a, grandchild b and a second child named sibling, plus a text
            // file and empty prefab and material files under Resources, so the Lua code can find
            // children and a peer, hash a file and load assets by path.
            GameObject go = new GameObject("root");
            go.AddComponent<Button>();
            GameObject a = new GameObject("a");
            a.transform.parent = go.transform;
            GameObject b = new GameObject("b");
            b.transform.parent = a.transform;
            new GameObject("sibling").transform.parent = go.transform;
            string file = Path.Combine(Game.TempDir(), "f.txt");
            File.WriteAllText(file, "abc");
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "ui"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "ui", "panel.prefab"), "");
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "mats"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "mats", "red.mat"), "");

            LuaTable r = (LuaTable)Game.Call(Bindings, "util", go, a.transform, file)[0];
            // The click is raised after the Lua call so that any listener it added on the Button
            // runs; clickedWith below must then return go.
            go.GetComponent<Button>().onClick.Invoke();
            Player.Step();

            Assert.Equal(42L, r["int"]);
            Assert.Equal(2.5, r["float"]);
            // 9007199254740993 is 2^53 + 1, which a double cannot hold exactly, so equality shows
            // the value crossed from Lua as a 64-bit integer without rounding.
            Assert.Equal(9007199254740993L, r["long"]);
            Assert.InRange((double)r["rand"], 1, 2);
            Assert.Equal("42", r["uid"]);
            // The time must be Unix milliseconds from the last minute, up to the moment of the
            // check.
            Assert.InRange((long)r["time"], DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)r["timestr"]);
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", r["md5"]);
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", r["md5file"]);
            Assert.Equal(Application.streamingAssetsPath + "/", r["content"]);
            // Setting DataPath from Lua must fail with this message, which the Lua code returns as
            // a string.
            Assert.Contains("field or property DataPath is read-only", (string)r["readOnly"]);
            Assert.Equal(Application.persistentDataPath + "/", r["data"]);
            Assert.Same(b, r["childOfGo"]);
            Assert.Same(b, r["childOfTrans"]);
            Assert.Equal("sibling", ((GameObject)r["peer"]).name);
            Assert.Null(r["noPeer"]);
            Assert.Null(r["missing"]);
            Assert.Same(go.GetComponent<SphereCollider>(), r["comp"]);
            Assert.Equal("panel", ((GameObject)r["prefab"]).name);
            Assert.Equal("red", ((Material)r["material"]).name);
            Assert.Null(r["wrongType"]);
            Assert.IsType<UtilFunc>(r["instance"]);
            Assert.Same(go, Game.Call(Bindings, "clickedWith")[0]);
            Assert.True(Game.Logged("Log: from lua log") && Game.Logged("Warning: from lua warning") && Game.Logged("Error: from lua error"));
            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // Lua code destroyed b and left its parent a.
            Assert.True(b == null && a != null);
        }

        [Fact]
        public void QuitGameEndsThePlayerLoop()
        {
            // No Game.Boot here: after the quit, Player.Run must not count a single frame.
            Game.Call(Bindings, "quit");
            int frame = Player.frameCount;
            Player.Run(10);
            Assert.Equal(frame, Player.frameCount);
        }

        [Fact]
        public void BigNumbersFromLua()
        {
            object[] r = Game.Call(Bindings, "bignumbers");
            // Big values come back as decimal strings, the last being 7 followed by 250 zeros,
            // while one result is the long 6.
            Assert.Equal(new object[] { "250000000", "1000", 6L, "1", "7" + new string('0', 250) }, r);
        }

        [Fact]
        public void PlayerIKControllerFromLua()
        {
            PlayerIKController ik = new GameObject("ik").AddComponent<PlayerIKController>();
            Transform right = new GameObject("right").transform;
            Assert.Equal(0.25, Game.Call(Bindings, "ik", ik, right)[0]);
            Assert.Same(right, ik.rightHandFollowObj);
        }

        [Fact]
        public void MyGLoaderNewFromLua()
        {
            Assert.IsType<MyGLoader>(Game.Call(Bindings, "loader")[0]);
            Game.Boot();
            Assert.IsType<MyGLoader>(UIObjectFactory.NewObject(ObjectType.Loader));
        }

        [Fact]
        public void WrongTypesAndUnknownOverloadsAreLuaErrors()
        {
            // The Lua function joins its caught error messages with '|', so index order is the
            // order of its bad calls.
            string[] errors = ((string)Game.Call(Bindings, "errors", new GameObject("e"))[0]).Split('|');
            Assert.Contains("UnityEngine.Transform expected", errors[0]);
            Assert.Contains("invalid arguments to method: JalbeRix.UtilFunc.Child", errors[1]);
            Assert.Contains("number expected", errors[2]);
            Assert.Contains("No component type UnityEngine.NoSuchType", errors[3]);
            Assert.Contains("System.Numerics.BigInteger expected", errors[4]);
        }
    }
}
