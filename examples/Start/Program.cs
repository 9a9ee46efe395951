using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: builds the encrypted bundles into StreamingAssets as the editor would, sets the
/// Application paths, creates the start scene's GameMgr and runs the player loop.
/// Usage: Start [data folder, default the repo's Assets/] [frame count, default 60]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? Path.GetFullPath(args[0]) : FindAssets();
        int frames = args.Length > 1 ? int.Parse(args[1]) : 60;
        string root = Path.Combine(Path.GetTempPath(), "game-start");
        Application.dataPath = data;
        Application.streamingAssetsPath = Path.Combine(root, "StreamingAssets");
        Application.persistentDataPath = Path.Combine(root, "persistent");

        string bundles = Path.Combine(Application.streamingAssetsPath, "bundles");
        BundleBuilder.BuildLua(Path.Combine(data, "LuaScripts"), bundles);
        if (Directory.Exists(Path.Combine(data, "Res", "proto")))
        {
            BundleBuilder.BuildProto(Path.Combine(data, "Res", "proto"), bundles);
        }

        new GameObject("GameMgr").AddComponent<GameMgr>();
        Player.Run(frames);
    }

    private static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "LuaScripts")))
            {
                return Path.Combine(dir.FullName, "Assets");
            }
        }
        return Path.GetFullPath("Assets");
    }
}
