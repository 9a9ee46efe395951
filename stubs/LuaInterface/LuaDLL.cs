// Replacement of ToLua's LuaDLL on KeraLua (Lua 5.4): errors travel back as a marker that the Lua-side wrapper raises, never as a longjmp over C# frames.
using System;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public static class LuaDLL
    {
        /// <summary>The light userdata that tells the Lua-side wrapper to raise the message that follows it.</summary>
        internal static readonly IntPtr ErrorMarker = new IntPtr(0x70DA);

        internal static Lua Get(IntPtr L)
        {
            return Lua.FromIntPtr(L);
        }

        public static int lua_gettop(IntPtr L)
        {
            return Get(L).GetTop();
        }

        public static void lua_pushinteger(IntPtr L, long n)
        {
            Get(L).PushInteger(n);
        }

        public static void tolua_pushint64(IntPtr L, long n)
        {
            Get(L).PushInteger(n);
        }

        public static void lua_pushnumber(IntPtr L, double number)
        {
            Get(L).PushNumber(number);
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            Get(L).PushBoolean(value);
        }

        public static void lua_pushstring(IntPtr L, string str)
        {
            if (str == null)
            {
                Get(L).PushNil();
            }
            else
            {
                Get(L).PushBuffer(System.Text.Encoding.UTF8.GetBytes(str));
            }
        }

        /// <summary>Checked in C#: a wrong type throws a LuaException for the wrap's catch block.</summary>
        public static double luaL_checknumber(IntPtr L, int stackPos)
        {
            Lua lua = Get(L);
            if (lua.Type(stackPos) != LuaType.Number && !(lua.Type(stackPos) == LuaType.String && lua.IsNumber(stackPos)))
            {
                throw ToLua.ArgError(L, stackPos, "number");
            }
            return lua.ToNumber(stackPos);
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            Lua lua = Get(L);
            lua.PushLightUserData(ErrorMarker);
            lua_pushstring(L, message);
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception e)
        {
            return luaL_throw(L, e.Message);
        }

        /// <summary>With no object and a message, the message tells of a nil receiver.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg)
        {
            return luaL_throw(L, o == null && msg != null ? msg : e.Message);
        }

        /// <summary>Opens a global bit table (band, bor, bxor, bnot, lshift, rshift, arshift, tobit) over Lua 5.4's 32-bit operators.</summary>
        public static int luaopen_bit(IntPtr L)
        {
            LuaState.Get(L).DoString(@"
local function tobit(x) x = math.tointeger(x) & 0xffffffff; if x >= 0x80000000 then x = x - 0x100000000 end return x end
bit = {
  tobit = tobit,
  band = function(a, b) return tobit(a & b) end,
  bor = function(a, b) return tobit(a | b) end,
  bxor = function(a, b) return tobit(a ~ b) end,
  bnot = function(a) return tobit(~a) end,
  lshift = function(a, n) return tobit(a << (n & 31)) end,
  rshift = function(a, n) return tobit((a & 0xffffffff) >> (n & 31)) end,
  arshift = function(a, n) return tobit(tobit(a) // (1 << (n & 31))) end,
}", "bit");
            return 0;
        }

        /// <summary>Registers package.loaded.cjson with encode and decode, handing on to System.Text.Json.</summary>
        public static int luaopen_cjson(IntPtr L)
        {
            LuaState state = LuaState.Get(L);
            Lua lua = state.lua;
            lua.GetGlobal("package");
            lua.GetField(-1, "loaded");
            lua.NewTable();
            state.PushWrapped(CJson.Encode);
            lua.SetField(-2, "encode");
            state.PushWrapped(CJson.Decode);
            lua.SetField(-2, "decode");
            lua.SetField(-2, "cjson");
            lua.Pop(2);
            return 0;
        }
    }
}
