// Replacement of ToLua's ToLua and TypeChecker on KeraLua: pushing and checking values, objects as userdata with their class's metatable.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        internal static LuaException ArgError(IntPtr L, int stackPos, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, expected, LuaDLL.Get(L).TypeName(stackPos)));
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int top = LuaDLL.lua_gettop(L);
            if (top != count)
            {
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", top));
            }
        }

        internal static string ToStr(Lua lua, int stackPos)
        {
            return System.Text.Encoding.UTF8.GetString(lua.ToBuffer(stackPos, false));
        }

        public static string ToString(IntPtr L, int stackPos)
        {
            Lua lua = LuaDLL.Get(L);
            return lua.IsStringOrNumber(stackPos) ? ToStr(lua, stackPos) : null;
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            Lua lua = LuaDLL.Get(L);
            if (lua.IsNoneOrNil(stackPos))
            {
                return null;
            }
            if (!lua.IsStringOrNumber(stackPos))
            {
                throw ArgError(L, stackPos, "string");
            }
            return ToString(L, stackPos);
        }

        public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
        {
            Lua lua = LuaDLL.Get(L);
            if (lua.Type(stackPos) == LuaType.String)
            {
                return lua.ToBuffer(stackPos, false);
            }
            return (byte[])CheckObject(L, stackPos, typeof(byte[]));
        }

        public static object ToObject(IntPtr L, int stackPos)
        {
            Lua lua = LuaDLL.Get(L);
            if (lua.Type(stackPos) != LuaType.UserData)
            {
                return null;
            }
            int id = Marshal.ReadInt32(lua.ToUserData(stackPos));
            LuaState.Get(L).objects.TryGetValue(id, out object obj);
            return obj;
        }

        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            if (LuaDLL.Get(L).IsNoneOrNil(stackPos))
            {
                return null;
            }
            object obj = ToObject(L, stackPos);
            if (!type.IsInstanceOfType(obj))
            {
                throw ArgError(L, stackPos, type.FullName);
            }
            return obj;
        }

        public static object CheckObject<T>(IntPtr L, int stackPos)
        {
            return CheckObject(L, stackPos, typeof(T));
        }

        public static Type CheckMonoType(IntPtr L, int stackPos)
        {
            return (Type)CheckObject(L, stackPos, typeof(Type));
        }

        /// <summary>Lua integers come back as long, other numbers as double.</summary>
        public static object ToVarObject(IntPtr L, int stackPos)
        {
            Lua lua = LuaDLL.Get(L);
            switch (lua.Type(stackPos))
            {
                case LuaType.Boolean:
                    return lua.ToBoolean(stackPos);
                case LuaType.Number:
                    // ToLua's own ToVarObject returns every Lua number as a double, so code
                    // written against it may get a long here where it expected a double.
                    return lua.IsInteger(stackPos) ? (object)lua.ToInteger(stackPos) : lua.ToNumber(stackPos);
                case LuaType.String:
                    return ToStr(lua, stackPos);
                case LuaType.Table:
                    return new LuaTable(LuaState.Get(L), lua, stackPos);
                case LuaType.Function:
                    return new LuaFunction(LuaState.Get(L), lua, stackPos);
                case LuaType.UserData:
                    return ToObject(L, stackPos);
                default:
                    return null;
            }
        }

        public static T[] CheckParamsObject<T>(IntPtr L, int stackPos, int count)
        {
            T[] list = new T[Math.Max(0, count - stackPos + 1)];
            for (int i = 0; i < list.Length; i++)
            {
                if (!(ToVarObject(L, stackPos + i) is T value))
                {
                    throw ArgError(L, stackPos + i, typeof(T).FullName);
                }
                list[i] = value;
            }
            return list;
        }

        public static Delegate CheckDelegate<T>(IntPtr L, int stackPos)
        {
            object value = ToVarObject(L, stackPos);
            if (value is LuaFunction func)
            {
                return MakeDelegate(typeof(T), func);
            }
            if (value == null || value is T)
            {
                return (Delegate)value;
            }
            throw ArgError(L, stackPos, typeof(T).FullName);
        }

        /// <summary>A delegate of the given type whose invocation calls the Lua function with its arguments.</summary>
        internal static Delegate MakeDelegate(Type type, LuaFunction func)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            ParameterExpression[] args = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression body = Expression.Call(Expression.Constant(func), typeof(LuaFunction).GetMethod(nameof(LuaFunction.LazyCall)),
                Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a, typeof(object)))));
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Convert(Expression.Call(typeof(ToLua).GetMethod(nameof(FirstResult), BindingFlags.Static | BindingFlags.NonPublic), body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
            }
            return Expression.Lambda(type, body, args).Compile();
        }

        private static object FirstResult(object[] results, Type type)
        {
            object first = results.FirstOrDefault();
            if (first == null || type.IsInstanceOfType(first))
            {
                return first ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            return Convert.ChangeType(first, type);
        }

        /// <summary>Pushes an object as userdata, the same userdata for the same object; a destroyed Unity object is nil.</summary>
        public static void PushObject(IntPtr L, object obj)
        {
            Lua lua = LuaDLL.Get(L);
            if (obj == null || (obj is UnityEngine.Object uo && uo == null))
            {
                lua.PushNil();
                return;
            }
            LuaState state = LuaState.Get(L);
            bool known = state.ids.TryGetValue(obj, out int id);
            lua.RawGetInteger(LuaRegistry.Index, state.uboxRef);
            if (known && lua.RawGetInteger(-1, id) == LuaType.UserData)
            {
                lua.Remove(-2);
                return;
            }
            if (known)
            {
                lua.Pop(1);
            }
            else
            {
                id = ++state.lastId;
                state.ids[obj] = id;
                state.objects[id] = obj;
            }
            Marshal.WriteInt32(lua.NewUserData(4), id);
            lua.RawGetInteger(LuaRegistry.Index, state.MetaOf(obj.GetType()));
            lua.SetMetaTable(-2);
            lua.PushCopy(-1);
            lua.RawSetInteger(-3, id);
            lua.Remove(-2);
        }

        public static void PushSealed<T>(IntPtr L, T obj)
        {
            PushObject(L, obj);
        }

        public static void PushValue<T>(IntPtr L, T value) where T : struct
        {
            PushObject(L, value);
        }

        public static void Push(IntPtr L, UnityEngine.Object obj)
        {
            PushObject(L, obj);
        }

        public static void Push(IntPtr L, byte[] bytes)
        {
            if (bytes == null)
            {
                LuaDLL.Get(L).PushNil();
            }
            else
            {
                LuaDLL.Get(L).PushBuffer(bytes);
            }
        }

        /// <summary>Pushes any C# value: primitives as Lua values, Lua references as themselves, the rest as objects.</summary>
        public static void Push(IntPtr L, object obj)
        {
            Lua lua = LuaDLL.Get(L);
            switch (obj)
            {
                case null:
                    lua.PushNil();
                    break;
                case string s:
                    LuaDLL.lua_pushstring(L, s);
                    break;
                case bool b:
                    lua.PushBoolean(b);
                    break;
                case byte[] bytes:
                    lua.PushBuffer(bytes);
                    break;
                case LuaBaseRef r:
                    r.Push(lua);
                    break;
                case float or double or decimal:
                    lua.PushNumber(Convert.ToDouble(obj));
                    break;
                // ToLua pushes long and ulong as its own 64-bit integer userdata, while here both
                // become plain Lua integers, and a ulong above long.MaxValue wraps to a negative
                // integer.
                case ulong ul:
                    lua.PushInteger(unchecked((long)ul));
                    break;
                case sbyte or byte or short or ushort or int or uint or long:
                    lua.PushInteger(Convert.ToInt64(obj));
                    break;
                default:
                    PushObject(L, obj);
                    break;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object obj = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, obj != null ? obj.ToString() : "null");
            return 1;
        }
    }

    public static class TypeChecker
    {
        public static bool CheckTypes<T1, T2>(IntPtr L, int pos)
        {
            return CheckType(L, typeof(T1), pos) && CheckType(L, typeof(T2), pos + 1);
        }

        private static bool CheckType(IntPtr L, Type type, int pos)
        {
            Lua lua = LuaDLL.Get(L);
            switch (lua.Type(pos))
            {
                case LuaType.Nil:
                    return !type.IsValueType;
                case LuaType.String:
                    return type == typeof(string) || type == typeof(byte[]);
                case LuaType.Number:
                    return type.IsPrimitive && type != typeof(bool);
                case LuaType.Boolean:
                    return type == typeof(bool);
                case LuaType.UserData:
                    return type.IsInstanceOfType(ToLua.ToObject(L, pos));
                case LuaType.Table:
                    return type == typeof(LuaTable);
                case LuaType.Function:
                    return type == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(type);
                default:
                    return false;
            }
        }
    }
}
