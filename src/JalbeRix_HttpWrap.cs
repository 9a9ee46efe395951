/// <summary>
/// Exposes JalbeRix.Http to Lua as the static library "Http". Each request has two overloads told
/// apart only by argument count, and the extra trailing argument is an integer passed to the
/// overload that takes a timeout.
/// </summary>
public class JalbeRix_HttpWrap
{
	/// <summary>
	/// Builds the "Http" table with six request functions and the Instance property, each mapped to
	/// the wrapper of the same name below. Every wrapper forwards to the static JalbeRix.Http
	/// method of that name.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginStaticLibs("Http");
		L.RegFunction("Get", new LuaInterface.LuaCSFunction(Get));
		L.RegFunction("Post", new LuaInterface.LuaCSFunction(Post));
		L.RegFunction("PostPut", new LuaInterface.LuaCSFunction(PostPut));
		L.RegFunction("PostJson", new LuaInterface.LuaCSFunction(PostJson));
		L.RegFunction("UploadByPut", new LuaInterface.LuaCSFunction(UploadByPut));
		L.RegFunction("UploadFile", new LuaInterface.LuaCSFunction(UploadFile));
		// Only a getter is registered, because the setter slot is null, so scripts can read
		// Instance but cannot assign it.
		L.RegVar("Instance", new LuaInterface.LuaCSFunction(get_Instance), null);
		L.EndStaticLibs();
	}
	
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Get(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments Lua passed, and that number alone picks the
			// overload. Two arguments call the two-parameter Get, and three add the integer.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				// The second argument must convert to Action<string, HTTP_RES>. The wrapper then
				// returns 0, so the call itself gives Lua no value back.
				System.Action<string,JalbeRix.HTTP_RES> arg1 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 2);
				JalbeRix.Http.Get(arg0, arg1);
				return 0;
			}
			else if (count == 3)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				System.Action<string,JalbeRix.HTTP_RES> arg1 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 2);
				// Truncated to int, so a fractional value loses its fraction before it reaches
				// JalbeRix.Http.
				int arg2 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
				JalbeRix.Http.Get(arg0, arg1, arg2);
				return 0;
			}
			// Reached for any other count, such as one or four arguments, and raises a Lua error
			// naming the method. A matching count with a wrongly typed argument fails inside the
			// Check calls instead.
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.Get");
		}
		catch (System.Exception e)
		{
			// Exceptions from the checks or from JalbeRix.Http are turned into Lua errors here
			// rather than crossing back into native code.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Post(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				// The second argument must already be an object of type List of
				// IMultipartFormSection, because CheckObject checks it against exactly that type
				// before the cast.
				System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection> arg1 = (System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection>)LuaInterface.ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection>));
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				JalbeRix.Http.Post(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection> arg1 = (System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection>)LuaInterface.ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection>));
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				// The optional fourth argument is truncated to int in the same way as in Get, so
				// 2.9 becomes 2.
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				JalbeRix.Http.Post(arg0, arg1, arg2, arg3);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.Post");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int PostPut(System.IntPtr L)
	{
		try
		{
			// Dispatch mirrors Post, except that the second argument is a string instead of a form
			// list: three arguments or four with the integer.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				JalbeRix.Http.PostPut(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				JalbeRix.Http.PostPut(arg0, arg1, arg2, arg3);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.PostPut");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int PostJson(System.IntPtr L)
	{
		try
		{
			// PostJson takes the same shape as PostPut, which is two strings, a callback and
			// optionally the integer. Both strings are checked before the callback.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				JalbeRix.Http.PostJson(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				System.Action<string,JalbeRix.HTTP_RES> arg2 = (System.Action<string,JalbeRix.HTTP_RES>)LuaInterface.ToLua.CheckDelegate<System.Action<string,JalbeRix.HTTP_RES>>(L, 3);
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				JalbeRix.Http.PostJson(arg0, arg1, arg2, arg3);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.PostJson");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int UploadByPut(System.IntPtr L)
	{
		try
		{
			// The upload functions start one argument later than the requests, at four or five
			// arguments, because they take an extra data argument before the callback.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				// The third argument is read with CheckByteBuffer rather than CheckString, so it
				// reaches UploadByPut as a byte array.
				byte[] arg2 = LuaInterface.ToLua.CheckByteBuffer(L, 3);
				// The upload callbacks use Action<string, int>, not the Action<string, HTTP_RES>
				// of the request functions, so the Lua handler is given a string and an int.
				System.Action<string,int> arg3 = (System.Action<string,int>)LuaInterface.ToLua.CheckDelegate<System.Action<string,int>>(L, 4);
				JalbeRix.Http.UploadByPut(arg0, arg1, arg2, arg3);
				return 0;
			}
			else if (count == 5)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				byte[] arg2 = LuaInterface.ToLua.CheckByteBuffer(L, 3);
				System.Action<string,int> arg3 = (System.Action<string,int>)LuaInterface.ToLua.CheckDelegate<System.Action<string,int>>(L, 4);
				// With five arguments, the fifth is the integer. The checks run in argument order,
				// so a bad third argument raises before the callback is looked at.
				int arg4 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
				JalbeRix.Http.UploadByPut(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.UploadByPut");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int UploadFile(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				// All three leading arguments are strings. Which one is a path and which is a
				// destination is decided by JalbeRix.Http.UploadFile.
				string arg2 = LuaInterface.ToLua.CheckString(L, 3);
				System.Action<string,int> arg3 = (System.Action<string,int>)LuaInterface.ToLua.CheckDelegate<System.Action<string,int>>(L, 4);
				JalbeRix.Http.UploadFile(arg0, arg1, arg2, arg3);
				return 0;
			}
			else if (count == 5)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				string arg2 = LuaInterface.ToLua.CheckString(L, 3);
				System.Action<string,int> arg3 = (System.Action<string,int>)LuaInterface.ToLua.CheckDelegate<System.Action<string,int>>(L, 4);
				int arg4 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
				JalbeRix.Http.UploadFile(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}
			// Same fallback as the other wrappers: any count other than four or five ends here
			// with a Lua error.
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: JalbeRix.Http.UploadFile");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Instance(System.IntPtr L)
	{
		try
		{
			// Pushes whatever JalbeRix.Http.Instance holds at the moment of access. Each read fetches
			// it again, so nothing is cached on the Lua side.
			LuaInterface.ToLua.Push(L, JalbeRix.Http.Instance);
			// One value, the current instance, is left on the stack for the property read.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
