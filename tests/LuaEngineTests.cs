/*
 * Checks how the game boots Lua from bundles: from the StreamingAssets bundles, again on ReStart,
 * and from a persistent copy once the IsInitCopy player pref is 1. Boot progress is read from the
 * Lua global boot, whose count Main raises and whose from field names the bundle source. The last
 * test records the order of lifecycle messages a LuaMonoBehaviour passes to its table.
 */
using System.Collections.Generic;
using System.IO;
using JalbeRix;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LuaEngineTests
    {
        [Fact]
        public void BootsFromEncryptedStreamingBundlesAndRunsMain()
        {
            Game.Boot();
            Assert.True(Game.Logged("test Main ran 1"));
            Assert.Equal("streaming", Game.Lua.GetTable("boot")["from"]);
        }

        [Fact]
        public void ReStartReloadsTheBundlesAndRunsMainAgain()
        {
            long before = Game.BootCount();
            // Waits for a further Main run, then checks the values the behaviour module's libs
            // reports after the reload.
            GameLuaWrappers.ReStart();
            Game.Until(() => Game.BootCount() == before + 1);
            object[] libs = Game.Call(Game.Module("tests.behaviour"), "libs");
            Assert.Equal(new object[] { 0x30L, 16L, 1L, 3L, "x" }, libs);
        }

        [Fact]
        public void BootsFromThePersistentCopyOnceItIsInitialised()
        {
            Game.Boot();
            string src = Path.Combine(Game.Bundles, "luaScript");
            string dst = Path.Combine(Application.persistentDataPath, "bundles", "luaScript");
            Game.Lua.DoString("copyHandle = { count = 0, CopyCallback = function(self, total) self.count = self.count + 1; self.total = total end }");
            LuaTable handle = Game.Lua.GetTable("copyHandle");
            // With true as the fourth argument, the test expects a single callback and a copied
            // lua.manifest.
            GameLuaWrappers.CopyAbDis(src, "luaScript", dst, true, handle);
            Assert.Equal(1L, handle["count"]);
            Assert.True(File.Exists(Path.Combine(dst, "lua.manifest")));
            // Replaces the copied lua bundle with a Main that sets from to persistent, so a boot
            // from the copy can be told apart.
            BundleBuilder.WriteBundle(Path.Combine(dst, "lua"), new Dictionary<string, byte[]>
            {
                ["Main.lua.bytes"] = System.Text.Encoding.UTF8.GetBytes("function Main() boot.count = boot.count + 1; boot.from = 'persistent' end"),
            });
            long before = Game.BootCount();
            PlayerPrefs.SetInt("IsInitCopy", 1);
            try
            {
                GameLuaWrappers.ReStart();
                Game.Until(() => Game.BootCount() == before + 1);
                Assert.Equal("persistent", Game.Lua.GetTable("boot")["from"]);
            }
            finally
            {
                // The pref is cleared and the game restarted in finally, so later tests boot from
                // streaming again. That makes two extra runs in total.
                PlayerPrefs.SetInt("IsInitCopy", 0);
                GameLuaWrappers.ReStart();
                Game.Until(() => Game.BootCount() == before + 2);
            }
        }

        [Fact]
        public void LuaMonoBehaviourHearsItsLifecycle()
        {
            LuaTable module = Game.Module("tests.behaviour");
            LuaTable table = (LuaTable)Game.Call(module, "new")[0];
            // One Step yields Awake, OnEnable, Start, FixedUpdate, Update and OnGUI. Toggling
            // enabled adds OnDisable and OnEnable. Destroy followed by a Step adds the second
            // frame, OnDisable and OnDestroy.
            LuaMonoBehaviour beh = LuaMonoBehaviour.CreateNew("scripted", table);
            Player.Step();
            Player.Broadcast("OnApplicationPause", true);
            beh.enabled = false;
            beh.enabled = true;
            Object.Destroy(beh.gameObject);
            Player.Step();
            object[] result = Game.Call(module, "calls");
            Assert.Equal("Awake,OnEnable,Start,FixedUpdate,Update,OnGUI,OnApplicationPause=true,OnDisable,OnEnable,FixedUpdate,Update,OnGUI,OnDisable,OnDestroy", result[0]);
            Assert.Equal(true, result[1]);
            // Unity's equality makes a destroyed component compare equal to null.
            Assert.True(beh == null);
        }
    }
}
