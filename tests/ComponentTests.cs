/*
 * Drives game components through the stubbed Unity player and FairyGUI: animation events added and
 * removed through AnimEventListener, pooled attack numbers, red-packet animations that call back
 * into Lua, ParticleHelper, PlayerIKController, FpsClass and Singleton. Frames advance where a
 * test calls Player.Step itself or waits with Game.Until. The animation and frame-rate tests
 * measure real time with Stopwatch, so their bounds leave slack. PackComponent.Made is static and
 * is cleared before use.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FairyGUI;
using JalbeRix;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ComponentTests
    {
        /// <summary>A game's number component: a text child and a short transition.</summary>
        public class NumComponent : GComponent
        {
            public NumComponent()
            {
                // The child and transition names match the text and show arguments given to
                // AttackNumManager below, and the 0.05 s transition keeps the Game.Until waits
                // short.
                AddChild(new GTextField { name = "text" });
                new Transition(this) { name = "show", totalDuration = 0.05f };
            }
        }

        /// <summary>A red-packet node that remembers every instance made.</summary>
        public class PackComponent : GComponent
        {
            public static readonly List<PackComponent> Made = new List<PackComponent>();

            public PackComponent()
            {
                Made.Add(this);
            }
        }

        /// <summary>
        /// No Animator is added here, so AnimEventListener.Get must add one; the only clip is run,
        /// one second long.
        /// </summary>
        private static Animator AnimatedObject(out AnimEventListener listener)
        {
            GameObject go = new GameObject("hero");
            listener = AnimEventListener.Get(go);
            Animator animator = go.GetComponent<Animator>();
            animator.runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "run", length = 1f } };
            return animator;
        }

        /// <summary>Plays the clip and returns the seconds after which each callback fired.</summary>
        private static float[] Play(Animator animator, List<string> fired, float seconds)
        {
            fired.Clear();
            Player.Step();
            List<float> at = new List<float>();
            animator.Play("run");
            Stopwatch watch = Stopwatch.StartNew();
            int seen = 0;
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                Player.Step();
                // Every entry added to fired since the last step is stamped with the current
                // elapsed time, so two callbacks in one step share a time and at lines up index by
                // index with fired.
                for (; seen < fired.Count; seen++)
                {
                    at.Add((float)watch.Elapsed.TotalSeconds);
                }
            }
            return at.ToArray();
        }

        [Fact]
        public void AnimationEventsFireAtTheirTimeAndBothRemovalFormsDropThem()
        {
            Game.Boot();
            Animator animator = AnimatedObject(out AnimEventListener listener);
            List<string> fired = new List<string>();
            Assert.True(listener.AddEvent("run", 0.05f, () => fired.Add("void")));
            Assert.True(listener.AddEvent("run", 0.1f, arg => fired.Add("object " + arg), "x"));
            // A clip the Animator lacks is refused with false and a logged message naming the clip
            // and the GameObject.
            Assert.False(listener.AddEvent("fly", 0.1f, () => fired.Add("never")));
            Assert.True(Game.Logged("not found animation clip #fly# on GameObject #hero#"));

            float[] at = Play(animator, fired, 0.4f);
            Assert.Equal(new[] { "void", "object x" }, fired);
            // Lower bounds only, each 0.01 s under its event time; the failure message lists the
            // measured times.
            Assert.True(at[0] >= 0.04f && at[1] >= 0.09f, string.Join(",", at));

            // With a time, only the event at that time goes; without one, every event on the clip
            // goes, and adding again afterwards still works.
            listener.RemoveEvent("run", 0.1f);
            Play(animator, fired, 0.2f);
            Assert.Equal(new[] { "void" }, fired);
            listener.RemoveEvent("run");
            Play(animator, fired, 0.2f);
            Assert.Empty(fired);
            Assert.True(listener.AddEvent("run", 0.05f, () => fired.Add("again")));
            Play(animator, fired, 0.2f);
            Assert.Equal(new[] { "again" }, fired);
        }

        [Fact]
        public void AttackNumbersShowPoolAndClear()
        {
            Game.Boot();
            HelperTests.MainCamera();
            UIObjectFactory.SetPackageItemExtension("ui://Fight/Num", typeof(NumComponent));
            GComponent parent = new GComponent();
            AttackNumManager manager = new AttackNumManager(parent, "Fight", "Num", "text", "show", 1.5f);
            manager.CreateAttackNumberNode(1, 2, 10, 2, "-35");
            manager.CreateAttackNumberNode(new Vector3(0, 0, 10), 1, "-7");
            Assert.Equal(2, parent.numChildren);
            GComponent first = (GComponent)parent.GetChild("Num");
            GTextField text = first.GetChild("text").asTextField;
            Assert.Equal("-35", text.text);
            Assert.Equal(new Color(255 / 255f, 76 / 255f, 101 / 255f), text.color);
            Assert.Equal(1.5f, first.scaleX);
            Vector3 screen = GameLuaWrappers.WorldPosToScreenPos(1, 20, 10);
            Assert.InRange(first.x, screen.x - 15, screen.x + 15);
            Assert.InRange(first.y, screen.y - 15, screen.y + 15);
            Assert.True(first.visible);

            Game.Until(() => AllHidden(parent));
            manager.CreateAttackNumberNode(0, 0, 10, 3, "-1");
            // All earlier nodes are hidden, so the new number reuses one of them and the child
            // count stays 2.
            Assert.Equal(2, parent.numChildren);
            Game.Until(() => AllHidden(parent));
            manager.Clear(0.5f);
            Assert.Equal(1, parent.numChildren);
            manager.CreateAttackNumberNode(0, 0, 10, 1, "-2");
            manager.Destroy();
            Game.Until(() => parent.numChildren == 0);
        }

        private static bool AllHidden(GComponent parent)
        {
            // Also true for a parent with no children, since All holds on an empty range.
            return Enumerable.Range(0, parent.numChildren).All(i => !parent.GetChildAt(i).visible);
        }

        [Fact]
        public void RedPacketsFlyToTheEndCallLuaOnceAndAreReused()
        {
            HelperTests.MainCamera();
            UIObjectFactory.SetPackageItemExtension("ui://Fight/Pack", typeof(PackComponent));
            PackComponent.Made.Clear();
            LuaTable module = Game.Module("tests.components");
            GComponent parent = new GComponent();
            RedPackAniManager manager = new RedPackAniManager();
            RedPackAni ani = manager.GetAni().CreateAni(parent, "Fight", "Pack", 3).SetParam(new Vector3(100, 100, 10), new Vector3(500, 300, 10), 2, 1);
            Assert.Equal(3, parent.numChildren);
            ani.Start(module.GetLuaFunction("onRedPackDone"));
            Game.Until(() => parent.numChildren == 0);
            // The Lua callback runs once for the whole group of three packs, not once per pack.
            Assert.Equal(1L, module["done"]);
            Assert.All(PackComponent.Made, p =>
            {
                Assert.True(p.isDisposed);
                // Each pack ends at the end point's x and y with z 0, though the end was given
                // with z 10.
                Assert.True(Vector3.Distance(p.position, new Vector3(500, 300, 0)) < 0.01f);
            });
            Assert.Same(ani, manager.GetAni());
            // Further frames must not call the Lua function a second time.
            for (int i = 0; i < 5; i++)
            {
                Player.Step();
            }
            Assert.Equal(1L, module["done"]);
        }

        [Fact]
        public void ParticleHelperDrivesEverySystemBelowTheTransform()
        {
            Transform root = new GameObject("fx").transform;
            ParticleSystem a = new GameObject("a").AddComponent<ParticleSystem>();
            ParticleSystem b = new GameObject("b").AddComponent<ParticleSystem>();
            a.transform.parent = root;
            b.transform.parent = a.transform;
            ParticleHelper helper = new ParticleHelper(root);
            Assert.False(helper.IsPlaying());
            helper.Play();
            // The stub's Play starts only its own system, so b playing shows the helper reached
            // the grandchild.
            Assert.True(helper.IsPlaying() && b.isPlaying);
            helper.Simulate(0.5f);
            Assert.False(helper.IsPlaying());
            Assert.Equal(0.5f, b.time);
            helper.Replay();
            a.Simulate(0.5f);
            // True with a paused and b playing, so one playing system is enough for IsPlaying.
            Assert.True(helper.IsPlaying());
            // The stub sets time only in Simulate, so b's 0 shows Replay simulated it back to the
            // start.
            Assert.Equal(0f, b.time);
            helper.SetScale(2, 2, 2);
            Assert.Equal(new Vector3(2, 2, 2), b.transform.localScale);
        }

        [Fact]
        public void PlayerIKControllerSetsBothHandsOnAnimatorIK()
        {
            GameObject go = new GameObject("player");
            Animator animator = go.AddComponent<Animator>();
            PlayerIKController ik = go.AddComponent<PlayerIKController>();
            ik.weight = 0.75f;
            ik.rightHandFollowObj = new GameObject("r").transform;
            ik.rightHandFollowObj.position = new Vector3(1, 2, 3);
            // Animator.Advance sends OnAnimatorIK even with no clip playing; one Player.Step is
            // expected to run it and let the controller set its goals.
            Player.Step();
            Assert.Equal(0.75f, animator.GetIKPositionWeight(AvatarIKGoal.RightHand));
            Assert.Equal(0.75f, animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
            Assert.Equal(new Vector3(1, 2, 3), animator.GetIKPosition(AvatarIKGoal.RightHand));
            // Both hands get the weight, but only the right hand has a target, so the left
            // position stays zero.
            Assert.Equal(Vector3.zero, animator.GetIKPosition(AvatarIKGoal.LeftHand));
            Object.Destroy(go);
        }

        [Fact]
        public void FpsClassShowsTheAveragedFrameRate()
        {
            FpsClass fps = new GameObject("fps").AddComponent<FpsClass>();
            fps.updateInterval = 0.1f;
            Stopwatch watch = Stopwatch.StartNew();
            // Roughly 30 steps of about 10 ms over 300 ms with a 0.1 s interval: the 10 ms sleep
            // caps the rate near 100 frames per second, so the range allows up to 110 and slow
            // machines down to 20.
            while (watch.ElapsedMilliseconds < 300)
            {
                Player.Step();
                System.Threading.Thread.Sleep(10);
            }
            // Every drawn string must parse as a float, and exactly one of them may be above zero.
            float shown = Player.Drawn.Select(float.Parse).Single(v => v > 0);
            Assert.InRange(shown, 20f, 110f);
            Object.Destroy(fps.gameObject);
        }

        [Fact]
        public void SingletonGivesOneInstance()
        {
            Assert.Same(Singleton<RedPackAniManager>.Instance, Singleton<RedPackAniManager>.Instance);
        }
    }
}
