// Stand-in for UnityEngine's textures, Camera, physics, LineRenderer, ParticleSystem and Animator (Unity is not rebuilt here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        /// <summary>Rows from the bottom, as Unity stores them.</summary>
        internal Color32[] pixels = new Color32[0];

        public int width { get; protected set; }

        public int height { get; protected set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>The screen's back buffer, drawn by cameras with no target.</summary>
        internal static readonly RenderTexture screen = new RenderTexture(0, 0, 0);

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }
    }

    public class Texture2D : Texture
    {
        private readonly TextureFormat format;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
            format = textureFormat;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates index the array directly here, so they throw or read a
            // pixel from a neighbouring row; Unity clamps or repeats them by the texture's wrap
            // mode.
            return pixels[y * width + x];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Copies a rect of the active render texture (the screen when none is active) to (destX, destY); an RGB24 texture keeps no alpha.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active ?? RenderTexture.screen;
            if (src == RenderTexture.screen && (src.width != Screen.width || src.height != Screen.height))
            {
                src.Resize(Screen.width, Screen.height);
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x;
                    int sy = (int)source.y + y;
                    if (sx < src.width && sy < src.height && destX + x < width && destY + y < height)
                    {
                        Color32 c = src.pixels[sy * src.width + sx];
                        if (format == TextureFormat.RGB24)
                        {
                            c.a = 255;
                        }
                        pixels[(destY + y) * width + destX + x] = c;
                    }
                }
            }
        }

        /// <summary>
        /// Empty: pixels live only in the managed array, while Unity's Apply uploads pending pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(img.Width, img.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    pixels[(height - 1 - y) * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            // Always true once decoding returns; Unity's LoadImage gives false for data it cannot
            // decode.
            return true;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    /// <summary>A perspective camera looking along its forward (+z) axis.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        public static Camera main
        {
            // Takes the first live, enabled camera in Player.all; Unity's Camera.main also
            // requires the MainCamera tag, which this stub ignores.
            get { return Player.all.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled); }
        }

        private float Focal
        {
            get { return Screen.height / 2f / MathF.Tan(fieldOfView * MathF.PI / 360f); }
        }

        /// <summary>Nothing but the background is drawn: the renderer is not rebuilt.</summary>
        public void Render()
        {
            RenderTexture target = targetTexture ?? RenderTexture.screen;
            if (target == RenderTexture.screen)
            {
                target.Resize(Screen.width, Screen.height);
            }
            Array.Fill(target.pixels, (Color32)backgroundColor);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width / 2f + local.x * Focal / local.z, Screen.height / 2f + local.y * Focal / local.z, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * position.z / Focal, (position.y - Screen.height / 2f) * position.z / Focal, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
        }
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>
        /// Only sphere colliders can be hit or overlapped here; Unity tests every collider shape.
        /// </summary>
        private static IEnumerable<SphereCollider> Spheres(int layerMask)
        {
            return Player.all.OfType<SphereCollider>().Where(c => !c.destroyed && ((1 << c.gameObject.layer) & layerMask) != 0).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (SphereCollider s in Spheres(layerMask))
            {
                Vector3 oc = ray.origin - s.transform.position;
                float b = Vector3.Dot(oc, ray.direction);
                float disc = b * b - (Vector3.Dot(oc, oc) - s.radius * s.radius);
                if (disc < 0)
                {
                    continue;
                }
                float t = -b - MathF.Sqrt(disc);
                // A ray starting inside a sphere hits its far side here, while Unity reports no
                // hit for a collider containing the ray's origin.
                if (t < 0)
                {
                    t = -b + MathF.Sqrt(disc);
                }
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = s, distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Spheres(layerMask).Where(s => Vector3.Distance(s.transform.position, position) <= radius + s.radius).ToArray<Collider>();
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public float time { get; private set; }

        public void Play()
        {
            // Only this system starts; Unity's Play also starts child systems unless withChildren
            // is false.
            isPlaying = true;
        }

        /// <summary>Fast-forwards from the start to t and pauses, as Unity's Simulate does.</summary>
        public void Simulate(float t)
        {
            time = t;
            isPlaying = false;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
        }

        public float length;

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public enum AvatarIKGoal
    {
        LeftHand = 2,
        RightHand = 3,
    }

    /// <summary>Plays one clip at a time: each frame it fires the clip's events that the frame passed and sends OnAnimatorIK.</summary>
    public class Animator : Behaviour
    {
        private readonly float[] ikWeights = new float[4];
        private readonly Vector3[] ikPositions = new Vector3[4];
        private AnimationClip playing;
        private float clipTime;
        private bool fromStart;

        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();

        public void Play(string stateName)
        {
            playing = runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == stateName);
            clipTime = 0f;
            fromStart = true;
        }

        internal void Advance(float dt)
        {
            if (playing != null)
            {
                float from = fromStart ? -1f : clipTime;
                fromStart = false;
                clipTime = Math.Min(clipTime + dt, playing.length);
                foreach (AnimationEvent evt in playing.events.Where(e => e.time > from && e.time <= clipTime).ToList())
                {
                    foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
                    {
                        Player.Send(b, evt.functionName, evt);
                    }
                }
                if (clipTime >= playing.length)
                {
                    playing = null;
                }
            }
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Player.Send(b, "OnAnimatorIK", 0);
            }
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            ikWeights[(int)goal] = value;
        }

        public float GetIKPositionWeight(AvatarIKGoal goal)
        {
            return ikWeights[(int)goal];
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
            ikPositions[(int)goal] = goalPosition;
        }

        public Vector3 GetIKPosition(AvatarIKGoal goal)
        {
            return ikPositions[(int)goal];
        }
    }
}
