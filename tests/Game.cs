/*
 * Shared state for every test: a per-process temp root that Unity's data, streaming and persistent
 * paths are pointed at, Lua and proto bundles built from the Data folder beside the test binaries,
 * and a GameMgr booted once. Parallel test runs are turned off for the assembly because all tests
 * share this static state and the main Lua state. Until advances frames with Player.Step until a
 * condition holds. Module and Call require Lua modules and invoke their functions. Logged searches
 * the captured Unity log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LuaInterface;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game as the tests share it: the bundles built from Data/ into a temp StreamingAssets,
    /// the start scene's GameMgr booted once, and the log.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// The process id in the folder name keeps concurrent test processes apart.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        public static readonly List<string> Logs = new List<string>();
        /// <summary>
        /// Set at the start of Boot, so a Boot that throws partway is not retried by later tests.
        /// </summary>
        private static bool booted;

        public static string Bundles
        {
            get { return Path.Combine(Root, "StreamingAssets", "bundles"); }
        }

        public static LuaState Lua
        {
            get
            {
                Boot();
                return LuaClient.GetMainState();
            }
        }

        public static void Boot()
        {
            if (booted)
            {
                return;
            }
            booted = true;
            // Both the adds here and the search in Logged lock the list, so a search never
            // overlaps an add.
            Application.logMessageReceived += (text, stack, type) => { lock (Logs) Logs.Add(type + ": " + text); };
            // Bundles lies inside this StreamingAssets folder, so the game finds the bundles built
            // below.
            Application.dataPath = Path.Combine(Root, "Assets");
            Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
            Application.persistentDataPath = Path.Combine(Root, "persistent");
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            BundleBuilder.BuildLua(Path.Combine(data, "Lua"), Bundles);
            BundleBuilder.BuildProto(Path.Combine(data, "proto"), Bundles);
            new GameObject("GameMgr").AddComponent<GameMgr>();
            // Returns once the Lua boot table's count reaches 1, meaning Main has run.
            Until(() => BootCount() == 1);
        }

        public static long BootCount()
        {
            // Yields 0 before LuaClient exists or before Lua defines boot. Lua numbers arrive as
            // long, hence the cast.
            LuaTable boot = LuaClient.Instance == null ? null : LuaClient.GetMainState().GetTable("boot");
            return boot == null ? 0 : (long)boot["count"];
        }

        /// <summary>The module, required the way the game requires it.</summary>
        public static LuaTable Module(string name)
        {
            // The require result is placed in the global __module so it can be read back as a
            // LuaTable. Each call overwrites it.
            Lua.DoString("__module = require '" + name + "'");
            return Lua.GetTable("__module");
        }

        public static object[] Call(LuaTable module, string func, params object[] args)
        {
            // LazyCall returns every Lua result in an array, which is why callers index [0].
            return module.GetLuaFunction(func).LazyCall(args);
        }

        /// <summary>Runs frames until the condition holds, failing after the timeout.</summary>
        public static void Until(Func<bool> condition, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // A condition that is already true returns without stepping a frame. The short sleep
            // gives server threads time between frames. After the timeout, the assert fails with
            // "timed out".
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
                Player.Step();
                Thread.Sleep(2);
            }
        }

        public static bool Logged(string part)
        {
            lock (Logs)
            {
                return Logs.Exists(l => l.Contains(part));
            }
        }

        public static string TempDir()
        {
            // A fresh GUID folder on each call, so tests never see each other's files.
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
