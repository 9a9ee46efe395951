/*
 * Exposes the PlayerIKController component to Lua with an __eq metamethod, __tostring and three
 * read-write fields: weight, rightHandFollowObj and leftHandFollowObj. Each getter takes the
 * instance at stack position 1 and pushes the field. Each setter takes the instance at position 1
 * and the new value at position 2. No New is registered here.
 */
using System;

public class PlayerIKControllerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(PlayerIKController), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("weight", get_weight, set_weight);
		L.RegVar("rightHandFollowObj", get_rightHandFollowObj, set_rightHandFollowObj);
		L.RegVar("leftHandFollowObj", get_leftHandFollowObj, set_leftHandFollowObj);
		L.EndClass();
	}
	
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			// Both sides are compared as UnityEngine.Object, so Unity's overloaded == applies.
			// Under that rule, a destroyed component compares equal to nil.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_weight(IntPtr L)
	{
		// o is declared outside the try so the catch can hand it to toluaL_exception along with
		// the nil-index message. If ToObject itself fails, o stays null.
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// A value that is not a PlayerIKController makes the cast throw. A nil instance makes
			// the field access throw. Both errors reach the catch below.
			PlayerIKController obj = (PlayerIKController)o;
			float ret = obj.weight;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index weight on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_rightHandFollowObj(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerIKController obj = (PlayerIKController)o;
			UnityEngine.Transform ret = obj.rightHandFollowObj;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index rightHandFollowObj on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_leftHandFollowObj(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerIKController obj = (PlayerIKController)o;
			UnityEngine.Transform ret = obj.leftHandFollowObj;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index leftHandFollowObj on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_weight(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerIKController obj = (PlayerIKController)o;
			// luaL_checknumber raises a Lua error for a non-number. The double it returns is
			// narrowed to float before it is stored.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.weight = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index weight on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_rightHandFollowObj(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerIKController obj = (PlayerIKController)o;
			// CheckObject<Transform> raises a Lua error when the new value is not a Transform.
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 2);
			obj.rightHandFollowObj = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index rightHandFollowObj on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_leftHandFollowObj(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerIKController obj = (PlayerIKController)o;
			// The left-hand setter follows the same pattern as the right-hand one: the instance
			// comes from position 1 and a Transform-checked value from position 2.
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.CheckObject<UnityEngine.Transform>(L, 2);
			obj.leftHandFollowObj = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index leftHandFollowObj on a nil value");
		}
	}
}
