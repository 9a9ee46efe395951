/*
 * Holds the Lua table set by BindHandler and passes each platform message to that table's
 * OnPlatformMsg through JalbeRixUtils.CallLuaHandler. Dispose drops the table.
 */
using LuaInterface;

namespace JalbeRix
{
    /// <summary>
    /// The Lua table bound to hear platform messages: OnPlatformMsg(handle, cmdCode, jsonData).
    /// </summary>
    public class PlatformLuaHandler
    {
        private readonly PlatformUtil _Util;
        private LuaTable _Table;

        public PlatformLuaHandler(PlatformUtil util)
        {
            _Util = util;
        }

        public PlatformLuaHandler BindHandler(LuaTable handle)
        {
            // Returns itself so construction and binding can be chained.
            _Table = handle;
            return this;
        }

        public void OnPlatformMsg(int cmdCode, string jsonData)
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnPlatformMsg", cmdCode, jsonData);
        }

        public void Dispose()
        {
            _Table = null;
        }
    }
}
