// Replacement of ToLua's LuaFileUtils and LuaResLoader: reads required Lua files from the registered bundles, then from the search paths.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        private readonly Dictionary<string, AssetBundle> zipMap = new Dictionary<string, AssetBundle>();
        private readonly List<string> searchPaths = new List<string>();

        public static LuaFileUtils Instance { get; private set; }

        /// <summary>When true, modules are read from the registered bundles first.</summary>
        public bool beZip = false;

        public LuaFileUtils()
        {
            Instance = this;
        }

        public void AddSearchPath(string path)
        {
            if (!searchPaths.Contains(path))
            {
                searchPaths.Add(path);
            }
        }

        public void AddSearchBundle(string name, AssetBundle bundle)
        {
            zipMap[name] = bundle;
        }

        public void ClearSearchBundle()
        {
            foreach (AssetBundle bundle in zipMap.Values)
            {
                bundle.Unload(true);
            }
            zipMap.Clear();
        }

        /// <summary>"game.login", "game/login" and "game/login.lua" all name &lt;path&gt;game/login.lua(.bytes).</summary>
        public virtual byte[] ReadFile(string fileName)
        {
            string path = fileName.EndsWith(".lua") ? fileName.Substring(0, fileName.Length - 4) : fileName.Replace('.', '/');
            if (beZip)
            {
                foreach (AssetBundle bundle in zipMap.Values)
                {
                    TextAsset asset = bundle.Contains(path + ".lua.bytes") ? bundle.LoadAsset<TextAsset>(path + ".lua.bytes") : null;
                    if (asset != null)
                    {
                        return asset.bytes;
                    }
                }
            }
            foreach (string dir in searchPaths)
            {
                string file = Path.Combine(dir, path + ".lua");
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// This stub adds nothing, so scripts are never looked up in Resources. ToLua's LuaResLoader
    /// falls back to Resources.Load when no search path has the file.
    /// </summary>
    public class LuaResLoader : LuaFileUtils
    {
    }
}
