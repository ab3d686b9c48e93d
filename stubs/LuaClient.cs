// Stand-in for ToLua's LuaClient (global namespace): the MonoBehaviour that owns the LuaState; in
// Awake it makes the state and binds the wraps through LuaBinder, and CallLuaFunc calls a global
// Lua function by name.
using LuaInterface;
using UnityEngine;

public class LuaClient : MonoBehaviour
{
    public static LuaClient Instance { get; protected set; }

    protected LuaState luaState = null;

    protected virtual void Awake()
    {
        Instance = this;
        luaState = new LuaState();
        LuaBinder.Bind(luaState);
    }

    public static LuaState GetMainState()
    {
        return Instance.luaState;
    }

    public void CallLuaFunc(string funcName, params object[] args)
    {
        LuaFunction func = luaState[funcName] as LuaFunction;
        if (func == null)
        {
            Debug.LogError("lua function " + funcName + " does not exist");
            return;
        }
        func.Call(args);
    }
}
