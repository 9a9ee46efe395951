/*
 * A single persistent game manager. Awake keeps the first instance and destroys any later
 * GameObject carrying one. The surviving instance sets the frame rate and keeps the screen awake.
 * It also fetches the network and download managers, gives the download manager three HTTP agent
 * helpers, adds the LuaEngine component and registers a custom FairyGUI loader. Each frame, Update
 * ticks the framework entry point and then runs callbacks that any thread queued through the
 * static QueueOnMainThread. The static RunAsync runs work on the thread pool and blocks its caller
 * until fewer than sMaxThreads jobs are running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeRix;
using UnityEngine;
using System.Threading;

public class GameMgr : MonoBehaviour {
   private LuaEngine       _luaEngine;
   private JalbeRix.DownloadManager _DownloadMgr;
   private JalbeRix.NetWorkManager _NetMgr;
   private static GameMgr _instance = null;
   /// <summary>
   /// Count of RunAsync jobs currently running. It is changed only through Interlocked, because
   /// worker threads release their slots concurrently.
   /// </summary>
   private static int sNumThreads;
   /// <summary>
   /// Written only at the start of Update. Delayed items are therefore timed from the start of the
   /// current frame rather than from the moment they were queued.
   /// </summary>
   private static float sTime;
   public static int sMaxThreads = 4;
   public static GameMgr Instance { get { return _instance; } }
	public LuaEngine GetLuaEngine()
	{
		return _luaEngine;
	}
   private void Awake()
   {
      // The duplicate returns before Init runs, so managers, download helpers and the LuaEngine
      // are set up only once.
      if (_instance != null)
      {
         Destroy(this.gameObject);
         return;
      }

      //游戏帧数
      Application.targetFrameRate = 45;

      // Instance is assigned before Init, so anything Init triggers already sees it.
      _instance = this;
      DontDestroyOnLoad(this.gameObject);
      Init();
      //开启屏幕常亮
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
   }

   private void Init()
   {
       _NetMgr = JalbeRixEntry.GetManager<NetWorkManager>();
       _DownloadMgr = JalbeRixEntry.GetManager<DownloadManager>();
       for (int i = 0; i < 3; i++)
       {
           _DownloadMgr.AddDownloadAgentHelper(new JalbeRix.HttpDownloadAgentHelper());
       }
       //luaengine
       _luaEngine = this.gameObject.AddComponent<LuaEngine>();
       FairyGUI.UIObjectFactory.SetLoaderExtension(typeof(MyGLoader));

   }

   void Update()
   {
       // sTime is refreshed before the queues are drained, so items queued by this frame's
       // callbacks are timed from this frame.
       sTime = Time.time;
       JalbeRix.JalbeRixEntry.Update(Time.deltaTime, Time.unscaledDeltaTime);
       ThreadUtilUpdate(Time.deltaTime);
       Input.GetKeyDown(KeyCode.Return);
   }

    private void Test()
    {
        string name = Application.streamingAssetsPath + "/download/test.apk";
        string url = "https://downloads.example/game/Resources/app/app_release.apk";
        _DownloadMgr.AddDownload(name, url);
    }
    void OnDestroy() {
	}

    public struct DelayedQueueItem
    {
        public float time;
        public Action<object> action;
        public object param;
    }
    public struct NoDelayedQueueItem
    {
        public Action<object> action;
        public object param;
    }
    
    public void Start()
    {
        if (Application.platform.Equals(RuntimePlatform.Android))
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.ralvitro.ttadg.MainActivity"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("nMainActivity"))
                {
                    jo.Call("HideSplash");
                }
            }
        }
    }

    public static void QueueOnMainThread(Action<object> taction, object tparam)
    {
        QueueOnMainThread(taction, tparam, 0f);
    }

    /// <summary>
    /// Any nonzero time, including a negative one, goes to the delayed list, keyed against
    /// Time.time as of this frame's Update, so worker threads can queue too. Instance must already
    /// exist, or this throws.
    /// </summary>
    public static void QueueOnMainThread(Action<object> taction, object tparam, float time)
    {
        if (time != 0)
        {
            lock (Instance._delayed)
            {
                Instance._delayed.Add(new DelayedQueueItem { time = sTime + time, action = taction, param = tparam});
            }
        }
        else
        {
            lock (Instance._actions)
            {
                Instance._actions.Add(new NoDelayedQueueItem { action = taction, param = tparam });
            }
        }
    }

    /// <summary>
    /// This blocks the calling thread in 100 ms steps while sMaxThreads jobs are running. A slot
    /// is taken only if the count is still the one checked. The method always returns null.
    /// </summary>
    public static Thread RunAsync(Action a)
    {
        int running;
        // With sMaxThreads 4 and three jobs running, running reads 3 and the exchange writes 4. If
        // another caller took slot 4 first, the exchange returns 4, not 3, so this caller sleeps
        // and checks again.
        while ((running = sNumThreads) >=  sMaxThreads || Interlocked.CompareExchange(ref sNumThreads, running + 1, running) != running)
        {
            Thread.Sleep(100);
        }
        ThreadPool.QueueUserWorkItem(RunAction, a);
        return null;
    }

    private static void RunAction(object action)
    {
        try
        {
            ((Action)action)();
        }
        catch
        {
        }
        finally
        {
            // The slot is released in finally, so a job that throws still frees its place. The
            // empty catch discards the exception.
            Interlocked.Decrement(ref sNumThreads);
        }
    }
    private List<DelayedQueueItem> _delayed = new List<DelayedQueueItem>();
    private List<NoDelayedQueueItem> _actions = new List<NoDelayedQueueItem>();
    /// <summary>
    /// Scratch lists used only on the main thread and reused each frame to avoid allocating new
    /// lists.
    /// </summary>
    private List<NoDelayedQueueItem> _currentActions = new List<NoDelayedQueueItem>();
    private List<DelayedQueueItem> _currentDelayed = new List<DelayedQueueItem>();
    private void ThreadUtilUpdate(float dt)
    {
        // Count is read without the lock as a cheap check. An item added just after this read is
        // picked up next frame.
        if (_actions.Count > 0)
        {
            lock (_actions)
            {
                // Items are moved to the scratch list under the lock and run after the lock is
                // released. Callbacks that queue new actions add them to the emptied _actions, and
                // those run next frame.
                _currentActions.Clear();
                _currentActions.AddRange(_actions);
                _actions.Clear();
            }
            for (int i = 0; i < _currentActions.Count; i++)
            {
                _currentActions[i].action(_currentActions[i].param);
            }
        }
        if (_delayed.Count > 0)
        {
            lock (_delayed)
            {
                _currentDelayed.Clear();
                // An item queued when sTime was 10 with a delay of 2 has time 12. It runs in the
                // first Update where Time.time is at least 12. A negative delay gives a time
                // already past, so that item runs on the next drain.
                _currentDelayed.AddRange(
                    from d in _delayed
                    where d.time <= Time.time
                    select d);
                // Remove deletes one equal struct per due item, so identical duplicates are each
                // removed once.
                for (int i = 0; i < _currentDelayed.Count; i++)
                    _delayed.Remove(_currentDelayed[i]);
            }

            for (int i = 0; i < _currentDelayed.Count; i++)
                _currentDelayed[i].action(_currentDelayed[i].param);
        }
    }
    
}
