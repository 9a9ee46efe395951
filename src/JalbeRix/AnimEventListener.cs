/*
 * Lets code attach C# callbacks to points in time of an Animator's clips. AddEvent builds a string
 * key, stores an AnimEvent under it in eventsMap, and puts a Unity AnimationEvent on the named
 * clip; that event calls OnAnimEvent with the key as its string parameter. When playback reaches
 * that time, OnAnimEvent looks the key up and invokes the stored callbacks. RemoveEvent and
 * OnDestroy only clear the map and its listeners, so events already on a clip keep firing but find
 * nothing to call. Awake must run before any AddEvent, because it creates the map and caches the
 * Animator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JalbeRix
{
    /// <summary>
    /// 动画事件 用来接收动画关键帧的监听
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimEventListener : MonoBehaviour
    {
        /// <summary>
        /// Holds the callbacks for one key of eventsMap: ObjectDelegate listeners, which all
        /// receive the arg0 given at construction, and VoidDelegate listeners.
        /// </summary>
        public class AnimEvent
        {
            object arg0; //回调的参数
            public string animName;
            public string animEventname;

            event ObjectDelegate m_objectEvent;
            event VoidDelegate m_voidEvent;

            /// <summary>
            /// Used by the arg0 overload of AddEvent; object listeners added to the same entry
            /// later get this same arg0.
            /// </summary>
            public AnimEvent(object arg0, ObjectDelegate callback)
            {
                this.arg0 = arg0;
                m_objectEvent += callback;
                m_voidEvent = null;
            }

            public AnimEvent(VoidDelegate callback)
            {
                this.arg0 = null;
                m_objectEvent = null;
                m_voidEvent += callback;
            }

            /// <summary>
            /// Object listeners take precedence: void listeners run only when no object listener is
            /// attached, so an entry holding both kinds fires just the object ones.
            /// </summary>
            public void Invoke()
            {
                if (m_objectEvent != null)
                {
                    m_objectEvent(this.arg0);
                }
                else
                {
                    if (m_voidEvent != null)
                    {
                        m_voidEvent();
                    }
                }
            }

            public void AddListener(VoidDelegate callback)
            {
                m_voidEvent += callback;
            }

            public void RemoveListener(VoidDelegate callback)
            {
                m_voidEvent -= callback;
            }

            public void AddListener(ObjectDelegate callback)
            {
                m_objectEvent += callback;
            }

            public void RemoveListener(ObjectDelegate callback)
            {
                m_objectEvent -= callback;
            }

            /// <summary>
            /// Called by RemoveEvent and OnDestroy; the entry itself stays usable, since
            /// AddListener can fill it again.
            /// </summary>
            public void RemoveAllListeners()
            {
                m_objectEvent = null;
                m_voidEvent = null;
            }
        }

        public delegate void ObjectDelegate(object arg0);
        public delegate void VoidDelegate();

        /// <summary>
        /// Per-instance object whose hash code fills the argument part of the key in
        /// GetAnimEventName when arg0 is null.
        /// </summary>
        public readonly object EMPTY_ARG = new object();

        Animator animator;
        //动画事件  Key:animEventName
        Dictionary<string, AnimEvent> eventsMap;
        /// <summary>
        /// Shared buffer for GetAnimEventName, emptied at the start of each call.
        /// </summary>
        StringBuilder strBuilder;

        /// <summary>
        /// Returns the listener on go, adding one if there is none; adding it also adds an Animator
        /// through RequireComponent. A null go gives null.
        /// </summary>
        public static AnimEventListener Get(GameObject go)
        {
            if (go == null)
            {
                return null;
            }

            var listener = go.GetComponent<AnimEventListener>();
            if (listener == null)
            {
                listener = go.AddComponent<AnimEventListener>();
            }
            return listener;
        }

        /// <summary>
        /// Creates the map and the buffer that AddEvent and OnAnimEvent rely on, and caches the
        /// Animator that _AddEvent reads clips from.
        /// </summary>
        private void Awake()
        {
            animator = GetComponent<Animator>();
            strBuilder = new StringBuilder();
            eventsMap = new Dictionary<string, AnimEvent>();
        }

        //动画关键帧事件
        public void OnAnimEvent(AnimationEvent animEvent)
        {
            if (animEvent == null)
            {
                return;
            }

            AnimEvent evt = null;
            // The key arrives in stringParameter; a key with no entry, such as one still on the
            // clip after RemoveEvent, does nothing.
            if (eventsMap.TryGetValue(animEvent.stringParameter, out evt))
            {
                evt.Invoke();
            }
        }

        /// <summary>
        /// 添加动画事件
        /// </summary>
        /// <param name="animName">动画名</param>
        /// <param name="time">播放到的时间点</param>
        /// <param name="callback">回调</param>
        /// <returns>true 添加成功 false 添加失败</returns>
        public bool AddEvent(string animName, float time, VoidDelegate callback)
        {
            // For void callbacks the key is animName alone and time plays no part in it, so all
            // void callbacks for one clip share one entry. A repeat call only adds its callback to
            // that entry and puts no new event on the clip.
            string animEventName = animName;
            AnimEvent evt = null;
            if (!eventsMap.TryGetValue(animEventName, out evt))
            {
                evt = new AnimEvent(callback);
                evt.animName = animName;
                evt.animEventname = animEventName;

                // Returns false and stores nothing when the Animator has no clip with that name.
                return _AddEvent(animName, animEventName, time, evt);
            }
            else
            {
                evt.AddListener(callback);
                return true;
            }
        }

        /// <summary>
        /// 添加动画事件
        /// </summary>
        /// <param name="animName">动画名</param>
        /// <param name="time">动画播放到的时间</param>
        /// <param name="callback">回调函数</param>
        /// <param name="arg0">回调参数</param>
        /// <returns></returns>
        public bool AddEvent(string animName, float time, ObjectDelegate callback, object arg0)
        {
            // The key has the form animName_time_hash: for example "Run", 0.5 and an argument
            // whose GetHashCode returns 42 give "Run_0.5_42".
            string animEventName = GetAnimEventName(animName, time, arg0);
            if (string.IsNullOrEmpty(animEventName))
            {
                return false;
            }

            AnimEvent evt = null;
            if (!eventsMap.TryGetValue(animEventName, out evt))
            {
                evt = new AnimEvent(arg0, callback);
                evt.animName = animName;
                evt.animEventname = animEventName;

                return _AddEvent(animName, animEventName, time, evt);
            }
            else
            {
                // An existing key means the same clip, time and argument hash, so the callback
                // joins that entry and receives the arg0 stored when the entry was made.
                evt.AddListener(callback);
                return true;
            }
        }

        bool _AddEvent(string animName, string animEventName, float time, AnimEvent eventParam)
        {
            // Finds the clip by exact name among the controller's clips and takes the first match.
            var clips = animator.runtimeAnimatorController.animationClips;
            AnimationClip clip = null;
            for (int i = 0; i < clips.Length; i++)
            {
                if (animName == clips[i].name)
                {
                    clip = clips[i];
                    break;
                }
            }

            if (clip == null)
            {
                Debug.LogWarningFormat("not found animation clip #{0}# on GameObject #{1}#", animName, gameObject.name);
                return false;
            }

            var evt = new AnimationEvent();
            evt.time = time;
            // Unity sends the event by this method name to components on the Animator's
            // GameObject, passing the AnimationEvent, so the key reaches OnAnimEvent in
            // stringParameter.
            evt.functionName = "OnAnimEvent";
            evt.stringParameter = animEventName;
            // The entry is stored whether or not the clip already holds a matching event, so a key
            // re-added after RemoveEvent is reachable again.
            eventsMap[animEventName] = eventParam;
            // The clip keeps its events after RemoveEvent and is shared by every object using it,
            // so an event it already holds is not added twice.
            if (!Array.Exists(clip.events, e => e.stringParameter == animEventName && e.time == time))
            {
                clip.AddEvent(evt);
            }

            return true;
        }

        /// <summary>
        /// 移除动画事件
        /// </summary>
        /// <param name="animName">动画名</param>
        public void RemoveEvent(string animName)
        {
            // Keys are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            List<string> keys = new List<string>();
            foreach (var item in eventsMap)
            {
                AnimEvent evt = item.Value;
                // Matches every entry made for the clip, void and object alike, while the clip's
                // AnimationEvents stay in place.
                if (evt.animName.Equals(animName))
                {
                    evt.RemoveAllListeners();
                    keys.Add(item.Key);
                }
            }

            foreach (var key in keys)
            {
                eventsMap.Remove(key);
            }
        }

        /// <summary>
        /// 移除动画事件
        /// </summary>
        /// <param name="animName">动画名</param>
        /// <param name="time">动画时间点</param>
        public void RemoveEvent(string animName, float time)
        {
            // Builds the prefix that object-callback keys start with; for example "Run" and 0.5
            // give "Run_0.5", which matches the key "Run_0.5_42".
            string animEventName = string.Format("{0}_{1}", animName, time);

            List<string> keys = new List<string>();
            foreach (var item in eventsMap)
            {
                AnimEvent evt = item.Value;

                // Entries whose own animName equals the prefix string are left in place.
                if (item.Key.StartsWith(animEventName) && !evt.animName.Equals(animEventName))
                {
                    evt.RemoveAllListeners();
                    keys.Add(item.Key);
                }
            }

            foreach (var key in keys)
            {
                eventsMap.Remove(key);
            }
        }

        /// <summary>
        /// Two arguments with equal hash codes produce the same key and so share one entry.
        /// </summary>
        string GetAnimEventName(string animName, float time, object arg0 = null)
        {
            strBuilder.Remove(0, strBuilder.Length);
            strBuilder.AppendFormat("{0}_{1}", animName, time);
            strBuilder.Append('_');
            if (arg0 == null)
            {
                strBuilder.Append(EMPTY_ARG.GetHashCode());
            }
            else
            {
                strBuilder.Append(arg0.GetHashCode());
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Clears the listeners of every entry but leaves the keys in the map.
        /// </summary>
        void ClearEventsMap()
        {
            if (eventsMap == null)
            {
                return;
            }

            foreach (var item in eventsMap)
            {
                item.Value.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Drops every stored callback when the component is destroyed, releasing the delegate
        /// targets it holds.
        /// </summary>
        void OnDestroy()
        {
            ClearEventsMap();
        }

        //打印数据
        public void Print()
        {
            foreach (var item in eventsMap)
            {
                Debug.LogFormat("eventName:{0}", item.Key);
            }
        }
    }
}
