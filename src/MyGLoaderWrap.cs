/*
 * Registers MyGLoader for Lua with FairyGUI.GLoader as its base type. The only bindings added here
 * are a zero-argument New and __tostring.
 */
using System;

public class MyGLoaderWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(MyGLoader), typeof(FairyGUI.GLoader), null);
		L.RegFunction("New", _CreateMyGLoader);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateMyGLoader(IntPtr L)
	{
		try
		{
			// Any argument passed to New ends in luaL_throw. The instance is created only for an
			// empty call.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			
			if (count == 0)
			{
				MyGLoader obj = new MyGLoader();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: MyGLoader.New");
			}
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
