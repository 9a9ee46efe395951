using LuaInterface;

namespace JalbeRix
{
    /// <summary>
    /// The Lua table bound to hear downloads: OnDownloadStart(handle, path, length),
    /// OnDownloadSuccess(handle, path, length) and OnDownloadFailure(handle, path, code, message).
    /// </summary>
    public class DownloadLuaHandler
    {
        private readonly LuaTable _Table;

        public DownloadLuaHandler(LuaTable table)
        {
            _Table = table;
        }

        public void OnDownloadStart(string path, int length)
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnDownloadStart", path, length);
        }

        public void OnDownloadSuccess(string path, int length)
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnDownloadSuccess", path, length);
        }

        public void OnDownloadFailure(string path, long code, string message)
        {
            JalbeRixUtils.CallLuaHandler(_Table, "OnDownloadFailure", path, code, message);
        }
    }
}
