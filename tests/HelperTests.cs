/*
 * Exercises the static helpers in GameLuaWrappers: hashing, directory copy and removal, bundle
 * copying driven by an encrypted root manifest, resource loading, textures, camera and screen
 * capture, QR images, transform math, conversions between screen and GRoot, input hit tests,
 * physics queries, line renderers and Java calls. Each test builds its own scene objects and temp
 * files and compares the results against values worked out by hand. Tests that depend on screen
 * positions use MainCamera, which creates a camera when the scene has none.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FairyGUI;
using JalbeRix;
using LuaInterface;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Game.Tests
{
    public class HelperTests
    {
        /// <summary>The scene's main camera, at the origin looking along +z.</summary>
        internal static Camera MainCamera()
        {
            // A camera created here has the default transform, and the screen-position
            // expectations in later tests rely on it.
            return Camera.main ?? new GameObject("Main Camera").AddComponent<Camera>();
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            // Compares by distance, not by component, and the message shows both vectors.
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void Hashes()
        {
            string file = Path.Combine(Game.TempDir(), "abc");
            File.WriteAllText(file, "abc");
            // The file holds the same three characters as the string, so the 32-character file
            // hash is the string hash in upper case. The 16-character form is characters 9 to 24
            // of it. A missing file gives an empty string rather than an exception.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", GameLuaWrappers.EncryptWithMD5("abc"));
            Assert.Equal("3CD24FB0D6963F7D", GameLuaWrappers.EncrypFileMD5(file));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", GameLuaWrappers.EncrypFileMD532(file));
            Assert.Equal("", GameLuaWrappers.EncrypFileMD5(file + ".missing"));
        }

        [Fact]
        public void CopyDirectoryCopiesTreesAndRefusesItsOwnOutput()
        {
            string src = Game.TempDir();
            // An empty subfolder, used further down as a source that holds no files.
            Directory.CreateDirectory(Path.Combine(src, "sub", "empty"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            string dst = Path.Combine(Game.TempDir(), "copy");
            Assert.True(GameLuaWrappers.CopyDirectory(src, dst));
            Assert.Equal("b", File.ReadAllText(Path.Combine(dst, "sub", "b.txt")));
            // The copy refuses a target inside the source, the source itself, and a source that
            // does not exist.
            Assert.False(GameLuaWrappers.CopyDirectory(src, Path.Combine(src, "inner")));
            Assert.False(GameLuaWrappers.CopyDirectory(src, src));
            Assert.False(GameLuaWrappers.CopyDirectory(src + "-missing", Game.TempDir()));
            string empty = Path.Combine(Game.TempDir(), "made");
            // An empty source returns false, yet the destination folder has still been created.
            Assert.False(GameLuaWrappers.CopyDirectory(Path.Combine(src, "sub", "empty"), empty));
            Assert.True(Directory.Exists(empty));
            // Removes the whole copied tree, including sub and its file.
            GameLuaWrappers.RemoveDirectory(dst);
            Assert.False(Directory.Exists(dst));
        }

        [Fact]
        public void CopyAbDisReadsAnEncryptStreamRootAndCopiesEachListedBundle()
        {
            string src = Game.TempDir();
            // The root bundle is a zip whose AssetBundleManifest entry lists the bundles one and
            // two, one per line.
            byte[] root = BundleBuilder.Zip(new Dictionary<string, byte[]> { ["AssetBundleManifest"] = Encoding.UTF8.GetBytes("one\ntwo\n") });
            // Written through EncryptStream, so the file on disk differs from the zip, as the next
            // line checks. CopyAbDis has to undo this to read the list.
            using (EncryptStream writer = new EncryptStream(Path.Combine(src, "root"), FileMode.Create, FileAccess.Write, FileShare.None, 4096, false))
            {
                writer.Write(root, 0, root.Length);
            }
            Assert.NotEqual(root, File.ReadAllBytes(Path.Combine(src, "root")));
            // The root manifest and each listed bundle with its manifest hold their own name as
            // text, so any copy can be identified by its content.
            foreach (string name in new[] { "root.manifest", "one", "one.manifest", "two", "two.manifest" })
            {
                File.WriteAllText(Path.Combine(src, name), name);
            }
            // The Lua handle appends the total passed to each CopyCallback, so the calls and their
            // values can be counted.
            Game.Lua.DoString("abHandle = { calls = {}, CopyCallback = function(self, total) table.insert(self.calls, total) end }");
            LuaTable handle = Game.Lua.GetTable("abHandle");
            string dst = Path.Combine(Game.TempDir(), "ab");
            GameLuaWrappers.CopyAbDis(src, "root", dst, false, handle);
            // The test expects exactly two callbacks, the second reporting 2, for a root that
            // lists two bundles.
            Game.Lua.DoString("abCount = { n = #abHandle.calls, total = abHandle.calls[2] }");
            Assert.Equal(2L, Game.Lua.GetTable("abCount")["n"]);
            Assert.Equal(2L, Game.Lua.GetTable("abCount")["total"]);
            Assert.Equal("two.manifest", File.ReadAllText(Path.Combine(dst, "two.manifest")));
        }

        [Fact]
        public void AssetsTexturesCapturesAndQRCodes()
        {
            Game.Boot();
            // Boot runs first because it redirects dataPath. The files are empty and are loaded by
            // their path under Resources without the extension.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "fx"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "fx", "hit.prefab"), "");
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "fx", "glow.mat"), "");
            Assert.Equal("hit", GameLuaWrappers.LoadPrefebWithRes("fx/hit").name);
            Assert.Equal("glow", GameLuaWrappers.LoadMaterialWithRes("fx/glow").name);
            // Asking for a material at a prefab's path returns null rather than the prefab.
            Assert.Null(GameLuaWrappers.LoadMaterialWithRes("fx/hit"));

            string dir = Game.TempDir();
            Texture2D source = new Texture2D(2, 1);
            // A 2 by 1 texture, red then blue, that must come back pixel for pixel after the PNG
            // round trip.
            source.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255) });
            File.WriteAllBytes(Path.Combine(dir, "in.png"), source.EncodeToPNG());
            Texture2D loaded = GameLuaWrappers.CreateTexture2D(Path.Combine(dir, "in.png"));
            Assert.Equal(source.GetPixels32(), loaded.GetPixels32());

            Camera camera = MainCamera();
            // The green background has alpha 0, yet the captured pixel is expected to be fully
            // opaque. Pixel (3, 2) is the top-right corner of the 4 by 3 capture.
            camera.backgroundColor = new Color(0f, 1f, 0f, 0f);
            Texture2D shot = GameLuaWrappers.CaptureCamera(camera, new Rect(0, 0, 4, 3), Path.Combine(dir, "cam.png"));
            Assert.Equal(new Color32(0, 255, 0, 255), (Color32)shot.GetPixel(3, 2));
            Texture2D reread = new Texture2D(0, 0);
            reread.LoadImage(File.ReadAllBytes(Path.Combine(dir, "cam.png")));
            Assert.Equal(4, reread.width);
            Assert.Equal(new Color32(0, 255, 0, 255), (Color32)reread.GetPixel(0, 0));
            // After CaptureCamera returns, the camera no longer renders into a texture.
            Assert.Null(camera.targetTexture);

            // Stepping a frame renders the screen before the 2 by 2 region at (10, 10) is
            // captured.
            Player.Step();
            Assert.Equal(new Color32(0, 255, 0, 255), (Color32)GameLuaWrappers.CaptureScreenWithRect(new Rect(10, 10, 2, 2), Path.Combine(dir, "screen.png")).GetPixel(1, 1));
            reread.LoadImage(File.ReadAllBytes(Path.Combine(dir, "screen.png")));
            Assert.Equal(new Color32(0, 255, 0, 255), (Color32)reread.GetPixel(1, 1));

            RenderTexture rt = new RenderTexture(3, 3, 0);
            camera.targetTexture = rt;
            camera.backgroundColor = new Color(1f, 0f, 0f, 1f);
            camera.Render();
            camera.targetTexture = null;
            // The shots folder does not exist yet, and the directory argument ends in a slash. The
            // file lands at shots/rt.png, which is the name plus .png.
            GameLuaWrappers.SaveRenderTextureToPNG(rt, dir + "/shots/", "rt");
            reread.LoadImage(File.ReadAllBytes(Path.Combine(dir, "shots", "rt.png")));
            Assert.Equal(new Color32(255, 0, 0, 255), (Color32)reread.GetPixel(2, 2));
            RenderTexture.active = null;

            // The text includes a non-ASCII letter. The image is 256 pixels wide whatever the two
            // size arguments are.
            Texture2D qr = QRCodeDraw.GenerateQRImage("https://example.test/ä", 10, 10);
            Assert.Equal(256, qr.width);
            // Each pixel becomes three bytes, so the 256 by 256 image gives 196608 bytes in the
            // RGB24 layout the reader expects.
            byte[] rgb = qr.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b }).ToArray();
            LuminanceSource luminance = new RGBLuminanceSource(rgb, 256, 256, RGBLuminanceSource.BitmapFormat.RGB24);
            Result decoded = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(luminance)));
            Assert.Equal("https://example.test/ä", decoded.Text);
        }

        [Fact]
        public void NodeHelpersMoveTurnAndMeasure()
        {
            Transform parent = new GameObject("parent").transform;
            parent.position = new Vector3(10, 0, 0);
            Transform node = new GameObject("node").transform;
            node.parent = parent;
            Transform other = new GameObject("other").transform;

            // The position is local. With the parent at (10, 0, 0), local (1, 2, 3) becomes world
            // (11, 2, 3). IsPosEqual then matches the same local values.
            GameLuaWrappers.ResetNodePos(node, 1, 2, 3);
            AssertNear(new Vector3(11, 2, 3), node.position);
            Assert.True(GameLuaWrappers.IsPosEqual(node, 1, 2, 3));
            // World origin under a parent at x = 10 is local (-10, 0, 0).
            GameLuaWrappers.ResetNodeWorldPos(node, 0, 0, 0);
            AssertNear(new Vector3(-10, 0, 0), node.localPosition);
            // Starting from the world origin, these give (1, 0, 0), then (1, 2, 0), then (1, 2,
            // 3). The node is unrotated, so its local axes match world axes.
            GameLuaWrappers.MoveNodeWorldPos(node, 1, 0, 0);
            GameLuaWrappers.TranslateUp(node, 2);
            GameLuaWrappers.TranslateDirectioin(node, 0, 0, 3);
            AssertNear(new Vector3(1, 2, 3), node.position);
            // From (1, 2, 3) toward (1, 2, 13), the step of 4 stops at (1, 2, 7).
            GameLuaWrappers.MoveTowards(node, 1, 2, 13, 4);
            AssertNear(new Vector3(1, 2, 7), node.position);
            other.position = new Vector3(1, 6, 7);
            // other is straight above node by 4, so the distance is 4 and the distance without y
            // is 0.
            Assert.Equal(4f, GameLuaWrappers.GetDistance(node, other), 3);
            Assert.Equal(0f, GameLuaWrappers.GetDistanceNoY(node, other), 3);
            GameLuaWrappers.GetTransformXYZ(node, out float x, out float y, out float z);
            Assert.Equal(new[] { 1f, 2f, 7f }, new[] { x, y, z });
            // The test expects node to go 2 units from (1, 2, 7) toward other at (1, 6, 7), ending
            // at (1, 4, 7).
            GameLuaWrappers.MoveNodeWorldPos(node, other, node, 2);
            AssertNear(new Vector3(1, 4, 7), node.position);

            // A yaw of 90 degrees turns forward from +z to +x.
            GameLuaWrappers.ResetNodeAngles(node, 0, 90, 0);
            AssertNear(new Vector3(1, 0, 0), node.rotation * Vector3.forward);
            AssertNear(new Vector3(0, 90, 0), node.eulerAngles, 0.01f);
            // The target is straight ahead along +z from (1, 4, 7), so forward returns to +z.
            GameLuaWrappers.LookAt(node, 1, 4, 17);
            AssertNear(Vector3.forward, node.rotation * Vector3.forward);
            GameLuaWrappers.LookAtDirection(node, -1, 0, 0);
            // Checked through localRotation. The parent is unrotated, so this also equals the
            // world direction.
            AssertNear(new Vector3(-1, 0, 0), node.localRotation * Vector3.forward);
            GameLuaWrappers.ResetNodeScale(node, 2, 3, 4);
            // The one-value form changes only x, leaving (5, 3, 4).
            GameLuaWrappers.ResetNodeScale(node, 5);
            AssertNear(new Vector3(5, 3, 4), node.localScale);
            GameLuaWrappers.ResetNodeZero(node);
            // Position is checked in world space even though node still has a parent at x = 10.
            AssertNear(Vector3.zero, node.position);
            AssertNear(Vector3.one, node.localScale);

            node.localPosition = new Vector3(-12.5f, 0, 3);
            int steps = 1;
            // steps counts calls. With a step of 1, x goes from -12.5 to -11.5, then -10.5, then
            // -10, so the third call reports arrival.
            while (!GameLuaWrappers.MiMoveTowards(node, -10, 0, 3, 1f) && steps < 100)
            {
                steps++;
            }
            Assert.Equal(3, steps);
            Quaternion target = Quaternion.Euler(new Vector3(0, 90, 0));
            steps = 1;
            // A loose range, since the arrival check is done on the rotation the helper computes.
            while (!GameLuaWrappers.MiRotateTowards(node, target.x, target.y, target.z, target.w, 0.5f) && steps < 100)
            {
                steps++;
            }
            Assert.InRange(steps, 5, 15);
            // Destroying parent also takes node, its child.
            Object.Destroy(parent.gameObject);
            Object.Destroy(other.gameObject);
        }

        [Fact]
        public void ScreenAndUIHelpersRoundTripThroughGRoot()
        {
            MainCamera();
            // With GRoot at scale 2, the expected UI values are half of the screen pixels. The
            // finally block restores scale 1 for other tests.
            GRoot.inst.SetScale(2, 2);
            try
            {
                Vector3 screen = GameLuaWrappers.WorldPosToScreenPos(1, 2, 10);
                // The depth returned is the distance along the camera axis, and converting back
                // gives the original world point.
                Assert.Equal(10f, screen.z, 3);
                AssertNear(new Vector3(1, 2, 10), GameLuaWrappers.ScreenPosToWorld(screen.x, screen.y, screen.z));
                Vector3 center = GameLuaWrappers.WorldPosToScreenPos(0, 0, 5);
                // (0, 0, 5) lies on the camera axis, which projects to the screen center at (width
                // / 2, height / 2). The test expects half of that, which is the scale-2 GRoot
                // coordinate.
                AssertNear(new Vector3(Screen.width / 4f, Screen.height / 4f, 5), center);

                Transform a = new GameObject("a").transform;
                a.position = new Vector3(0, -1, 5);
                Transform b = new GameObject("b").transform;
                b.position = new Vector3(1, 2, 10);
                Assert.Equal(Vector2.Distance(center, screen), GameLuaWrappers.GetDistanceByWorldPos(0, 0, 5, 1, 2, 10), 2);
                GObject label = new GObject();
                GRoot.inst.AddChild(label);
                // The test expects a at (0, -1, 5), raised by 1 to (0, 0, 5), to land at center,
                // then shifted by 3 and 4 in UI units, with z set to 0.
                GameLuaWrappers.MoveUIObject(label, a, 1, 3, 4);
                AssertNear(new Vector3(center.x + 3, center.y + 4, 0), label.position);
                Assert.Equal(Vector2.Distance(GameLuaWrappers.WorldPosToScreenPos(a), screen), GameLuaWrappers.GetDistanceByTransform(a, b), 2);
                // The coordinate overload sets the position directly, with no projection.
                GameLuaWrappers.MoveUIObject(label, 7, 8, 0);
                Assert.Equal(new Vector3(7, 8, 0), label.position);
                label.Dispose();
                Object.Destroy(a.gameObject);
                Object.Destroy(b.gameObject);
            }
            finally
            {
                GRoot.inst.SetScale(1, 1);
            }

            GObject dialog = new GObject { width = 200, height = 100 };
            dialog.SetXY(100, 50);
            GRoot.inst.AddChild(dialog);
            // Mouse y is flipped because Input.mousePosition counts from the bottom of the screen,
            // while GRoot counts from the top.
            bool HitAt(float gx, float gy)
            {
                Input.mousePosition = new Vector3(gx, Screen.height - gy, 0);
                return GameLuaWrappers.IsClickHitTarget(dialog);
            }
            // The dialog covers 100 to 300 by 50 to 150. Both corners count as hits, and half a
            // pixel outside does not.
            Assert.True(HitAt(100, 50));
            Assert.True(HitAt(300, 150));
            Assert.False(HitAt(300.5f, 150));
            Assert.False(HitAt(100, 49.5f));
            Input.mousePosition = new Vector3(100, 200, 0);
            // The finger is 3 and 4 away from the mouse at (100, 200), so the distance is 5.
            Assert.Equal(5f, GameLuaWrappers.GetFingerDragDistance(103, 204), 3);
            dialog.Dispose();
        }

        [Fact]
        public void PhysicsAndLineHelpers()
        {
            MainCamera();
            // near is on layer 3 at z = 5 and far is on layer 8 at z = 10, each with radius 1,
            // both on the camera axis.
            GameObject near = new GameObject("near") { layer = 3 };
            near.AddComponent<SphereCollider>().radius = 1;
            near.transform.position = new Vector3(0, 0, 5);
            GameObject far = new GameObject("far") { layer = 8 };
            far.AddComponent<SphereCollider>().radius = 1;
            far.transform.position = new Vector3(0, 0, 10);
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            // The ray goes from the screen center along +z. With 8 passed as a layer number, it
            // skips near and hits far's surface at 10 - 1 = 9. Layer 9 hits nothing.
            Assert.True(GameLuaWrappers.TouchPhysicsRaycast(8, out RaycastHit hit));
            Assert.Same(far.transform, hit.transform);
            Assert.Equal(9f, hit.distance, 3);
            Assert.False(GameLuaWrappers.TouchPhysicsRaycast(9, out hit));

            // The sphere at z = 7.5 with radius 3 reaches from 4.5 to 10.5. It touches both
            // colliders, and both layers are in the mask, which yields near then far.
            Assert.Equal(new[] { near, far }, GameLuaWrappers.PhysicsOverlapSphere(0, 0, 7.5f, 3, (1 << 3) | (1 << 8)));
            Assert.Equal(new[] { near }, GameLuaWrappers.PhysicsOverlapSphere(near.transform, 1, 1 << 3));
            // Nothing lies near z = 20, even with every layer in the mask.
            Assert.Empty(GameLuaWrappers.PhysicsOverlapSphere(new Vector3(0, 0, 20), 1, ~0));

            LineRenderer line = near.AddComponent<LineRenderer>();
            // The test expects the third number to set the position count, here 3.
            GameLuaWrappers.InitLineRender2Position(line, 2, 1, 3);
            Assert.Equal(3, line.positionCount);
            GameLuaWrappers.SetLineRender2Position(line, near.transform, far.transform);
            Assert.Equal(new Vector3(0, 0, 10), line.GetPosition(1));
            // The transform fills index 0 and the coordinates fill index 1.
            GameLuaWrappers.SetLineRender2Position(line, far.transform, 1, 2, 3);
            Assert.Equal(new Vector3(0, 0, 10), line.GetPosition(0));
            Assert.Equal(new Vector3(1, 2, 3), line.GetPosition(1));
            Object.Destroy(near);
            Object.Destroy(far);
            // Object.Destroy takes effect at the end of a frame, so a step clears the spheres
            // before other tests run.
            Player.Step();
        }

        [Fact]
        public void AndroidCallsReachTheJavaStandIn()
        {
            // Calls is shared and keeps growing, so only the calls after this index belong to this
            // test. It is read under a lock.
            int start = AndroidJavaObject.Calls.Count;
            AndroidJavaObject obj = GameLuaWrappers.GetStaticJavaObject(new AndroidJavaClass("com.x.Main"), "inst");
            GameLuaWrappers.CallStaticJavaFuncVoidStringList(obj, "list", new[] { "p", "q" });
            JavaCall[] calls;
            lock (AndroidJavaObject.Calls)
            {
                calls = AndroidJavaObject.Calls.Skip(start).ToArray();
            }
            // Each string element is created as a java.lang.String. The last call is list with one
            // AndroidJavaObject argument that carries them.
            Assert.Equal(2, calls.Count(c => c.className == "java.lang.String" && c.method == "<init>" && c.args.Length == 1 && (c.args[0].Equals("p") || c.args[0].Equals("q"))));
            JavaCall list = calls.Last();
            Assert.Equal("list", list.method);
            Assert.IsType<AndroidJavaObject>(Assert.Single(list.args));
        }
    }
}
