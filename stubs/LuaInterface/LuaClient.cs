// Replacement of ToLua's LuaClient: the MonoBehaviour that creates the Lua state, binds the wraps, loads the scripts and runs Main.
using UnityEngine;

namespace LuaInterface
{
    public class LuaClient : MonoBehaviour
    {
        protected LuaState luaState = null;

        public static LuaClient Instance { get; private set; }

        public static LuaState GetMainState()
        {
            return Instance.luaState;
        }

        protected virtual void Awake()
        {
            Instance = this;
            InitLoader();
            luaState = new LuaState();
            OpenLibs();
            LuaBinder.Bind(luaState);
            LoadLuaFiles();
        }

        protected virtual LuaFileUtils InitLoader()
        {
            return LuaFileUtils.Instance ?? new LuaFileUtils();
        }

        protected virtual void OpenLibs()
        {
            luaState.OpenLibs(LuaDLL.luaopen_bit);
        }

        protected void OpenCJson()
        {
            luaState.OpenLibs(LuaDLL.luaopen_cjson);
        }

        protected virtual void LoadLuaFiles()
        {
            OnLoadFinished();
        }

        /// <summary>Runs the entry script Main and calls its global Main().</summary>
        protected virtual void OnLoadFinished()
        {
            luaState.DoFile("Main.lua");
            luaState.GetFunction("Main")?.Call();
        }
    }
}
