using LuaInterface;

/// <summary>
/// Registers the wraps with Lua; LuaClient calls Bind when it makes its LuaState.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        AssetManagerWrap.Register(L);
        AssetPathWrap.Register(L);
        L.EndModule();
    }
}
