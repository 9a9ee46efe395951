/*
 * Forwards Unity lifecycle messages to functions on a bound Lua table. BindLua stores the table
 * and calls InitLua. InitLua writes gameObject, transform and behaviour into the table and looks
 * up each callback once. A callback the table lacks stays null and is skipped. CreateNew builds a
 * GameObject, adds this component, binds the table and replays OnEnable. OnDestroy runs the Lua
 * OnDestroy, then disposes every cached function and the table.
 */
using System;
using LuaInterface;
using UnityEngine;

public class LuaMonoBehaviour : MonoBehaviour
{
    protected LuaTable _LuaTable;
    protected LuaFunction _AwakeFunc;
    protected LuaFunction _StartFunc;
    protected LuaFunction _UpdateFunc;
    protected LuaFunction _FixedUpdateFunc;
    protected LuaFunction _GuiFunc;
    protected LuaFunction _EnableFunc;
    protected LuaFunction _DisableFunc;
    protected LuaFunction _DestroyFunc;
    protected LuaFunction _ApplicationFocusFunc;
    protected LuaFunction _ApplicationPauseFunc;
    protected LuaFunction _ApplicationQuitFunc;
    /// <summary>
    /// Guards InitLua against a second lookup. BindLua clears it, so binding a new table fetches
    /// that table's functions.
    /// </summary>
    protected bool _IsInit = false;
    protected bool _IsCalledAwake = false;

    public static LuaMonoBehaviour CreateNew(string name, LuaTable table)
    {
        GameObject obj = new GameObject(name);
        LuaMonoBehaviour beh = obj.AddComponent<LuaMonoBehaviour>();
        beh.BindLua(table);
        // AddComponent sent OnEnable before the table was bound.
        beh.OnEnable();
        return beh;
    }
	/// <summary>
	/// Left empty because Unity calls Awake during AddComponent, before any table is bound. The Lua
	/// Awake is called from BindLua instead.
	/// </summary>
	protected  virtual void Awake()
	{
	}

	protected virtual void Start()
    {
        // The table is passed as the first argument, so a Lua function written with colon syntax
        // receives it as self.
        CallLuaFunction(_StartFunc, _LuaTable);
    }

    protected virtual void Update()
    {
        CallLuaFunction(_UpdateFunc, _LuaTable);
    }

    protected virtual void FixedUpdate()
    {
        CallLuaFunction(_FixedUpdateFunc, _LuaTable);
    }

    protected virtual void OnGUI()
    {
        CallLuaFunction(_GuiFunc, _LuaTable);
    }

    protected virtual void OnEnable()
    {
        CallLuaFunction(_EnableFunc, _LuaTable);
    }
    protected virtual void OnApplicationFocus(bool hasFocus)
    {
        // The focus flag follows the table, as the second Lua argument.
        CallLuaFunction(_ApplicationFocusFunc, _LuaTable, hasFocus);
    }
    protected virtual void OnApplicationPause(bool pauseStatus)
    {
        CallLuaFunction(_ApplicationPauseFunc, _LuaTable, pauseStatus);
    }
    protected virtual void OnApplicationQuit()
    {
        CallLuaFunction(_ApplicationQuitFunc, _LuaTable);
    }

    protected virtual void OnDisable()
    {
        CallLuaFunction(_DisableFunc, _LuaTable);
    }

    protected virtual void OnDestroy()
    {
        // The Lua OnDestroy runs first, while its functions and the table are still alive. The
        // table is disposed last.
        CallLuaFunction(_DestroyFunc, _LuaTable);

        DisposeLuaFunction(_AwakeFunc);
        DisposeLuaFunction(_StartFunc);
        DisposeLuaFunction(_EnableFunc);
        DisposeLuaFunction(_DisableFunc);
        DisposeLuaFunction(_DestroyFunc);
        DisposeLuaFunction(_UpdateFunc);
        DisposeLuaFunction(_FixedUpdateFunc);
        DisposeLuaFunction(_GuiFunc);
        DisposeLuaFunction(_ApplicationFocusFunc);
        DisposeLuaFunction(_ApplicationPauseFunc);
        DisposeLuaFunction(_ApplicationQuitFunc);

        if (_LuaTable != null)
        {
            _LuaTable.Dispose();
            _LuaTable = null;
        }
    }


