using System;
using System.Collections.Generic;

namespace JalbeRix
{
    /// <summary>
    /// Entry of the framework: each manager is made on first use, one per type, and ticked by Update.
    /// </summary>
    public static class JalbeRixEntry
    {
        private static readonly Dictionary<Type, JalbeRixManager> _Managers = new Dictionary<Type, JalbeRixManager>();

        public static T GetManager<T>() where T : JalbeRixManager, new()
        {
            JalbeRixManager manager;
            if (!_Managers.TryGetValue(typeof(T), out manager))
            {
                manager = new T();
                _Managers.Add(typeof(T), manager);
            }
            return (T)manager;
        }

        public static void Update(float elapseSeconds, float realElapseSeconds)
        {
            foreach (JalbeRixManager manager in new List<JalbeRixManager>(_Managers.Values))
            {
                manager.Update(elapseSeconds, realElapseSeconds);
            }
        }
    }
}
