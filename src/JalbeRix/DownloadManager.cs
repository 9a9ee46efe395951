using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LuaInterface;

namespace JalbeRix
{
    /// <summary>
    /// Queues (path, url) downloads and hands them to free agents; the agents' events reach the
    /// bound Lua handler on the main thread, in Update.
    /// </summary>
    public class DownloadManager : JalbeRixManager
    {
        private readonly List<HttpDownloadAgentHelper> _FreeAgents = new List<HttpDownloadAgentHelper>();
        private readonly Dictionary<HttpDownloadAgentHelper, string> _Working = new Dictionary<HttpDownloadAgentHelper, string>();
        private readonly Queue<KeyValuePair<string, string>> _Tasks = new Queue<KeyValuePair<string, string>>();
        private readonly ConcurrentQueue<Action> _Events = new ConcurrentQueue<Action>();
        private DownloadLuaHandler _LuaHandler;

        public void AddDownloadAgentHelper(HttpDownloadAgentHelper helper)
        {
            helper.DownloadAgentHelperStartTrans += (sender, e) => _Events.Enqueue(() => _LuaHandler?.OnDownloadStart(_Working[helper], e.Length));
            helper.DownloadAgentHelperComplete += (sender, e) => _Events.Enqueue(() => Finish(helper, handler => handler.OnDownloadSuccess(_Working[helper], e.Length)));
            helper.DownloadAgentHelperError += (sender, e) => _Events.Enqueue(() => Finish(helper, handler => handler.OnDownloadFailure(_Working[helper], e.ResponseCode, e.ErrorMessage)));
            _FreeAgents.Add(helper);
        }

        private void Finish(HttpDownloadAgentHelper helper, Action<DownloadLuaHandler> tell)
        {
            if (_LuaHandler != null)
            {
                tell(_LuaHandler);
            }
            _Working.Remove(helper);
            _FreeAgents.Add(helper);
        }

        public void AddDownload(string path, string url)
        {
            _Tasks.Enqueue(new KeyValuePair<string, string>(path, url));
        }

        public DownloadLuaHandler BindHandler(LuaTable handle)
        {
            _LuaHandler = new DownloadLuaHandler(handle);
            return _LuaHandler;
        }

        public void UnBindHandler()
        {
            _LuaHandler = null;
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds)
        {
            Action evt;
            while (_Events.TryDequeue(out evt))
            {
                evt();
            }
            while (_FreeAgents.Count > 0 && _Tasks.Count > 0)
            {
                HttpDownloadAgentHelper agent = _FreeAgents[0];
                _FreeAgents.RemoveAt(0);
                KeyValuePair<string, string> task = _Tasks.Dequeue();
                _Working[agent] = task.Key;
                agent.Download(task.Key, task.Value);
            }
        }

        internal override void Shutdown()
        {
            _Tasks.Clear();
            _LuaHandler = null;
        }
    }
}
