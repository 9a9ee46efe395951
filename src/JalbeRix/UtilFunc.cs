/*
 * Gathers static helpers that Lua calls: number conversion, time, child and sibling lookup, MD5
 * via GameLuaWrappers, paths, click binding, logging, and component and asset loading. The class
 * keeps no state; each helper hands straight on to .NET, Unity or GameLuaWrappers.
 */
using System;
using System.Linq;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRix
{
    /// <summary>
    /// Helpers that Lua reaches through JalbeRix_UtilFuncWrap.
    /// </summary>
    public class UtilFunc
    {
        public static int Int(object o)
        {
            // Convert rounds a double to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4.
            // Null gives 0, and a non-numeric string throws FormatException.
            return Convert.ToInt32(o);
        }

        public static float Float(object o)
        {
            return Convert.ToSingle(o);
        }

        public static long Long(object o)
        {
            return Convert.ToInt64(o);
        }

        public static float Random(float min, float max)
        {
            // Unity's float Range can return max as well as min.
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// The id part of a name such as item_42: the text after the last '_'.
        /// </summary>
        public static string Uid(string uid)
        {
            // For "item_42", LastIndexOf gives 4 and the result is "42". With no '_', LastIndexOf
            // gives -1, so the whole string comes back.
            return uid.Substring(uid.LastIndexOf('_') + 1);
        }

        /// <summary>
        /// The current Unix time in milliseconds.
        /// </summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static string GetTimeStr()
        {
            // This is local time, while GetTime is based on UTC.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static GameObject Child(GameObject go, string subnode)
        {
            return Child(go.transform, subnode);
        }

        public static GameObject Child(Transform go, string subnode)
        {
            // Find takes a path relative to this transform, such as "panel/title", and gives null
            // when nothing matches.
            Transform tran = go.Find(subnode);
            return tran == null ? null : tran.gameObject;
        }

        public static GameObject Peer(GameObject go, string subnode)
        {
            return Peer(go.transform, subnode);
        }

        public static GameObject Peer(Transform go, string subnode)
        {
            // A peer is a sibling found through the parent. A root object has no parent, so it has
            // no peers and null is returned.
            return go.parent == null ? null : Child(go.parent, subnode);
        }

        public static string md5(string source)
        {
            return GameLuaWrappers.EncryptWithMD5(source);
        }

        public static string md5file(string file)
        {
            return GameLuaWrappers.EncrypFileMD532(file).ToLowerInvariant();
        }

        public static void ClearChild(Transform go)
        {
            // Destroy takes effect at the end of the frame, so the destroyed children still count
            // in childCount right after this call.
            for (int i = go.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(go.GetChild(i).gameObject);
            }
        }

        public static void ClearMemory()
        {
            GC.Collect();
            // Collecting first lets objects that only managed references kept alive be unloaded.
            // UnloadUnusedAssets runs asynchronously, so memory is not yet freed when this
            // returns.
            Resources.UnloadUnusedAssets();
        }

        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        public static string DataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// The GameObject's Button calls the Lua function with the GameObject when clicked.
        /// </summary>
        public static void AddClick(GameObject go, object luafuc)
        {
            // The cast throws InvalidCastException unless Lua passed a function.
            LuaFunction func = (LuaFunction)luafuc;
            // This needs a Button on the GameObject. Each call adds another listener, so binding
            // twice makes one click call the function twice.
            go.GetComponent<Button>().onClick.AddListener(() => func.Call(go));
        }

        public static void Log(string str)
        {
            Debug.Log(str);
        }

        public static void LogWarning(string str)
        {
            Debug.LogWarning(str);
        }

        public static void LogError(string str)
        {
            Debug.LogError(str);
        }

        /// <summary>
        /// Adds the component type of that full name, found in the loaded assemblies.
        /// </summary>
        public static Component AddComponent(GameObject go, string assembly, string classname)
        {
            // The assembly argument only prefixes the type name. For example, "JalbeRix" and
            // "Panel" look for JalbeRix.Panel in every loaded assembly, and the first assembly
            // that has it wins.
            string name = string.IsNullOrEmpty(assembly) ? classname : assembly + "." + classname;
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new JalbeRixException("No component type " + name);
            }
            return go.AddComponent(type);
        }

        public static GameObject LoadPrefab(string path)
        {
            return GameLuaWrappers.LoadPrefebWithRes(path);
        }

        public static UnityEngine.Object LoadAssetAtDetailPath(string path, Type type)
        {
            // The path is relative to a Resources folder and has no extension. A missing asset
            // gives null.
            return Resources.Load(path, type);
        }

        public static void QuitGame()
        {
            Application.Quit();
        }
    }
}
