// Stand-in for the FairyGUI UI library: objects, components, GRoot, packages, transitions and tweens driven by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        public string name = "";
        public float x;
        public float y;
        public float width;
        public float height;
        public float scaleX = 1f;
        public float scaleY = 1f;
        public bool visible = true;

        public GComponent parent { get; internal set; }

        public bool isDisposed { get; private set; }

        public Vector3 position
        {
            get { return new Vector3(x, y, 0); }
            set { SetXY(value.x, value.y); }
        }

        public GComponent asCom
        {
            get { return this as GComponent; }
        }

        public GTextField asTextField
        {
            get { return this as GTextField; }
        }

        public void SetXY(float xv, float yv)
        {
            x = xv;
            y = yv;
        }

        public void SetScale(float wv, float hv)
        {
            scaleX = wv;
            scaleY = hv;
        }

        public Vector2 LocalToGlobal(Vector2 pt)
        {
            Vector2 p = new Vector2(x + pt.x * scaleX, y + pt.y * scaleY);
            return parent == null ? p : parent.LocalToGlobal(p);
        }

        public Vector2 LocalToGlobal(float px, float py)
        {
            return LocalToGlobal(new Vector2(px, py));
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            Vector2 p = parent == null ? pt : parent.GlobalToLocal(pt);
            return new Vector2((p.x - x) / scaleX, (p.y - y) / scaleY);
        }

        public virtual void Dispose()
        {
            parent?.RemoveChild(this);
            isDisposed = true;
        }
    }

    public class GTextField : GObject
    {
        public string text = "";
        public Color color;
    }

    public class GLoader : GObject
    {
    }

    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        internal readonly List<Transition> transitions = new List<Transition>();

        public int numChildren
        {
            get { return children.Count; }
        }

        public GObject AddChild(GObject child)
        {
            child.parent?.RemoveChild(child);
            children.Add(child);
            child.parent = this;
            return child;
        }

        public void RemoveChild(GObject child)
        {
            children.Remove(child);
            child.parent = null;
        }

        public GObject GetChildAt(int index)
        {
            return children[index];
        }

        public GObject GetChild(string childName)
        {
            return children.Find(c => c.name == childName);
        }

        public Transition GetTransition(string transName)
        {
            return transitions.Find(t => t.name == transName);
        }

        public override void Dispose()
        {
            foreach (GObject child in children.ToArray())
            {
                child.Dispose();
            }
            foreach (Transition t in transitions)
            {
                t.Stop();
            }
            base.Dispose();
        }
    }

    public class GRoot : GComponent
    {
        public static GRoot inst { get; } = new GRoot();
    }

    public delegate void PlayCompleteCallback();

    /// <summary>A timed transition of a component; its completion callback runs once its duration has passed.</summary>
    public class Transition
    {
        private PlayCompleteCallback onComplete;
        private float elapsed;

        public string name;
        public float totalDuration;

        public Transition(GComponent owner)
        {
            owner.transitions.Add(this);
        }

        public void Play(PlayCompleteCallback onComplete)
        {
            this.onComplete = onComplete;
            elapsed = 0f;
            TweenDriver.Instance.transitions.Add(this);
        }

        public void Stop()
        {
            TweenDriver.Instance.transitions.Remove(this);
        }

        internal void Tick(float dt)
        {
            elapsed += dt;
            if (elapsed >= totalDuration)
            {
                Stop();
                onComplete?.Invoke();
            }
        }
    }

    public enum ObjectType
    {
        Component,
        Loader,
    }

    public static class UIObjectFactory
    {
        private static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();
        private static Type loaderType;

        public static void SetPackageItemExtension(string url, Type type)
        {
            extensions[url] = type;
        }

        public static void SetLoaderExtension(Type type)
        {
            loaderType = type;
        }

        public static GObject NewObject(ObjectType type)
        {
            switch (type)
            {
                case ObjectType.Loader:
                    return loaderType != null ? (GObject)Activator.CreateInstance(loaderType) : new GLoader();
                default:
                    return new GComponent();
            }
        }

        internal static GObject Create(string url)
        {
            return extensions.TryGetValue(url, out Type type) ? (GObject)Activator.CreateInstance(type) : NewObject(ObjectType.Component);
        }
    }

    /// <summary>The art is not shipped: a component is the registered extension of its URL, else a blank component.</summary>
    public static class UIPackage
    {
        public static GObject CreateObject(string pkgName, string resName)
        {
            // This stub needs no package added first. FairyGUI creates the object from a package
            // added with UIPackage.AddPackage and gives null for a package it does not know.
            GObject obj = UIObjectFactory.Create("ui://" + pkgName + "/" + resName);
            obj.name = resName;
            return obj;
        }
    }

    public enum EaseType
    {
        Linear,
    }

    public struct TweenValue
    {
        public Vector3 vec3;
    }

    public delegate void GTweenCallback1(GTweener tweener);

    public class GTweener
    {
        internal Vector3 start;
        internal Vector3 end;
        internal float duration;
        internal float elapsed;
        internal object target;
        internal GTweenCallback1 onUpdate;
        internal GTweenCallback1 onComplete;

        public TweenValue value;

        /// <summary>
        /// The ease argument is ignored in this stub, so every tween moves linearly. FairyGUI
        /// applies the chosen ease curve.
        /// </summary>
        public GTweener SetEase(EaseType ease)
        {
            return this;
        }

        public GTweener SetTarget(object value)
        {
            target = value;
            return this;
        }

        public GTweener OnUpdate(GTweenCallback1 callback)
        {
            onUpdate = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback1 callback)
        {
            onComplete = callback;
            return this;
        }

        internal bool Tick(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 ? 1f : Math.Min(elapsed / duration, 1f);
            value.vec3 = Vector3.Lerp(start, end, t);
            onUpdate?.Invoke(this);
            if (t >= 1f)
            {
                onComplete?.Invoke(this);
                return true;
            }
            return false;
        }
    }

    public static class GTween
    {
        public static GTweener To(Vector3 startValue, Vector3 endValue, float duration)
        {
            GTweener tweener = new GTweener { start = startValue, end = endValue, duration = duration };
            tweener.value.vec3 = startValue;
            TweenDriver.Instance.tweeners.Add(tweener);
            return tweener;
        }

        public static void Kill(object target)
        {
            TweenDriver.Instance.tweeners.RemoveAll(t => t.target == target);
        }
    }

    /// <summary>The hidden GameObject whose Update advances tweens and transitions.</summary>
    internal class TweenDriver : MonoBehaviour
    {
        internal readonly List<GTweener> tweeners = new List<GTweener>();
        internal readonly List<Transition> transitions = new List<Transition>();
        private static TweenDriver instance;

        internal static TweenDriver Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("[FairyGUI.TweenDriver]");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TweenDriver>();
                }
                return instance;
            }
        }

        private void Update()
        {
            foreach (GTweener t in tweeners.ToArray())
            {
                if (tweeners.Contains(t) && t.Tick(Time.deltaTime))
                {
                    tweeners.Remove(t);
                }
            }
            foreach (Transition t in transitions.ToArray())
            {
                t.Tick(Time.deltaTime);
            }
        }
    }
}
