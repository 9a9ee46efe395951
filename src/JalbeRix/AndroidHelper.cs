/*
 * Connects Unity code with a Java object of class packageName+".PlatformUtil" through Unity's
 * Android interop. AndroidHelper creates that object and forwards outgoing messages to it as a
 * command code plus a JSON string. AndroidAdapter is an AndroidJavaProxy for the Java interface
 * packageName+".PlatformUtilListener". Once it is registered with SetPlatformListener, it passes
 * Java's callbacks to an IPlatformListener. UI-thread callbacks are queued through
 * GameMgr.QueueOnMainThread before they reach the listener, while main-thread callbacks are passed
 * on at once.
 */
using UnityEngine;

namespace JalbeRix
{
    //安卓使用的，其他平台没有使用
    public class AndroidHelper : IPlatformHandler
    {
        private AndroidJavaObject _JavaPlatformObject;
        private AndroidAdapter _ListenerAdapter;
        private string _PackageName;

        public AndroidHelper(string packageName)
        {
            _PackageName = packageName;
            AndroidJavaClass jc = new AndroidJavaClass(packageName+".PlatformUtil");
            _JavaPlatformObject = new AndroidJavaObject(packageName+".PlatformUtil");
        }

        public void SetListener(IPlatformListener listener)
        {
            if (listener != null)
            {
                // Each non-null listener gets a new proxy, which replaces any earlier one on the
                // Java side. Passing null clears the Java-side listener.
                _ListenerAdapter = new AndroidAdapter(listener,_PackageName);
                _JavaPlatformObject.Call("SetPlatformListener",_ListenerAdapter);
            }
            else
            {
                _ListenerAdapter = null;
                _JavaPlatformObject.Call("SetPlatformListener", null);
            }
        }

        public void SendMsgToPlatform(int cmdCode, string jsonData)
        {
            _JavaPlatformObject.Call("SendMsgToPlatform", cmdCode, jsonData);
        }
    }

    public class AndroidAdapter : AndroidJavaProxy
    {
        private readonly IPlatformListener _Listener;

        public AndroidAdapter(IPlatformListener listener,string packageName) : base(packageName+".PlatformUtilListener")
        {
            _Listener = listener;
        }

        /// <summary>
        /// Java invokes proxy methods by name, so this name and OnMsgMainThread must match the Java
        /// interface. cmdCode and jsonData are captured by the queued delegate, so the listener
        /// runs later on Unity's main thread.
        /// </summary>
        void OnMsgUIThread(int cmdCode,string jsonData)
        {
            GameMgr.QueueOnMainThread
                (
                    delegate (object param)
                    {
                        _Listener.OnMsgUIThread(cmdCode,jsonData);
                    },
                    null
                );
        }

        /// <summary>
        /// The listener is called directly, on whatever thread Java makes the call from.
        /// </summary>
        void OnMsgMainThread(int cmdCode, string jsonData)
        {
            _Listener.OnMsgMainThread(cmdCode,jsonData);
        }
    }
}
