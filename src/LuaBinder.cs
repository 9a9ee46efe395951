using LuaInterface;

/// <summary>
/// Registers the wraps with Lua: PlayerIKController and MyGLoader globally, the JalbeRix ones in
/// module JalbeRix. BufferWrap has nothing to register.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        PlayerIKControllerWrap.Register(L);
        MyGLoaderWrap.Register(L);
        L.BeginModule("JalbeRix");
        JalbeRix_UtilFuncWrap.Register(L);
        JalbeRix_HttpWrap.Register(L);
        JalbeRix_GetDetailStringWrap.Register(L);
        L.EndModule();
        L.EndModule();
    }
}
