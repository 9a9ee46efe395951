// Replacement of ToLua's LuaState on KeraLua: modules, classes, static libs, RegFunction/RegVar, require through LuaFileUtils.
using System;
using System.Collections.Generic;
using System.Linq;
using KeraLua;

namespace LuaInterface
{
    public class LuaState
    {
        private static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();

        /// <summary>Lua code that every registered C# function passes through: it wraps functions so an error marker becomes error(msg), and builds class tables.</summary>
        private const string Bootstrap = @"
local M, gc, tostr, searcher = ...
table.insert(package.searchers, 2, searcher)
local function chk(a, ...)
  if a == M then error((...), 2) end
  return a, ...
end
local function wrap(f) return function(...) return chk(f(...)) end end
tostr = wrap(tostr)
local function lookup(m, o, k)
  while m do
    local v = rawget(m, k)
    if v ~= nil then return v end
    local g = rawget(m, '.get')
    g = g and g[k]
    if g then return g(o) end
    m = rawget(m, '.base')
  end
end
local function setter(m, k, f)
  while m do
    local s = rawget(m, f or '.set')
    s = s and s[k]
    if s then return s end
    m = rawget(m, '.base')
  end
end
local static = {
  __index = function(t, k) return lookup(t, t, k) end,
  __newindex = function(t, k, v)
    local s = setter(t, k)
    if s then s(t, v)
    elseif setter(t, k, '.get') then error('field or property ' .. k .. ' is read-only', 2)
    else rawset(t, k, v) end
  end,
}
local function class(m, name, base)
  m['.name'], m['.get'], m['.set'], m['.base'] = name, {}, {}, base
  m.__index = function(o, k) return lookup(m, o, k) end
  m.__newindex = function(o, k, v)
    local s = setter(m, k)
    if not s then error('field or property ' .. tostring(k) .. ' does not exist', 2) end
    s(o, v)
  end
  m.__gc = gc
  m.__tostring = tostr
  return setmetatable(m, static)
end
return wrap, class, setmetatable({}, {__mode = 'v'})
";

        internal readonly Lua lua;
        private readonly List<Delegate> callbacks = new List<Delegate>();
        private readonly Dictionary<Type, int> metas = new Dictionary<Type, int>();
        private readonly int wrapRef;
        private readonly int classRef;
        internal readonly int uboxRef;
        internal readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        internal readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        internal int lastId;

        public LuaState()
        {
            lua = new Lua();
            states[lua.Handle] = this;
            if (LuaFileUtils.Instance == null)
            {
                new LuaFileUtils();
            }
            lua.LoadString(Bootstrap, "tolua");
            lua.PushLightUserData(LuaDLL.ErrorMarker);
            PushRaw(Collect);
            PushRaw(ToLua.op_ToString);
            PushRaw(Search);
            Check(lua.PCall(4, 3, 0));
            uboxRef = lua.Ref(LuaRegistry.Index);
            classRef = lua.Ref(LuaRegistry.Index);
            wrapRef = lua.Ref(LuaRegistry.Index);
            MetaOf(typeof(object));
            lua.GetGlobal("_G");
            RegFunction("typeof", TypeOf);
            lua.Pop(1);
        }

        internal static LuaState Get(IntPtr L)
        {
            return states[Lua.FromIntPtr(L).MainThread.Handle];
        }

        private void Check(LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                string msg = ToLua.ToStr(lua, -1);
                lua.Pop(1);
                throw new LuaException(msg);
            }
        }

        private void PushRaw(LuaCSFunction func)
        {
            KeraLua.LuaFunction native = new KeraLua.LuaFunction(func);
            callbacks.Add(native);
            lua.PushCFunction(native);
        }

        /// <summary>Pushes the C# function behind the Lua-side wrapper that raises its error marker.</summary>
        internal void PushWrapped(LuaCSFunction func)
        {
            lua.RawGetInteger(LuaRegistry.Index, wrapRef);
            PushRaw(func);
            Check(lua.PCall(1, 1, 0));
        }

