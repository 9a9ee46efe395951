using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Does the editor's build of the bundles: zip archives of assets, DES-encrypted with the key
/// that Cryptor decrypts with.
/// </summary>
public static class BundleBuilder
{
    public static byte[] Zip(IDictionary<string, byte[]> assets)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            foreach (KeyValuePair<string, byte[]> asset in assets)
            {
                using (Stream entry = zip.CreateEntry(asset.Key).Open())
                {
                    entry.Write(asset.Value, 0, asset.Value.Length);
                }
            }
        }
        return ms.ToArray();
    }

    public static byte[] Encrypt(byte[] data)
    {
        DES des = DES.Create();
        byte[] key = Encoding.UTF8.GetBytes("luckyprg");
        return des.CreateEncryptor(key, key).TransformFinalBlock(data, 0, data.Length);
    }

    /// <summary>
    /// Writes an encrypted bundle and its plain .manifest beside it.
    /// </summary>
    public static void WriteBundle(string path, IDictionary<string, byte[]> assets)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Encrypt(Zip(assets)));
        File.WriteAllText(path + ".manifest", "Assets:\n- " + string.Join("\n- ", assets.Keys) + "\n");
    }

    /// <summary>
    /// bundles/luaScript/luaScript is the manifest bundle listing the bundle "lua", which holds
    /// each script as &lt;module path&gt;.lua.bytes.
    /// </summary>
    public static void BuildLua(string luaDir, string bundlesDir)
    {
        Dictionary<string, byte[]> scripts = new Dictionary<string, byte[]>();
        foreach (string file in Directory.GetFiles(luaDir, "*.lua", SearchOption.AllDirectories))
        {
            scripts[Path.GetRelativePath(luaDir, file).Replace('\\', '/') + ".bytes"] = File.ReadAllBytes(file);
        }
        WriteBundle(Path.Combine(bundlesDir, "luaScript", "lua"), scripts);
        WriteBundle(Path.Combine(bundlesDir, "luaScript", "luaScript"), new Dictionary<string, byte[]> { ["AssetBundleManifest"] = Encoding.UTF8.GetBytes("lua\n") });
    }

    /// <summary>
    /// bundles/proto/proto_root holds each file of the folder as Assets/Res/proto/&lt;name&gt;.bytes.
    /// </summary>
    public static void BuildProto(string protoDir, string bundlesDir)
    {
        Dictionary<string, byte[]> protos = new Dictionary<string, byte[]>();
        foreach (string file in Directory.GetFiles(protoDir))
        {
            protos["Assets/Res/proto/" + Path.GetFileNameWithoutExtension(file) + ".bytes"] = File.ReadAllBytes(file);
        }
        WriteBundle(Path.Combine(bundlesDir, "proto", "proto_root"), protos);
    }
}
