/// <summary>
/// Exposes JalbeRix.GetDetailString to Lua as the static library "GetDetailString". Each function
/// checks its argument count and types, and a failure is raised as a Lua error.
/// </summary>
public class JalbeRix_GetDetailStringWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Everything registered between BeginStaticLibs and EndStaticLibs lands in the one
		// "GetDetailString" table, so a new function must be added between these two calls; the
		// Lua name given to RegFunction is what scripts call.
		L.BeginStaticLibs("GetDetailString");
		L.RegFunction("GetUsefulString", new LuaInterface.LuaCSFunction(GetUsefulString));
		L.RegFunction("GetBigInteger", new LuaInterface.LuaCSFunction(GetBigInteger));
		L.RegFunction("PowInt", new LuaInterface.LuaCSFunction(PowInt));
		L.RegFunction("GetListMultiply", new LuaInterface.LuaCSFunction(GetListMultiply));
		L.RegFunction("GetBytes", new LuaInterface.LuaCSFunction(GetBytes));
		L.EndStaticLibs();
	}
	
	/// <summary>
	/// The attribute lets native Lua code call this static method back; the int it returns is the
	/// number of values left on the Lua stack, here one.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetUsefulString(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			// The Lua number is cast to int, which drops any fraction toward zero, so 3.7 becomes
			// 3 and -3.7 becomes -3.
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			string o = JalbeRix.GetDetailString.GetUsefulString(arg0, arg1);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			// A C# exception from the checks or from the wrapped call is passed to
			// toluaL_exception, which reports it to Lua as an error instead of letting it leave
			// the callback.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetBigInteger(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			System.Numerics.BigInteger o = JalbeRix.GetDetailString.GetBigInteger(arg0, arg1);
			// The BigInteger result goes back through PushValue rather than lua_pushstring, which
			// is used for the string result of GetUsefulString.
			LuaInterface.ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int PowInt(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// Both the base and the exponent are truncated to int before the call, so PowInt(2.5,
			// 3.9) passes 2 and 3.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			System.Numerics.BigInteger o = JalbeRix.GetDetailString.PowInt(arg0, arg1);
			LuaInterface.ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetListMultiply(System.IntPtr L)
	{
		try
		{
			// Unlike the other functions, there is no fixed argument count. Every value from stack
			// index 1 up to the top is collected into the BigInteger array, so GetListMultiply(a,
			// b, c) passes an array of three.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			System.Numerics.BigInteger[] arg0 = LuaInterface.ToLua.CheckParamsObject<System.Numerics.BigInteger>(L, 1, count);
			System.Numerics.BigInteger o = JalbeRix.GetDetailString.GetListMultiply(arg0);
			LuaInterface.ToLua.PushValue(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetBytes(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			byte[] o = JalbeRix.GetDetailString.GetBytes(arg0);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
