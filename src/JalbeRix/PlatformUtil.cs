/*
 * Connects Lua with native platform code. BindHandler stores the package name and binds the Lua
 * table. On Android it also creates an AndroidHelper and registers the inner PlatformListener with
 * it. On other platforms no handler exists, so SendMsgToPlatform does nothing. Both listener
 * callbacks lead to OnPlatformMsg, which passes the command code and JSON string to the Lua
 * handler. BindHandler must run before SendMsgToPlatform can reach native code.
 */
using UnityEngine;

namespace JalbeRix
{
    public class PlatformUtil : JalbeRixManager
    {
        private PlatformLuaHandler _LuaHandler;
        private PlatformListener _Listener;
        private IPlatformHandler _PlatFormHandler;

        private string _PackageName;

        public PlatformUtil()
        {
            _LuaHandler = new PlatformLuaHandler(this);
            _Listener = new PlatformListener(this);
            _PlatFormHandler = null;
        }

        public void OnPlatformMsg(int cmdCode, string jsonData)
        {
			if (_LuaHandler != null)
            {
                _LuaHandler.OnPlatformMsg(cmdCode, jsonData);
            }
        }

        //lua代码
        public PlatformLuaHandler BindHandler(LuaInterface.LuaTable handle,string packageName)
        {
            _PackageName = packageName;

            // Every call on Android creates a new AndroidHelper and registers the listener again.
            if (Application.platform == RuntimePlatform.Android)
            {
                _PlatFormHandler = new AndroidHelper(_PackageName);
                _PlatFormHandler.SetListener(this._Listener);
            }
            return _LuaHandler.BindHandler(handle);
        }

        //lua代码
        public void SendMsgToPlatform(int cmdCode,string jsonData)
        {
            if (_PlatFormHandler != null)
            {
                _PlatFormHandler.SendMsgToPlatform(cmdCode, jsonData);
            }
        }

        //工具入口
        internal override void Update(float elaspe, float real)
        {
        }

		//入口
		internal override void Shutdown()
        {
            _LuaHandler.Dispose();
        }

        #region 内部类
        /// <summary>
        /// Forwards both native callbacks to the owning PlatformUtil. AndroidAdapter has already
        /// moved UI-thread messages onto the main thread before they get here.
        /// </summary>
        public class PlatformListener : IPlatformListener
        {
            private PlatformUtil _Util;
            public PlatformListener(PlatformUtil util)
            {
                _Util = util;
            }
            //安卓调用
            public void OnMsgUIThread(int cmdCode, string jsonData)
            {
                _Util.OnPlatformMsg(cmdCode, jsonData);
            }

            public void OnMsgMainThread(int cmdCode, string jsonData)
            {
                _Util.OnPlatformMsg(cmdCode, jsonData);
            }
        }
        #endregion
    }
}
