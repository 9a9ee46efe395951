/*
 * Checks the message bridge between Lua and the platform layer, and the main-thread and worker
 * queues of GameMgr. Java calls are observed through AndroidJavaObject.Calls, a shared record that
 * is locked while read. The Lua side is the tests.platform module, whose log_ function returns the
 * messages its handler received as id:msg entries joined by commas. Player.Step advances a frame,
 * which is where queued actions run. Tests that change static state (the platform or sMaxThreads)
 * set it back in finally.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalbeRix;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        private static LuaTable Platform
        {
            get { return Game.Module("tests.platform"); }
        }

        private static string Log()
        {
            return (string)Game.Call(Platform, "log_")[0];
        }

        /// <summary>
        /// The filter runs under the lock on Calls and copies with ToArray, so the caller gets a
        /// snapshot.
        /// </summary>
        private static JavaCall[] CallsTo(string method)
        {
            lock (AndroidJavaObject.Calls)
            {
                return AndroidJavaObject.Calls.Where(c => c.method == method).ToArray();
            }
        }

        [Fact]
        public void OnAndroidJavaMessagesReachLuaAndLuaMessagesReachJava()
        {
            Game.Boot();
            Application.platform = RuntimePlatform.Android;
            try
            {
                // With the platform set to Android, binding registers a Java listener. The
                // listener's proxy is the first argument of the last SetPlatformListener call, and
                // its interface name is built from the prefix passed here.
                GameLuaWrappers.BindPlatformHandler((LuaTable)Game.Call(Platform, "reset")[0], "com.test");
                AndroidJavaProxy adapter = (AndroidJavaProxy)CallsTo("SetPlatformListener").Last().args[0];
                Assert.Equal("com.test.PlatformUtilListener", adapter.javaInterfaceName);

                // A UI-thread message is only queued, so the log stays empty until the next Step.
                adapter.Invoke("OnMsgUIThread", new object[] { 7, "{\"a\":1}" });
                Assert.Equal("", Log());
                Player.Step();
                Assert.Equal("7:{\"a\":1}", Log());
                // A main-thread message reaches Lua at once and is appended after the first.
                adapter.Invoke("OnMsgMainThread", new object[] { 8, "now" });
                Assert.Equal("7:{\"a\":1},8:now", Log());

                JalbeRixEntry.GetManager<PlatformUtil>().SendMsgToPlatform(3, "hi");
                JavaCall sent = CallsTo("SendMsgToPlatform").Last();
                // Outbound calls go to the prefix plus .PlatformUtil, with the id and text
                // unchanged.
                Assert.Equal("com.test.PlatformUtil", sent.className);
                Assert.Equal(new object[] { 3, "hi" }, sent.args);
            }
            finally
            {
                // Setting the platform back keeps later tests off the Android path.
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }

        [Fact]
        public void ElsewhereBindingWorksWithoutAJavaObject()
        {
            // Counting constructor calls before and after shows that binding off Android creates
            // no Java object.
            int inits = CallsTo("<init>").Length;
            PlatformLuaHandler handler = GameLuaWrappers.BindPlatformHandler((LuaTable)Game.Call(Platform, "reset")[0], "com.other");
            Assert.Equal(inits, CallsTo("<init>").Length);
            JalbeRixEntry.GetManager<PlatformUtil>().OnPlatformMsg(1, "x");
            Assert.Equal("1:x", Log());
            // After Dispose the handler no longer receives messages, so the log still holds only
            // 1:x.
            handler.Dispose();
            JalbeRixEntry.GetManager<PlatformUtil>().OnPlatformMsg(2, "y");
            Assert.Equal("1:x", Log());
        }

        [Fact]
        public void QueuedActionsRunOnGameMgrUpdateDelayedOnesWhenDue()
        {
            Game.Boot();
            int now = 0;
            int later = 0;
            GameMgr.QueueOnMainThread(p => now += (int)p, 2);
            // The third argument delays the action by 0.2 s, and null is its parameter.
            GameMgr.QueueOnMainThread(p => later++, null, 0.2f);
            Assert.Equal(0, now);
            // One step runs the undelayed action with 2 but not the delayed one.
            Player.Step();
            Assert.Equal(2, now);
            Assert.Equal(0, later);
            // After 250 ms the delay has passed, so the next step runs the delayed action once.
            // now stays 2, so the first action did not run again.
            Thread.Sleep(250);
            Player.Step();
            Assert.Equal(1, later);
            Assert.Equal(2, now);
        }

        [Fact]
        public void RunAsyncCapsItsJobsAndAFailingJobFreesItsSlot()
        {
            int running = 0;
            int peak = 0;
            ManualResetEventSlim gate = new ManualResetEventSlim();
            GameMgr.sMaxThreads = 2;
            try
            {
                // Jobs are launched from a long-running task because RunAsync is expected to block
                // once sMaxThreads jobs are running. The launcher staying incomplete while the
                // gate is shut shows that it blocks.
                Task launcher = Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i < 4; i++)
                    {
                        GameMgr.RunAsync(() =>
                        {
                            int n = Interlocked.Increment(ref running);
                            InterlockedMax(ref peak, n);
                            gate.Wait();
                            Interlocked.Decrement(ref running);
                        });
                    }
                }, TaskCreationOptions.LongRunning);
                SpinWait.SpinUntil(() => Volatile.Read(ref running) == 2, 5000);
                // This gives a third job time to start if the cap were not kept.
                Thread.Sleep(300);
                Assert.Equal(2, Volatile.Read(ref running));
                Assert.False(launcher.IsCompleted);
                gate.Set();
                Assert.True(launcher.Wait(5000));
                SpinWait.SpinUntil(() => Volatile.Read(ref running) == 0, 5000);
                Assert.Equal(2, peak);

                // With one slot, the throwing job must give its slot back. Otherwise the next
                // RunAsync blocks and done times out.
                GameMgr.sMaxThreads = 1;
                GameMgr.RunAsync(() => throw new InvalidOperationException("job failed"));
                ManualResetEventSlim done = new ManualResetEventSlim();
                Task.Run(() => GameMgr.RunAsync(done.Set));
                Assert.True(done.Wait(5000));
            }
            finally
            {
                GameMgr.sMaxThreads = 4;
            }
        }

        private static void InterlockedMax(ref int target, int value)
        {
            int seen;
            // This compare-and-swap loop stops once target is at least value, and retries when
            // another thread changed target between the read and the exchange. With target 1 and
            // value 2, the exchange returns 1, which equals seen, so the loop ends.
            while (value > (seen = Volatile.Read(ref target)) && Interlocked.CompareExchange(ref target, value, seen) != seen)
            {
            }
        }
    }
}
