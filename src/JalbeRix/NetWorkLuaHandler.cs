using LuaInterface;

namespace JalbeRix
{
    /// <summary>
    /// The Lua table bound to receive packets: it hears OnWriteTableStart(handle) before a table is
    /// filled and OnWriteTableEnd(handle, table) after.
    /// </summary>
    public class NetWorkLuaHandler
    {
        private readonly LuaTable _Table;

        /// <summary>
        /// Reads the body of the packet being delivered.
        /// </summary>
        public NetWorkStream RecvBuffer { get; } = new NetWorkStream();

        public NetWorkLuaHandler(LuaTable table)
        {
            _Table = table;
        }

        public void OnWriteTableStart()
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnWriteTableStart");
        }

        public void OnWriteTableEnd(LuaTable table)
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnWriteTableEnd", table);
        }
    }
}