    public void BindLua(LuaTable table)
    {
		_IsInit = false;
		_LuaTable = table;
		this.InitLua();
		CallLuaFunction(_AwakeFunc, _LuaTable);
		_IsCalledAwake = true;
    }

    protected virtual void InitLua()
    {
        if (_IsInit)
        {
            return;
        }
        // These fields are written before the functions are looked up and before Awake is called,
        // so the Lua Awake can already use them.
        _LuaTable["gameObject"] = gameObject;
        _LuaTable["transform"] = transform;
        _LuaTable["behaviour"] = this;

        _AwakeFunc = GetLuaFunction("Awake");
        _StartFunc = GetLuaFunction("Start");
        _EnableFunc = GetLuaFunction("OnEnable");
        _DisableFunc = GetLuaFunction("OnDisable");
        _DestroyFunc = GetLuaFunction("OnDestroy");
        _GuiFunc = GetLuaFunction("OnGUI");
        _UpdateFunc = GetLuaFunction("Update");
        _FixedUpdateFunc = GetLuaFunction("FixedUpdate");
        _ApplicationFocusFunc = GetLuaFunction("OnApplicationFocus");
        _ApplicationPauseFunc = GetLuaFunction("OnApplicationPause");
        _ApplicationQuitFunc = GetLuaFunction("OnApplicationQuit");
        _IsInit = true;
    }

    public LuaFunction GetLuaFunction(string funcName)
    {
        if (_LuaTable == null)
        {
            return null;
        }
        try
        {
            // A lookup that throws is logged and yields null, which the CallLuaFunction overloads
            // then skip.
            return _LuaTable.GetLuaFunction(funcName);
        }
        catch (Exception)
        {
            Debug.LogError("GetLuaFunction Error :" + funcName);
        }
        return null;
    }

    /// <summary>
    /// A null function is skipped. An exception raised from Lua is logged rather than rethrown, so
    /// a failing callback does not break the Unity message that called it.
    /// </summary>
    public void CallLuaFunction<T>(LuaFunction func, T arg)
    {
        try
        {
            if (func != null)
            {
                func.Call<T>(arg);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("调用Lua方法出错:" + ex);
        }
    }

	/// <summary>
	/// These overloads differ only in argument count and pass the table plus up to four values.
	/// </summary>
	public void CallLuaFunction<T1, T2>(LuaFunction func, T1 arg1, T2 arg2)
	{
		try
		{
			if (func != null)
			{
				func.Call(arg1, arg2);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("调用Lua方法出错:" + ex);
		}
	}

	public void CallLuaFunction<T1, T2, T3>(LuaFunction func, T1 arg1, T2 arg2, T3 arg3)
	{
		try
		{
			if (func != null)
			{
				func.Call(arg1, arg2, arg3);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("调用Lua方法出错:" + ex);
		}
	}

    public void CallLuaFunction<T1, T2, T3, T4>(LuaFunction func, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        try
        {
            if (func != null)
            {
                func.Call(arg1, arg2, arg3, arg4);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("调用Lua方法出错:" + ex);
        }
    }

    public void CallLuaFunction<T1, T2, T3, T4, T5>(LuaFunction func, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        try
        {
            if (func != null)
            {
                func.Call(arg1, arg2, arg3, arg4, arg5);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("调用Lua方法出错:" + ex);
        }
    }

    public void DisposeLuaFunction(LuaFunction func)
    {
        if (func != null)
        {
            func.Dispose();
            func = null;
        }
    }
}
