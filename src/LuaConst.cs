using LuaInterface;
using UnityEngine;

public static class LuaConst
{
	public static string luaDir        = Application.dataPath + "/LuaScripts";                            //lua逻辑代码目录
    public static string toluaDir      = Application.dataPath + "/ThirdUtils/ToLua/Lua";                //tolua lua文件目录
    /// <summary>
    /// Folders in this list are searched directly on disk rather than through bundles.
    /// </summary>
    public static string[] otherDir    = new string[1] { Application.dataPath + "/Resources/UI" };     //自定义目录,直接从目录加载
    public static string osDir         = "Android";     


    #region 运行路径配置
    /// <summary>
    /// With osDir "Android" this resolves to &lt;persistentDataPath&gt;/Android/LuaScripts.
    /// </summary>
    public static string luaResDir     = string.Format("{0}/{1}/LuaScripts", Application.persistentDataPath, osDir);         //手机运行时的lua存放路径
    public static string zbsDir = luaResDir + "/mobdebug/";            //if you zbstudio, luaide, eclipse debug mode, on mobile phone let openLuaSocket = true
    #endregion                  

    #region 调试
    //if you zbstudio, luaide, eclipse debug mode, on mobile phone let openLuaSocket = true. pc editor openLuaSocket always true
    public static bool openLuaSocket   = false;  //open lua socket, 启动LuaSocket功能，只有在非证书版本才可以开启(注：这里是方便断点,同时把上面 luaDir 以及 toluaLuaDir 最好设置为手机上的绝对路径
    public static bool openLuaDebugger = false;
    #endregion

}
