/*
 * Exposes engine, file, network, Android, transform and UI helpers as static methods that script
 * code can call, plus big-number string helpers and an HTTP facade. Most methods are thin
 * pass-throughs: network, download and platform calls fetch a manager from JalbeRixEntry, Java
 * calls forward to AndroidJavaObject, and transform helpers write a Transform's position, rotation
 * or scale. The conversions between world and FairyGUI coordinates flip the y axis between Unity's
 * bottom-left screen origin and the UI's top-left origin, and several distance and UI-placement
 * helpers build on them. CopyAbDis reads a manifest bundle to find the other bundles it must copy.
 * Http creates a single JalbeRixUnityWebRequest component on first use and sends every request
 * through it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LuaInterface;
using System.IO;
using System.Numerics;
using System.Text;
using FairyGUI;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using System.Security.Cryptography;
using UnityEngine.UI;

namespace JalbeRix
{
    /// <summary>
    /// Stateless; each method acts only on its arguments and on engine singletons such as
    /// Camera.main, Screen, GRoot.inst and the registered managers.
    /// </summary>
    public static class GameLuaWrappers
    {
        public static bool IsEditor()
        {
            return false;
        }

        /// <summary>
        /// Capture methods pass their output path through here, so the path is written exactly as
        /// given.
        /// </summary>
        public static string GetRealPath(string filePath)
        {
            return filePath;
        }

        public static void ReStart()
        {
            // Hands off to the Lua engine, which clears and restarts itself; nothing here keeps
            // state across the restart.
            GameMgr.Instance.GetLuaEngine().ClearAndReStart();
        }

        public static void ReLoadProto()
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            manager.LoadProto();
        }

        public static void ConnectServer(string ip, int port, byte channel)
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            // The channel byte selects which network channel is created, so several connections
            // can exist side by side; DisConnectServer tears one down by the same byte.
            manager.CreateNetWorkChannelAndConnect(ip, port, channel);
        }

        public static void DisConnectServer(byte channel)
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            manager.DestroyNetWorkChannel(channel);
        }

        public static NetWorkLuaHandler BindNetWorkHandler(LuaTable handle)
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            return manager.BindHandler(handle);
        }

        /// <summary>
        /// The manager's boolean result is returned unchanged; it binds a Lua proto table to the
        /// 64-bit key.
        /// </summary>
        public static bool BindRecvTable(LuaTable protoTable, ulong key)
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            return manager.BindRecvTable(protoTable, key);
        }
        /// <summary>
        /// Same idea as BindRecvTable, but the binding is identified by a game index plus a command
        /// number.
        /// </summary>
        public static bool BindRecvTableGame(LuaTable protoTable,int gameidx, ushort btcmd)
        {
            NetWorkManager manager = JalbeRixEntry.GetManager<NetWorkManager>();
            return manager.BindRecvTableGame(protoTable, gameidx, btcmd);
        }

        public static DownloadLuaHandler BindDownloadHandler(LuaTable handle)
        {
            DownloadManager manager = JalbeRixEntry.GetManager<DownloadManager>();
            return manager.BindHandler(handle);
        }

        public static void UnBindDownHandler()
        {
            DownloadManager manager = JalbeRixEntry.GetManager<DownloadManager>();
            manager.UnBindHandler();
        }

        public static PlatformLuaHandler BindPlatformHandler(LuaTable handle, string packageName)
        {
            PlatformUtil manager = JalbeRixEntry.GetManager<PlatformUtil>();
            return manager.BindHandler(handle, packageName);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and prints each of the 16 digest bytes as two lowercase hex
        /// digits, giving a 32-character string; the builder capacity of 40 covers that.
        /// </summary>
        public static string EncryptWithMD5(string source)
        {
            byte[] sor = Encoding.UTF8.GetBytes(source);
            MD5 md5 = MD5.Create();
            byte[] result = md5.ComputeHash(sor);
            StringBuilder strbul = new StringBuilder(40);
            for (int i = 0; i < result.Length; i++)
            {
                strbul.Append(result[i].ToString("x2"));
            }
            return strbul.ToString();
        }

        /// <summary>
        /// Returns 16 uppercase hex characters taken from digest bytes 4 through 11 (offset 0x4,
        /// count 8), not the full digest. A missing file gives an empty string; only
        /// FileNotFoundException is caught, so other I/O errors reach the caller.
        /// </summary>
        public static string EncrypFileMD5(string filePath)
        {
            try
            {
                string outString = "";
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    Stream samllStream = new FileStream(filePath, FileMode.Open);
                    // The whole file is read into one buffer sized from the stream length.
                    int num = (int)samllStream.Length;
                    byte[] bytes = new byte[num];
                    samllStream.Read(bytes, 0, num);
                    samllStream.Close();

                    System.Security.Cryptography.MD5CryptoServiceProvider get_md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] hash_byte = get_md5.ComputeHash(bytes);
                    //转化成显示的字符串  
                    outString = System.BitConverter.ToString(hash_byte, 0x4, 8).Replace("-", "");
                    return outString;
                }
                return "";
            }
            catch (FileNotFoundException)
            {
                return "";
            }
        }

        /// <summary>
        /// Same read as EncrypFileMD5 but prints the full 16-byte digest as 32 uppercase hex
        /// characters; an absent file gives an empty string.
        /// </summary>
        public static string EncrypFileMD532(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    Stream samllStream = new FileStream(filePath, FileMode.Open);
                    int num = (int)samllStream.Length;
                    byte[] bytes = new byte[num];
                    samllStream.Read(bytes, 0, num);
                    samllStream.Close();

                    System.Security.Cryptography.MD5CryptoServiceProvider get_md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] hash_byte = get_md5.ComputeHash(bytes);
                    //转化成显示的字符串  
                    string resule = System.BitConverter.ToString(hash_byte, 0).Replace("-", "");
                    return resule;
                }
                return "";
            }
            catch (FileNotFoundException)
            {
                return "";
            }
        }

        /// <summary>
        /// Deletes recursively, including all files and subfolders; a path that does not exist is
        /// ignored.
        /// </summary>
        public static void RemoveDirectory(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);
            if (info.Exists)
            {
                info.Delete(true);
            }
        }

        /// <summary>
        /// Resources.Load finds the asset by path under a Resources folder; the as-cast yields null
        /// when nothing is found or the asset is not a GameObject.
        /// </summary>
        public static GameObject LoadPrefebWithRes(string path)
        {
            return Resources.Load(path) as GameObject;
        }


        public static Material LoadMaterialWithRes(string path)
        {
            return Resources.Load(path) as Material;
        }

        /// <summary>
        /// Reads the image file whole and decodes it into a new texture.
        /// </summary>
        public static Texture2D CreateTexture2D(string fullpath)
        {
            Stream stream = File.Open(fullpath, FileMode.Open, FileAccess.Read);
            int len = (int)(stream.Length);
            byte[] picData = new byte[len];
            stream.Read(picData, 0, len);
            stream.Close();
            stream.Dispose();
            // The 0x0 size is a placeholder; LoadImage resizes the texture to the decoded image's
            // dimensions.
            Texture2D aTexture = new Texture2D(0, 0);
            aTexture.LoadImage(picData);//调用图像转换方法
            aTexture.Apply();
            return aTexture;
        }

        /// <summary>
        /// Copies the manifest bundle named infoFileName and its .manifest from srcDis to tgtDir,
        /// opens the copy, lists every bundle it records, then copies each listed bundle and its
        /// .manifest too. isDes chooses how the copy is opened: the whole file is decrypted in
        /// memory by Cryptor, or it is streamed through EncryptStream. After each bundle is copied,
        /// the Lua table's CopyCallback is called with the table and the total bundle count, so the
        /// script gets the same count on every call.
        /// </summary>
        public static void CopyAbDis(string srcDis, string infoFileName, string tgtDir, bool isDes, LuaTable handle)
        {
            string fullFileName = srcDis + "/" + infoFileName;

            // The copy in tgtDir, not the source, is the one opened below, so both copies must
            // finish first.
            CopyFile(fullFileName, tgtDir);
            CopyFile(fullFileName + ".manifest", tgtDir);

            AssetBundle bundle;
            EncryptStream StreamFile = null;
            if (isDes)
            {
                byte[] bytes = File.ReadAllBytes(tgtDir + "/" + infoFileName);
                Cryptor cryptor = new Cryptor();
                bundle = AssetBundle.LoadFromMemory(cryptor.Decrypt(bytes));
            }
            else
            {
                StreamFile = new EncryptStream(tgtDir + "/" + infoFileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096, false);
                bundle = AssetBundle.LoadFromStream(StreamFile);
            }

            // The list is built before Unload(true) because unloading frees the manifest asset it
            // was read from.
            List<string> lst = new List<string>(bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest").GetAllAssetBundles());
            bundle.Unload(true);
            // A bundle loaded from a stream reads it until it is unloaded.
            if (StreamFile != null)
            {
                StreamFile.Close();
            }
            for (int i = 0; i < lst.Count; i++)
            {
                string url = srcDis + "/" + lst[i];
                CopyFileAsync(url, tgtDir);
                CopyFileAsync(url + ".manifest", tgtDir);

                handle.GetLuaFunction("CopyCallback").Call<LuaTable, int>(handle, lst.Count);
            }
        }

        /// <summary>
        /// Spins on isDone until the WWW load finishes, so it returns only after the file is
        /// written; the target directory is created if missing.
        /// </summary>
        public static void CopyFileAsync(string srcDir, string tgtDir)
        {
            WWW loader = new WWW(srcDir);
            while (!loader.isDone)
            {

            }
            DirectoryInfo dir = new DirectoryInfo(tgtDir);
            if (!dir.Exists)
            {
                dir.Create();
            }
            // Only the last path segment of the source is kept, so "x/y/a.bundle" becomes tgtDir +
            // "/a.bundle", overwriting any file there.
            File.WriteAllBytes(tgtDir + "/" + Path.GetFileName(srcDir), loader.bytes);
            loader.Dispose();
        }

        /// <summary>
        /// Loads the source through WWW, so srcDir may be a URL or file path that WWW accepts, and
        /// blocks until the load is done before writing the bytes.
        /// </summary>
        public static void CopyFile(string srcDir, string tgtDir)
        {
            WWW loader = new WWW(srcDir);
            while (!loader.isDone)
            {

            }
            DirectoryInfo dir = new DirectoryInfo(tgtDir);
            if (!dir.Exists)
            {
                dir.Create();
            }
            File.WriteAllBytes(tgtDir + "/" + Path.GetFileName(srcDir), loader.bytes);
            loader.Dispose();
        }

        /// <summary>
        /// Recursively copies the contents of srcDir into tgtDir, overwriting existing files.
        /// Returns false when the source is missing or empty, or when the target is the source or
        /// lies inside it; results of the nested calls are not checked.
        /// </summary>
        public static bool CopyDirectory(string srcDir, string tgtDir)
        {
            DirectoryInfo source = new DirectoryInfo(srcDir);
            DirectoryInfo target = new DirectoryInfo(tgtDir);
            string separator = Path.DirectorySeparatorChar.ToString();
            // A separator is added to both paths before the prefix test so "C:/a/bc" is not
            // treated as inside "C:/a/b", while "C:/a/b/c" is; the comparison ignores case.
            if ((Path.TrimEndingDirectorySeparator(target.FullName) + separator).StartsWith(Path.TrimEndingDirectorySeparator(source.FullName) + separator, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            if (!source.Exists)
            {
                return false;
            }

            if (!target.Exists)
            {
                target.Create();
            }

            FileInfo[] files = source.GetFiles();
            DirectoryInfo[] dirs = source.GetDirectories();

            // This runs after the target is created, so an empty source still leaves an empty
            // target folder behind while returning false.
            if (files.Length == 0 && dirs.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < files.Length; i++)
            {
                File.Copy(files[i].FullName, Path.Combine(target.FullName, files[i].Name), true);
            }

            for (int i = 0; i < dirs.Length; i++)
            {
                CopyDirectory(dirs[i].FullName, Path.Combine(target.FullName, dirs[i].Name));
            }
            return true;
        }
        /// <summary>
        /// ReadPixels copies from whatever render target is active at the time of the call into an
        /// RGB24 texture, so alpha is dropped. The pixels are also written as a PNG file and the
        /// texture is returned to the caller.
        /// </summary>
        public static Texture2D CaptureScreenWithRect(Rect rect,string filepath)
        {
            Texture2D outtex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            outtex.ReadPixels(rect, 0, 0);
            outtex.Apply();
            byte[] bytes = outtex.EncodeToPNG();
            string fullPath = GetRealPath(filepath);
            File.WriteAllBytes(fullPath, bytes);
            return outtex;
        }
        /// <summary>
        /// Renders the camera once into a temporary RenderTexture of the rect's size and reads the
        /// rect from it.
        /// </summary>
        public static Texture2D CaptureCamera(Camera camera,Rect rect, string filepath)
        {
            RenderTexture render = new RenderTexture((int)rect.width, (int)rect.height, 0);
            camera.targetTexture = render;
            camera.Render();
            // ReadPixels reads from RenderTexture.active, so this must be set before the read and
            // cleared after.
            RenderTexture.active = render;

            Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(rect, 0, 0);
            screenShot.Apply();
            // The camera is pointed back at the screen and the temporary texture destroyed; the
            // returned Texture2D keeps its own copy of the pixels.
            camera.targetTexture = null;
            RenderTexture.active = null;
            GameObject.Destroy(render);
            byte[] bytes = screenShot.EncodeToPNG();
            string fullPath = GetRealPath(filepath);
            File.WriteAllBytes(fullPath, bytes);
            return screenShot;
        }

        /// <summary>
        /// Builds a real java.lang.String[] via java.lang.reflect.Array. A C# string[] passed
        /// straight to CallStatic would convert to object[] and be spread as separate arguments
        /// instead of one array.
        /// </summary>
        private static AndroidJavaObject javaArrayFromCS(string[] values)
        {
            AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
            AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
            }
            return arrayObject;
        }

        public static AndroidJavaObject GetStaticJavaObject(AndroidJavaClass javaClass, string name)
        {

            AndroidJavaObject obj_Activity = javaClass.GetStatic<AndroidJavaObject>(name);

            return obj_Activity;
        }

        /// <summary>
        /// The params array is passed through as the Java method's arguments; the overloads without
        /// args below call the method with none.
        /// </summary>
        public static void CallJavaFuncVoid(AndroidJavaObject obj, string methodName, params object[] args)
        {
            obj.Call(methodName, args);
        }

        public static int CallJavaFuncInt(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.Call<int>(methodName, args);
        }

        public static string CallJavaFuncString(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.Call<string>(methodName, args);
        }

        public static double CallJavaFuncdouble(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.Call<double>(methodName, args);
        }
        public static void CallJavaFuncVoid(AndroidJavaObject obj, string methodName)
        {
            obj.Call(methodName);
        }

        public static int CallJavaFuncInt(AndroidJavaObject obj, string methodName)
        {
            return obj.Call<int>(methodName);
        }

        public static string CallJavaFuncString(AndroidJavaObject obj, string methodName)
        {
            return obj.Call<string>(methodName);
        }

        public static double CallJavaFuncdouble(AndroidJavaObject obj, string methodName)
        {
            return obj.Call<double>(methodName);
        }


        public static void CallStaticJavaFuncVoid(AndroidJavaObject obj, string methodName, params object[] args)
        {
            obj.CallStatic(methodName, args);
        }
        /// <summary>
        /// Passes the strings as one Java String[] argument built by javaArrayFromCS.
        /// </summary>
        public static void CallStaticJavaFuncVoidStringList(AndroidJavaObject obj, string methodName, string[] values)
        {
            obj.CallStatic(methodName, javaArrayFromCS(values));
        }


        public static int CallStaticJavaFuncInt(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.CallStatic<int>(methodName, args);
        }

        public static string CallStaticJavaFuncString(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.CallStatic<string>(methodName, args);
        }

        public static double CallStaticJavaFuncdouble(AndroidJavaObject obj, string methodName, params object[] args)
        {
            return obj.CallStatic<double>(methodName, args);
        }
        public static void CallStaticJavaFuncVoid(AndroidJavaObject obj, string methodName)
        {
            obj.CallStatic(methodName);
        }

        public static int CallStaticJavaFuncInt(AndroidJavaObject obj, string methodName)
        {
            return obj.CallStatic<int>(methodName);
        }

        public static string CallStaticJavaFuncString(AndroidJavaObject obj, string methodName)
        {
            return obj.CallStatic<string>(methodName);
        }

        public static double CallStaticJavaFuncdouble(AndroidJavaObject obj, string methodName)
        {
            return obj.CallStatic<double>(methodName);
        }



        /// <summary>
        /// Moves localPosition at most dt units toward the target and reports arrival. Example:
        /// from (0,0,0) toward (3,4,0) with dt=2, one call lands on (1.2,1.6,0) and returns false;
        /// the third call reaches the target (distance 5) and returns true. Vector3 equality in
        /// Unity is approximate, so tiny float differences still count as arrived.
        /// </summary>
        public static bool MiMoveTowards(Transform trans, float x, float y, float z, float dt)
        {
            Vector3 waypoint = new Vector3(x, y, z);
            trans.localPosition = Vector3.MoveTowards(trans.localPosition, waypoint, dt);
            return trans.localPosition == waypoint;
        }

        /// <summary>
        /// dt is the Lerp fraction, clamped to 0..1, not an angle: 0.5 moves halfway each call, 1
        /// snaps to the target. Quaternion equality in Unity is approximate, so this reports true
        /// once the rotations are nearly the same.
        /// </summary>
        public static bool MiRotateTowards(Transform trans, float x, float y, float z, float w, float dt)
        {
            Quaternion waypoint = new Quaternion(x, y, z, w);
            trans.localRotation = Quaternion.Lerp(trans.localRotation, waypoint, dt);
            return trans.localRotation == waypoint;
        }


        /// <summary>
        /// Projects the world point with Camera.main, flips y because Unity screens start
        /// bottom-left while FairyGUI starts top-left, then maps into GRoot's coordinates. Example:
        /// with Screen.height 1080, a screen y of 100 becomes 980. The returned z is the camera
        /// depth, negative when the point is behind the camera.
        /// </summary>
        public static Vector3 WorldPosToScreenPos(Transform trans)
        {
            Vector3 resPos = trans.position;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(resPos);
            screenPos.y = Screen.height - screenPos.y;
            Vector2 newpos =  GRoot.inst.GlobalToLocal(new Vector2(screenPos.x, screenPos.y));
            return new Vector3(newpos.x, newpos.y, screenPos.z);
        }

        public static Vector3 WorldPosToScreenPos(Vector3 resPos)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(resPos);
            screenPos.y = Screen.height - screenPos.y;
            Vector2 newpos = GRoot.inst.GlobalToLocal(new Vector2(screenPos.x, screenPos.y));
            return new Vector3(newpos.x, newpos.y, screenPos.z);
        }

        public static Vector3 WorldPosToScreenPos(float x, float y, float z)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
            screenPos.y = Screen.height - screenPos.y;
            Vector2 newpos = GRoot.inst.GlobalToLocal(new Vector2(screenPos.x, screenPos.y));
            return new Vector3(newpos.x, newpos.y, screenPos.z);
        }

        /// <summary>
        /// Inverse of WorldPosToScreenPos: GRoot coordinates go to global UI space, y is flipped
        /// back to Unity's bottom-left origin, and z is the distance from Camera.main at which the
        /// world point is placed.
        /// </summary>
        public static Vector3 ScreenPosToWorld(float x, float y, float z)
        {
            Vector2 newpos = GRoot.inst.LocalToGlobal(x, y);
            newpos.y = Screen.height - newpos.y;
            return Camera.main.ScreenToWorldPoint(new Vector3(newpos.x, newpos.y, z));
        }


        /// <summary>
        /// posyDiff lifts the anchor in world units before projection (for example above a
        /// character's head); the two screen diffs then shift the result in UI units.
        /// </summary>
        public static void MoveUIObject(GObject obj, Transform unityTrans, float posyDiff, float screenXDiff, float screenYDiff)
        {
            Vector3 wordPos = unityTrans.position;
            wordPos.y += posyDiff;
            Vector3 vScreen = WorldPosToScreenPos(wordPos);
            obj.SetXY(vScreen.x + screenXDiff, vScreen.y + screenYDiff);
        }

        public static void MoveUIObject(GObject obj, float x, float y, float z)
        {
            obj.position = new Vector3(x, y, z);
        }

        public static void ResetNodePos(Transform resTrans, Transform tempTrans)
        {
            resTrans.localPosition = tempTrans.localPosition;
        }


        /// <summary>
        /// Copies the other node's world position into this node's localPosition, so the two only
        /// match when this node's parent has an identity transform.
        /// </summary>
        public static void ResetNodeGlobalPos(Transform resTrans, Transform tempTrans)
        {
            resTrans.localPosition = tempTrans.position;
        }

        public static void ResetNodePos(Transform resTrans, float x, float y, float z)
        {
            resTrans.localPosition = new Vector3(x, y, z);
        }


        public static void ResetNodeWorldPos(Transform resTrans, Transform tempTrans)
        {
            resTrans.position = tempTrans.position;
        }

        public static void ResetNodeWorldPos(Transform resTrans, float x, float y, float z)
        {
            resTrans.position = new Vector3(x, y, z);
        }

        public static void MoveNodeWorldPos(Transform resTrans, float x, float y, float z)
        {
            resTrans.position += new Vector3(x, y, z);
        }

        /// <summary>
        /// Moves resTrans by offect along the unit direction from b to a; if a and b share a
        /// position the direction is zero and nothing moves.
        /// </summary>
        public static void MoveNodeWorldPos(Transform resTrans, Transform a, Transform b, float offect)
        {
            Vector3 pos = a.position - b.position;
            pos = pos.normalized;
            resTrans.position = resTrans.position + pos * offect;
        }

        public static void MoveTowards(Transform resTrans, float x, float y, float z, float dis)
        {
            resTrans.position = Vector3.MoveTowards(resTrans.position, new Vector3(x, y, z), dis);
        }
        public static void TranslateUp(Transform trans, float dis)
        {
            trans.Translate(Vector3.up * dis, Space.World);
        }
        public static void TranslateDirectioin(Transform trans, float x, float y, float z)
        {
            trans.Translate(new Vector3(x, y, z), Space.World);
        }

        /// <summary>
        /// Like MoveNodeWorldPos with two transforms, but goes through Translate in world space.
        /// </summary>
        public static void TranslateDirectioin(Transform trans, Transform a, Transform b, float dis)
        {
            Vector3 pos = a.position - b.position;
            pos = pos.normalized;
            trans.Translate(pos * dis, Space.World);
        }

        public static void ResetNodeRotate(Transform resTrans, Transform tempTrans)
        {
            resTrans.localRotation = tempTrans.localRotation;
        }

        /// <summary>
        /// Puts the other node's world rotation into this node's local rotation, which only matches
        /// world space when the parent has no rotation.
        /// </summary>
        public static void ResetNodeGlobalRotate(Transform resTrans, Transform tempTrans)
        {
            resTrans.localRotation = tempTrans.rotation;
        }

        public static void ResetNodeRotate(Transform resTrans, float x, float y, float z)
        {
            resTrans.localRotation = Quaternion.Euler(new Vector3(x, y, z));
        }

        public static void ResetNodeRotate(Transform resTrans, float x, float y, float z, float w)
        {
            resTrans.localRotation = new Quaternion(x, y, z, w);
        }

        public static void ResetNodeAngles(Transform resTrans, float x, float y, float z)
        {
            resTrans.eulerAngles = new Vector3(x, y, z);
        }

        /// <summary>
        /// Changes only the world x angle and keeps the current y and z.
        /// </summary>
        public static void ResetNodeAngles(Transform resTrans, float x)
        {
            resTrans.eulerAngles = new Vector3(x, resTrans.eulerAngles.y, resTrans.eulerAngles.z);
        }

        /// <summary>
        /// Resets world position and world rotation, but scale is local, so a scaled parent still
        /// scales the node.
        /// </summary>
        public static void ResetNodeZero(Transform resTrans)
        {
            resTrans.position = new Vector3(0f, 0f, 0f);
            resTrans.localScale = new Vector3(1f, 1f, 1f);
            resTrans.eulerAngles = new Vector3(0f, 0f, 0f);
        }


        public static void LookAt(Transform resTrans, float x, float y, float z)
        {
            resTrans.LookAt(new Vector3(x, y, z));
        }

        /// <summary>
        /// Targets a point at the node's own height, so only the heading turns and the node stays
        /// level.
        /// </summary>
        public static void LookAt(Transform resTrans, float x, float z)
        {
            resTrans.LookAt(new Vector3(x, resTrans.position.y, z));
        }

        public static void LookAt(Transform resTrans, Transform a)
        {
            resTrans.LookAt(a.position);
        }

        /// <summary>
        /// LookRotation sets localRotation, so the direction is read in the parent's space; a zero
        /// vector gives no usable rotation.
        /// </summary>
        public static void LookAtDirection(Transform resTrans, float x, float y, float z)
        {
            resTrans.localRotation = Quaternion.LookRotation(new Vector3(x, y, z));
        }

        /// <summary>
        /// Faces along the direction from b to a, again applied as a local rotation.
        /// </summary>
        public static void LookAtDirection(Transform resTrans, Transform a, Transform b)
        {
            Vector3 pos = a.position - b.position;
            pos = pos.normalized;
            resTrans.localRotation = Quaternion.LookRotation(new Vector3(pos.x, pos.y, pos.z));
        }

        /// <summary>
        /// Compares localPosition, not world position, using Unity's approximate Vector3 equality.
        /// </summary>
        public static bool IsPosEqual(Transform resTrans, float x, float y, float z)
        {
            return resTrans.localPosition == new Vector3(x, y, z);
        }

        public static void RotateObject(Transform trans, float x, float y, float z)
        {
            // The direction runs from the node's localPosition to the point, so the point should
            // be given in the parent's space.
            Quaternion targetRotation = Quaternion.LookRotation(new Vector3(x, y, z) - trans.localPosition);
            trans.localRotation = targetRotation;
        }

        // 子游戏节点重置缩放比例
        public static void ResetNodeScale(Transform trans, float x, float y, float z)
        {
            trans.localScale = new Vector3(x, y, z);
        }

        public static void ResetNodeScale(Transform trans, float x)
        {
            trans.localScale = new Vector3(x, trans.localScale.y, trans.localScale.z);
        }

        // 判断点击位置是否在对象上面
        public static bool IsClickHitTarget(GObject obj)
        {
            // Mouse y is flipped to FairyGUI's top-left origin before converting into the object's
            // local space.
            Vector2 vScreen = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            vScreen.y = Screen.height - vScreen.y;
            Vector2 dailogPos = obj.GlobalToLocal(vScreen);
            // Points on the edges count as hits because the bounds test uses strict less-than and
            // greater-than.
            if (dailogPos.x < 0 || dailogPos.y < 0 || dailogPos.x > obj.width || dailogPos.y > obj.height)
            {
                return false;
            }
            return true;
        }

        //计算世界坐标对应屏幕坐标的距离
        public static float GetDistanceByWorldPos(float ax, float ay, float az, float bx, float by, float bz)
        {
            Vector3 sa = WorldPosToScreenPos(ax, ay, az);
            Vector3 sb = WorldPosToScreenPos(bx, by, bz);
            return Vector2.Distance(new Vector2(sa.x, sa.y), new Vector2(sb.x, sb.y));
        }

        public static float GetDistanceByTransform(Transform a, Transform b)
        {
            Vector3 sa = WorldPosToScreenPos(a.position);
            Vector3 sb = WorldPosToScreenPos(b.position);
            return Vector2.Distance(new Vector2(sa.x, sa.y), new Vector2(sb.x, sb.y));
        }

        /// <summary>
        /// Zeroes y on both points, giving the distance across the horizontal plane only.
        /// </summary>
        public static float GetDistanceNoY(Transform a, Transform b)
        {
            Vector3 posA = new Vector3(a.position.x, 0, a.position.z);
            Vector3 posB = new Vector3(b.position.x, 0, b.position.z);
            return Vector3.Distance(posA, posB);
        }

        public static float GetDistance(Transform a, Transform b)
        {
            return Vector3.Distance(a.position, b.position);
        }

        public static float GetDistance(Transform a, float x, float y, float z)
        {
            Vector3 pos = new Vector3(x, y, z);
            return Vector3.Distance(a.position, pos);
        }

        public static void GetTransformXYZ(Transform a, out float x, out float y, out float z)
        {
            x = a.position.x;
            y = a.position.y;
            z = a.position.z;
        }

        public static void GetTransformXZ(Transform a, out float x, out float z)
        {
            x = a.position.x;
            z = a.position.z;
        }

        public static void GetTransformX(Transform a, out float x)
        {
            x = a.position.x;
        }

        /// <summary>
        /// Input.mousePosition uses Unity's bottom-left pixel space, so x and y must be given in
        /// that space, not UI coordinates; its z is dropped in the conversion to Vector2.
        /// </summary>
        public static float GetFingerDragDistance(float x, float y)
        {
            return Vector2.Distance(Input.mousePosition, new Vector2(x, y));
        }

        /// <summary>
        /// The mask holds a single layer bit: layer 8 gives 1 &lt;&lt; 8 = 256. The ray has
        /// unlimited length and starts from Camera.main through the mouse position.
        /// </summary>
        public static bool TouchPhysicsRaycast(int layer, out RaycastHit hitinfo)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            return Physics.Raycast(ray, out hitinfo, Mathf.Infinity, 1 << layer);
        }

        /// <summary>
        /// Both ends are reset to the origin, so positionCount must be at least 2 for the two
        /// SetPosition calls to land; the int widths are converted to float.
        /// </summary>
        public static void InitLineRender2Position(LineRenderer line, int startWidth, int endWidth, int positionCount)
        {
            line.startWidth = startWidth;
            line.endWidth = endWidth;
            line.positionCount = positionCount;
            line.SetPosition(0, new Vector3(0, 0, 0));
            line.SetPosition(1, new Vector3(0, 0, 0));
        }

        public static void SetLineRender2Position(LineRenderer line, Transform a, Transform b)
        {
            line.SetPosition(0, a.position);
            line.SetPosition(1, b.position);
        }

        public static void SetLineRender2Position(LineRenderer line, Transform a, float ax, float ay, float az)
        {
            line.SetPosition(0, a.position);
            line.SetPosition(1, new Vector3(ax, ay, az));
        }

        public static GameObject[] PhysicsOverlapSphere(Transform trans, float range, int layerMask)
        {
            return PhysicsOverlapSphere(trans.position, range, layerMask);
        }
        public static GameObject[] PhysicsOverlapSphere(float x, float y, float z, float range, int layerMask)
        {
            return PhysicsOverlapSphere(new Vector3(x, y, z), range, layerMask);
        }
        /// <summary>
        /// Returns one GameObject per collider found, so an object with two colliders in range
        /// appears twice.
        /// </summary>
        public static GameObject[] PhysicsOverlapSphere(Vector3 vec, float range, int layerMask)
        {
            Collider[] collider = Physics.OverlapSphere(vec, range, layerMask);
            GameObject[] lst = new GameObject[collider.Length];
            for (int i = 0; i < collider.Length; i++)
            {
                lst[i] = collider[i].gameObject;
            }
            return lst;
        }

        /// <summary>
        /// The file name is path + filename + ".png" with no separator added, so path must end with
        /// one: "shots/" and "a" give "shots/a.png". ARGB32 keeps alpha, unlike the RGB24 capture
        /// methods.
        /// </summary>
        public static void SaveRenderTextureToPNG(RenderTexture renderTexture, string path, string filename)
        {
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }
            int width = renderTexture.width;
            int height = renderTexture.height;

            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            // ReadPixels reads from the active render texture, so the source is made active first.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();
            byte[] bytes = texture.EncodeToPNG();
            // The PNG bytes are already encoded, so the temporary texture can be destroyed before
            // the file is written.
            GameObject.Destroy(texture);
            FileStream fs = new FileStream(path + filename + ".png", FileMode.Create, FileAccess.Write);
            fs.Write(bytes, 0, bytes.Length);
            fs.Dispose();
            fs.Close();
        }
    }

    public static class GetDetailString
    {
        /// <summary>
        /// Appends cover zeros from _tempStr to first, repeating the whole padding string cover /
        /// length times and then a prefix for the remainder. Example: first "12", cover 5 gives
        /// "1200000".
        /// </summary>
        public static string GetUsefulString(string first, int cover)
        {
            StringBuilder sb = new StringBuilder(first);
            int _lenth = _tempStr.Length;
            int a = cover / _lenth;
            int b = cover % _lenth;
            for (int i = 0; i < a; i++)
            {
                sb.Append(_tempStr);
            }
            if (b > 0)
            {
                string addStr = _tempStr.Substring(0, b);
                sb.Append(addStr);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses first followed by cover zeros, i.e. first times 10 to the power cover: ("15", 3)
        /// gives 15000. first must be decimal integer text or Parse throws.
        /// </summary>
        public static BigInteger GetBigInteger(string first, int cover)
        {
            return BigInteger.Parse(GetUsefulString(first, cover));
        }

        /// <summary>
        /// Any first raised to 0 yields 1; a negative cover makes BigInteger.Pow throw.
        /// </summary>
        public static BigInteger PowInt(int first, int cover)
        {
            if (cover == 0)
                return new BigInteger(1);
            return BigInteger.Pow(new BigInteger(first), cover);
        }

        /// <summary>
        /// An empty list yields 1, the product identity.
        /// </summary>
        public static BigInteger GetListMultiply(params BigInteger[] list)
        {
            BigInteger result = new BigInteger(1);
            for (int i = 0; i < list.Length; i++)
            {
                result *= list[i];
            }
            return result;
        }

        public static byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// As a static field it is initialized before any method of the class first runs, so
        /// GetUsefulString can read it even though it is declared after that method.
        /// </summary>
        private static string _tempStr = "0000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
    }

    /// <summary>
    /// Static facade over a single request component; each method passes its arguments to the
    /// matching method on Instance unchanged.
    /// </summary>
    public static class Http
    {
        private static JalbeRixUnityWebRequest instance;

        public static JalbeRixUnityWebRequest Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so a
                // new host GameObject is created on first use or after the old one is destroyed.
                if (instance == null)
                {
                    GameObject go = new GameObject("JalbeRixUnityWebRequest");
                    instance = go.AddComponent<JalbeRixUnityWebRequest>();
                }
                return instance;
            }
        }

        public static void Get(string url, Action<string, HTTP_RES> actionResult,int httpIndex = 0)
        {
            Instance.Get(url, actionResult,httpIndex);
        }
        public static void Post(string url, List<IMultipartFormSection> lstformData, Action<string, HTTP_RES> actionResult,int httpIndex = 0)
        {
            Instance.Post(url, lstformData, actionResult,httpIndex);
        }
        /// <summary>
        /// Despite the name, this forwards to the component's Put method.
        /// </summary>
        public static void PostPut(string url, string str, Action<string, HTTP_RES> actionResult, int httpIndex = 0)
        {
            Instance.Put(url, str, actionResult, httpIndex);
        }
        public static void PostJson(string url, string bodyJsonString, Action<string, HTTP_RES> actionResult, int httpIndex = 0)
        {
            Instance.PostJson(url, bodyJsonString, actionResult, httpIndex);
        }

        public static void UploadByPut(string url, string lstformData, byte[] contentBytes, Action<string, int> actionResult, int httpIndex = 0)
        {
            Instance.UploadByPut(url, lstformData, contentBytes, actionResult, httpIndex);
        }

        /// <summary>
        /// Reads the whole file and uploads it with PUT; when the file does not exist nothing is
        /// sent and actionResult is never called.
        /// </summary>
        public static void UploadFile(string url, string lstformData, string localfullPath, Action<string, int> actionResult, int httpIndex = 0)
        {
            if (File.Exists(localfullPath))
            {
                byte[] repo = File.ReadAllBytes(localfullPath);
                Instance.UploadByPut(url, lstformData, repo, actionResult, httpIndex);
            }
        }

    }
}
