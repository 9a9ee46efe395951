// Replacement of ToLua's LuaBaseRef, LuaTable and LuaFunction on KeraLua: registry references with their Call forms.
using System;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        protected readonly LuaState state;
        private int reference;

        internal LuaBaseRef(LuaState state, Lua lua, int stackPos)
        {
            this.state = state;
            lua.PushCopy(stackPos);
            lua.XMove(state.lua, 1);
            reference = state.lua.Ref(LuaRegistry.Index);
        }

        internal void Push(Lua lua)
        {
            state.lua.RawGetInteger(LuaRegistry.Index, reference);
            if (lua.Handle != state.lua.Handle)
            {
                state.lua.XMove(lua, 1);
            }
        }

        public void Dispose()
        {
            if (reference > 0)
            {
                state.lua.Unref(LuaRegistry.Index, reference);
                reference = 0;
            }
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, Lua lua, int stackPos) : base(state, lua, stackPos)
        {
        }

        public object this[string key]
        {
            get
            {
                Lua lua = state.lua;
                Push(lua);
                lua.GetField(-1, key);
                object value = ToLua.ToVarObject(lua.Handle, -1);
                lua.Pop(2);
                return value;
            }
            set
            {
                Lua lua = state.lua;
                Push(lua);
                ToLua.Push(lua.Handle, value);
                lua.SetField(-2, key);
                lua.Pop(1);
            }
        }

        public LuaFunction GetLuaFunction(string name)
        {
            return this[name] as LuaFunction;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        private int beginTop = -1;

        internal LuaFunction(LuaState state, Lua lua, int stackPos) : base(state, lua, stackPos)
        {
        }

        /// <summary>Calls the function in protected mode and returns its results; a Lua error throws a LuaException.</summary>
        public object[] LazyCall(params object[] args)
        {
            Lua lua = state.lua;
            int top = lua.GetTop();
            Push(lua);
            foreach (object arg in args)
            {
                ToLua.Push(lua.Handle, arg);
            }
            try
            {
                if (lua.PCall(args.Length, -1, 0) != LuaStatus.OK)
                {
                    throw new LuaException(ToLua.ToStr(lua, -1));
                }
                object[] results = new object[lua.GetTop() - top];
                for (int i = 0; i < results.Length; i++)
                {
                    results[i] = ToLua.ToVarObject(lua.Handle, top + 1 + i);
                }
                return results;
            }
            finally
            {
                lua.SetTop(top);
            }
        }

        public void Call()
        {
            LazyCall();
        }

        public void Call<T1>(T1 arg1)
        {
            LazyCall(arg1);
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            LazyCall(arg1, arg2);
        }

        public void Call<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
        {
            LazyCall(arg1, arg2, arg3);
        }

        public void Call<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            LazyCall(arg1, arg2, arg3, arg4);
        }

        public void Call<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
        {
            LazyCall(arg1, arg2, arg3, arg4, arg5);
        }

        public void BeginPCall()
        {
            beginTop = state.lua.GetTop();
            Push(state.lua);
        }

        public void PCall()
        {
            Lua lua = state.lua;
            if (lua.PCall(lua.GetTop() - beginTop - 1, -1, 0) != LuaStatus.OK)
            {
                string msg = ToLua.ToStr(lua, -1);
                EndPCall();
                throw new LuaException(msg);
            }
        }

        public void EndPCall()
        {
            state.lua.SetTop(beginTop);
        }
    }
}
