// Stand-in for UnityEngine's assets: AssetBundle (a zip of assets), TextAsset, Material, Resources, WWW and AsyncOperation (Unity is not rebuilt here).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation here reports done from the start; in Unity, isDone stays false until the
        /// work has finished.
        /// </summary>
        internal Func<bool> done = () => true;

        public bool isDone
        {
            get { return done(); }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }
    }

    public class Material : Object
    {
    }

    public class AssetBundleManifest : Object
    {
        internal string[] bundles;

        public string[] GetAllAssetBundles()
        {
            return bundles;
        }
    }

    /// <summary>A bundle is a zip archive of assets named by path; an asset is found by its full name or its file name without extension, ignoring case.</summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            AssetBundle bundle = new AssetBundle();
            using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Open().CopyTo(ms);
                        bundle.assets[entry.FullName] = ms.ToArray();
                    }
                }
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            // Unity loads the bundle in the background, but here the whole zip is read before the
            // request is returned.
            return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
        }

        public static AssetBundle LoadFromStream(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            return LoadFromMemory(ms.ToArray());
        }

        private string Find(string name)
        {
            return assets.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public Object LoadAsset(string name)
        {
            string key = Find(name);
            if (key == null)
            {
                return null;
            }
            if (key == "AssetBundleManifest")
            {
                string text = System.Text.Encoding.UTF8.GetString(assets[key]);
                return new AssetBundleManifest { name = key, bundles = text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) };
            }
            // Every asset other than the manifest comes back as a TextAsset holding the raw entry
            // bytes; Unity returns the asset's real type.
            return new TextAsset { name = Path.GetFileNameWithoutExtension(key), bytes = assets[key] };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        /// <summary>
        /// The argument is ignored. In Unity, passing true also destroys objects already loaded
        /// from the bundle, but here TextAssets returned earlier keep their bytes.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
            destroyed = true;
        }
    }

    /// <summary>Reads Application.dataPath/Resources/&lt;path&gt;.*: .prefab gives a GameObject, .mat a Material, .txt/.bytes a TextAsset.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            string name = Path.GetFileName(path);
            switch (file == null ? null : Path.GetExtension(file))
            {
                case ".prefab":
                    return new GameObject(name);
                case ".mat":
                    return new Material { name = name };
                case ".txt":
                case ".bytes":
                    return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
                default:
                    return null;
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only the first file that Load matched is tested against the type. Unity instead
            // looks for an asset of that type among all assets sharing the path.
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>The stand-in caches no assets, so there is nothing left to unload.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>Reads a file path, a file:// URL, or an http(s) URL through HttpClient.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> task;

        public WWW(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                task = client.GetByteArrayAsync(url);
            }
            else
            {
                string path = url.StartsWith("file://") ? url.Substring(7) : url;
                task = Task.FromResult(File.Exists(path) ? File.ReadAllBytes(path) : null);
            }
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        public byte[] bytes
        {
            get
            {
                return task.IsCompletedSuccessfully && task.Result != null ? task.Result : new byte[0];
            }
        }

        public void Dispose()
        {
        }
    }
}