        /// <summary>The registry reference of the metatable for the type, or of its nearest registered base.</summary>
        internal int MetaOf(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (metas.TryGetValue(t, out int meta))
                {
                    return meta;
                }
            }
            return ClassMeta(typeof(object), null);
        }

        private int ClassMeta(Type type, Type baseType)
        {
            if (!metas.TryGetValue(type, out int meta))
            {
                lua.RawGetInteger(LuaRegistry.Index, classRef);
                lua.NewTable();
                lua.PushString(type.FullName);
                if (baseType == null)
                {
                    lua.PushNil();
                }
                else
                {
                    lua.RawGetInteger(LuaRegistry.Index, ClassMeta(baseType, null));
                }
                Check(lua.PCall(3, 1, 0));
                meta = lua.Ref(LuaRegistry.Index);
                metas[type] = meta;
            }
            return meta;
        }

        /// <summary>Collects an object's userdata: the translator forgets it.</summary>
        private int Collect(IntPtr L)
        {
            int id = System.Runtime.InteropServices.Marshal.ReadInt32(Lua.FromIntPtr(L).ToUserData(1));
            if (objects.Remove(id, out object obj) && ids.TryGetValue(obj, out int current) && current == id)
            {
                ids.Remove(obj);
            }
            return 0;
        }

        /// <summary>The package.searchers entry that reads modules through LuaFileUtils.</summary>
        private int Search(IntPtr L)
        {
            Lua thread = Lua.FromIntPtr(L);
            string name = ToLua.ToStr(thread, 1);
            byte[] chunk = LuaFileUtils.Instance.ReadFile(name);
            if (chunk == null)
            {
                LuaDLL.lua_pushstring(L, "\n\tno file '" + name + "' in the registered bundles or search paths");
            }
            else
            {
                // The loaded chunk, or the message of its syntax error.
                thread.LoadBuffer(chunk, "@" + name);
            }
            return 1;
        }

        /// <summary>typeof(name or class table): the System.Type of that full name.</summary>
        private int TypeOf(IntPtr L)
        {
            Lua thread = Lua.FromIntPtr(L);
            if (thread.Type(1) == LuaType.Table)
            {
                thread.GetField(1, ".name");
                thread.Replace(1);
            }
            string name = ToLua.CheckString(L, 1);
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            ToLua.PushObject(L, type);
            return 1;
        }

        public void OpenLibs(LuaCSFunction open)
        {
            open(lua.Handle);
        }

        public void AddSearchPath(string fullPath)
        {
            LuaFileUtils.Instance.AddSearchPath(fullPath);
        }

        public void DoString(string chunk, string chunkName = "LuaState.cs")
        {
            int top = lua.GetTop();
            Check(lua.LoadBuffer(System.Text.Encoding.UTF8.GetBytes(chunk), chunkName));
            Check(lua.PCall(0, 0, 0));
            lua.SetTop(top);
        }

        public void DoFile(string fileName)
        {
            byte[] chunk = LuaFileUtils.Instance.ReadFile(fileName);
            if (chunk == null)
            {
                throw new LuaException("cannot open " + fileName);
            }
            Check(lua.LoadBuffer(chunk, "@" + fileName));
            Check(lua.PCall(0, 0, 0));
        }

        private object GetGlobal(string name)
        {
            lua.GetGlobal(name);
            object value = ToLua.ToVarObject(lua.Handle, -1);
            lua.Pop(1);
            return value;
        }

        /// <summary>
        /// ToLua resolves a dotted path such as "module.func" through nested tables, but here the
        /// whole string is read as one global name, so a dotted name gives null.
        /// </summary>
        public LuaFunction GetFunction(string funcName)
        {
            return GetGlobal(funcName) as LuaFunction;
        }

        /// <summary>
        /// This uses the same single-global lookup as GetFunction, so a dotted path, or a global
        /// that is not a table, gives null.
        /// </summary>
        public LuaTable GetTable(string tableName)
        {
            return GetGlobal(tableName) as LuaTable;
        }

        public void BeginModule(string name)
        {
            if (name == null)
            {
                lua.GetGlobal("_G");
                return;
            }
            if (lua.GetField(-1, name) != LuaType.Table)
            {
                lua.Pop(1);
                lua.NewTable();
                lua.PushCopy(-1);
                lua.SetField(-3, name);
            }
        }

        public void EndModule()
        {
            lua.Pop(1);
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            lua.RawGetInteger(LuaRegistry.Index, ClassMeta(t, baseType));
            lua.PushCopy(-1);
            lua.SetField(-3, name ?? t.Name);
        }

        public void EndClass()
        {
            lua.Pop(1);
        }

        public void BeginStaticLibs(string name)
        {
            lua.RawGetInteger(LuaRegistry.Index, classRef);
            lua.NewTable();
            lua.PushString(name);
            Check(lua.PCall(2, 1, 0));
            lua.PushCopy(-1);
            lua.SetField(-3, name);
        }

        public void EndStaticLibs()
        {
            lua.Pop(1);
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            PushWrapped(func);
            lua.SetField(-2, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            lua.GetField(-1, ".get");
            PushWrapped(get);
            lua.SetField(-2, name);
            lua.Pop(1);
            if (set != null)
            {
                lua.GetField(-1, ".set");
                PushWrapped(set);
                lua.SetField(-2, name);
                lua.Pop(1);
            }
        }
    }
}
