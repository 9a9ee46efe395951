/*
 * Loads the Lua scripts from encrypted asset bundles for the Lua client. LoadLuaFiles reads the
 * "IsInitCopy" preference and starts LoadBundles as a coroutine, then returns at once. LoadBundles
 * decrypts the main bundle and reads its AssetBundleManifest. It then starts one coroutine per
 * listed child bundle, and each child registers itself with LuaFileUtils by name. LoadFinished
 * waits until every child has counted itself off, then unloads the main bundle and calls
 * OnLoadFinished. CopyScript mirrors the main bundle, its children and their manifests from
 * streaming assets into persistent data, which LoadBundles prefers once the preference is set.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using JalbeRix;
using UnityEngine;


public class LuaEngine : LuaClient
{
    string srcPath = "";
    /// <summary>
    /// Child bundles still loading. LoadBundles sets it from the manifest, each CoLoadBundle
    /// subtracts one, and LoadFinished waits while it is above zero.
    /// </summary>
    int bundleCount = int.MaxValue;
    bool isCanReadWritePath;
    AssetBundle manifestBundle;
	protected override LuaFileUtils InitLoader()
	{
		return new LuaResLoader();
	}

	protected override void OpenLibs()
    {
		base.OpenLibs();

		OpenCJson();
	}

    protected override void LoadLuaFiles()
    {
        // Persistent-data copies are only considered when this preference is 1. Otherwise every
        // bundle comes from streaming assets.
        isCanReadWritePath = PlayerPrefs.GetInt("IsInitCopy", 0) == 1;
        LuaFileUtils.Instance.beZip = true;
        StartCoroutine(LoadBundles());
    }


    protected void CopyScript()
    {
        string dstPath = Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles" + "/" + "luaScript";
        string bigFile = dstPath + "/luaScript";
        string srcDir = Application.streamingAssetsPath.Replace("\\", "/") + "/" + "bundles" + "/" + "luaScript/";
        // Copies the main bundle and its manifest. Each child is then copied from the list in that
        // bundle's manifest.
        CopyFile(srcDir + "luaScript", dstPath);
        CopyFile(srcDir + "luaScript" + ".manifest", dstPath);

        // The main bundle is read back from the copy in dstPath, not from streaming assets.
        Stream fs = new EncryptStream(bigFile, FileMode.Open, FileAccess.Read, FileShare.None, 4096, false);
        AssetBundle luaBundle = AssetBundle.LoadFromStream(fs);
        List<string> luafiles = new List<string>(((AssetBundleManifest)luaBundle.LoadAsset("AssetBundleManifest")).GetAllAssetBundles());
        for (int i = 0; i < luafiles.Count; i++)
        {
            string path = srcDir + luafiles[i];
            CopyFile(path, dstPath);
            CopyFile(path + ".manifest", dstPath);
        }
        luaBundle.Unload(true);
        // The stream stays open while the bundle is loaded from it.
        fs.Close();
    }

    protected void CopyFile(string srcDir, string tgtDir)
    {
        // The source is read through WWW because a streaming-assets path on Android points inside
        // the package and cannot be opened with File. The file keeps its name under tgtDir, and
        // the directory is created if it is missing.
        WWW www = new WWW(srcDir);
        while (!www.isDone) { }
        DirectoryInfo dr = new DirectoryInfo(tgtDir);
        if (!dr.Exists)
        {
            dr.Create();
        }

        File.WriteAllBytes(tgtDir + "/" + Path.GetFileName(srcDir), www.bytes);
        www.Dispose();
    }

    protected IEnumerator LoadBundles()
    {
        string basePath = Application.streamingAssetsPath.Replace("\\", "/") + "/" + "bundles";
        bool isStreamPath = true;
        // The persistent copy is used for the main bundle only if the preference is set and both
        // the bundle and its manifest exist there.
        if (isCanReadWritePath && File.Exists(Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles" + "/" + "luaScript/" + "luaScript.manifest") && File.Exists(Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles" + "/" + "luaScript/" + "luaScript"))
        {
            isStreamPath = false;
            basePath = Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles";
        }

        string bigFilePath = basePath + "/" + "luaScript" + "/" + "luaScript";
        AssetBundle luaBundle;
        if (isStreamPath)
        {
            WWW www = new WWW(bigFilePath);
            yield return www;
            Cryptor cryptor = new Cryptor();
            // Bundles are stored encrypted, so the bytes are decrypted with Cryptor before Unity
            // loads them from memory.
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromMemoryAsync(cryptor.Decrypt(www.bytes));
            yield return bundleLoadRequest;
            luaBundle = bundleLoadRequest.assetBundle;
            www.Dispose();
        }
        else
        {
            byte[] stream = File.ReadAllBytes(bigFilePath);
            Cryptor cryptor = new Cryptor();
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromMemoryAsync(cryptor.Decrypt(stream));
            yield return bundleLoadRequest;
            luaBundle = bundleLoadRequest.assetBundle;
        }
        // The manifest bundle is kept until every child bundle has finished, then it is
        // unloaded.
        manifestBundle = luaBundle;
        List<string> luafiles = new List<string>(((AssetBundleManifest)luaBundle.LoadAsset("AssetBundleManifest")).GetAllAssetBundles());
        bundleCount = luafiles.Count;
        for (int i = 0; i < luafiles.Count; ++i)
        {
            string luafile = luafiles[i];
            string realPath = Application.streamingAssetsPath.Replace("\\", "/") + "/" + "bundles";
            bool isStreamFile = true;
            // Each child chooses its source on its own. A child with a persistent copy loads from
            // there even if the main bundle came from streaming assets.
            if (isCanReadWritePath && File.Exists(Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles" + "/" + "luaScript/" + luafile))
            {
                isStreamFile = false;
                realPath = Application.persistentDataPath.Replace("\\", "/") + "/" + "bundles";
            }
            string path = realPath + "/" + "luaScript" + "/" + luafile;
            // The file name without its extension becomes the key given to AddSearchBundle.
            string name = Path.GetFileNameWithoutExtension(luafile);
            // Child coroutines are started without waiting on them, so the bundles load in
            // parallel. LoadFinished does the waiting.
            StartCoroutine(CoLoadBundle(name, path, isStreamFile));
        }
        yield return StartCoroutine(LoadFinished());
    }

    private IEnumerator CoLoadBundle(string name, string path, bool isStreamPath)
    {
        if (isStreamPath)
        {
            WWW www = new WWW(path);
            yield return www;
            Cryptor cryptor = new Cryptor();
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromMemoryAsync(cryptor.Decrypt(www.bytes));
            yield return bundleLoadRequest;
            AssetBundle tempBundle = bundleLoadRequest.assetBundle;
            www.Dispose();
            // Coroutines run on the main thread, so no other coroutine can run between this
            // decrement and the registration that follows.
            bundleCount -= 1;
            LuaFileUtils.Instance.AddSearchBundle(name, tempBundle);
        }
        else
        {
            byte[] stream = File.ReadAllBytes(path);
            Cryptor cryptor = new Cryptor();
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromMemoryAsync(cryptor.Decrypt(stream));
            yield return bundleLoadRequest;
            AssetBundle tempBundle = bundleLoadRequest.assetBundle;
            bundleCount -= 1;
            LuaFileUtils.Instance.AddSearchBundle(name, tempBundle);
        }
    }

    private IEnumerator LoadFinished()
    {
        while (bundleCount > 0)
        {
            yield return null;
        }
        // This extra search path is added only once all bundles are registered, just before
        // OnLoadFinished.
        luaState.AddSearchPath(Application.dataPath + "/" + "temp" + "/" + "Lua");
        // Unloading with true also frees the manifest asset that was read from this bundle.
        manifestBundle.Unload(true);
        OnLoadFinished();
    }

    /// <summary>
    /// Clears the registered bundles, reopens the bit and cjson libraries on the existing state,
    /// then runs the whole load again. LoadLuaFiles rereads the preference, so a copy made since
    /// startup is used.
    /// </summary>
    public void ClearAndReStart()
    {
        LuaFileUtils.Instance.ClearSearchBundle();
        luaState.OpenLibs(LuaDLL.luaopen_bit);
        OpenCJson();
        LoadLuaFiles();
    }
}
