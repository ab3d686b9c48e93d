// Stand-in for ToLua's LuaState, LuaFunction, LuaByteBuffer and LuaException. There is no Lua VM:
// LuaState keeps what the wraps register, and the Lua side (the example or a test) holds its
// globals here, sets global functions as LuaFunctions made of delegates, and calls the registered
// functions and vars with values, getting back what the wrap pushed or the Lua error it raised.
using System;
using System.Collections.Generic;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public class LuaState
    {
        Dictionary<string, object> mGlobals = new Dictionary<string, object>();
        Dictionary<string, LuaCSFunction[]> mVars = new Dictionary<string, LuaCSFunction[]>();
        List<string> mScope = new List<string>();

        public void BeginModule(string name)
        {
            mScope.Add(name);
        }

        public void EndModule()
        {
            mScope.RemoveAt(mScope.Count - 1);
        }

        public void BeginClass(Type t, Type baseType)
        {
            mScope.Add(t.Name);
        }

        public void EndClass()
        {
            mScope.RemoveAt(mScope.Count - 1);
        }

        string FullName(string name)
        {
            List<string> parts = mScope.FindAll(part => !string.IsNullOrEmpty(part));
            parts.Add(name);
            return string.Join(".", parts);
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            mGlobals[FullName(name)] = func;
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            mVars[FullName(name)] = new LuaCSFunction[] { get, set };
        }

        /// <summary>
        /// A global by its dotted path, e.g. "OnExternalMessage" or "AssetManager.LoadAsset".
        /// </summary>
        public object this[string fullPath]
        {
            get
            {
                object value;
                mGlobals.TryGetValue(fullPath, out value);
                return value;
            }
            set { mGlobals[fullPath] = value; }
        }

        /// <summary>
        /// Lua's call of a registered function, e.g. Call("AssetManager.LoadAsset", am, "x", ...).
        /// </summary>
        public object[] Call(string fullPath, params object[] args)
        {
            LuaCSFunction func = this[fullPath] as LuaCSFunction;
            if (func == null)
            {
                throw new LuaException("attempt to call a nil value (" + fullPath + ")");
            }
            return LuaDLL.Invoke(func, args);
        }

        /// <summary>
        /// Lua's read of a registered var, e.g. GetVar("AssetManager.fileListStr", am).
        /// </summary>
        public object GetVar(string fullPath, object self)
        {
            return LuaDLL.Invoke(Var(fullPath, 0), new object[] { self })[0];
        }

        public void SetVar(string fullPath, object self, object value)
        {
            LuaDLL.Invoke(Var(fullPath, 1), new object[] { self, value });
        }

        LuaCSFunction Var(string fullPath, int index)
        {
            LuaCSFunction[] accessors;
            if (!mVars.TryGetValue(fullPath, out accessors) || accessors[index] == null)
            {
                throw new LuaException("field or property " + fullPath + " is not readable or writable");
            }
            return accessors[index];
        }
    }

    /// <summary>
    /// A Lua function; once disposed it refuses to be called.
    /// </summary>
    public class LuaFunction : IDisposable
    {
        Action<object[]> mBody;

        public LuaFunction(Action<object[]> body)
        {
            mBody = body;
        }

        public void Call(params object[] args)
        {
            if (mBody == null)
            {
                throw new LuaException("attempt to call a disposed LuaFunction");
            }
            mBody(args);
        }

        public void Call<T1>(T1 arg1)
        {
            Call(new object[] { arg1 });
        }

        public void Dispose()
        {
            mBody = null;
        }
    }

    /// <summary>
    /// The bytes of a Lua string.
    /// </summary>
    public class LuaByteBuffer
    {
        public byte[] buffer;

        public LuaByteBuffer(byte[] buffer)
        {
            this.buffer = buffer;
        }
    }

    public static class Debugger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
