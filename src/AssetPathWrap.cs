using System;
using LuaInterface;

public class AssetPathWrap
{
	public static void Register(LuaState L)
	{
		// Registered under Singleton of AssetPath so Lua also inherits the base type's members.
		L.BeginClass(typeof(AssetPath), typeof(Singleton<AssetPath>));
		L.RegFunction("GetBasePath", GetBasePath);
		L.RegFunction("getVersionAndFileListPath", getVersionAndFileListPath);
		L.RegFunction("LocalFileExistEx", LocalFileExistEx);
		L.RegFunction("LocalFileExist", LocalFileExist);
		// New makes a separate AssetPath and does not replace the singleton used by AssetManager.
		L.RegFunction("New", _CreateAssetPath);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("streamingAssetsPath", get_streamingAssetsPath, null);
		L.RegVar("streamingAssetsBundlePath", get_streamingAssetsBundlePath, null);
		L.RegVar("localBundlePath", get_localBundlePath, null);
		L.RegVar("localPath", get_localPath, null);
		L.RegVar("serverPath", get_serverPath, null);
		L.RegVar("localNoWWWPath", get_localNoWWWPath, null);
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateAssetPath(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// The constructor accepts no arguments; any argument raises a Lua error.
			if (count == 0)
			{
				AssetPath obj = new AssetPath();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: AssetPath.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetBasePath(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			// Only localFilePath gives a real path; other values give an empty string.
			AssetPathType arg0 = (AssetPathType)ToLua.CheckObject(L, 2, typeof(AssetPathType));
			string o = obj.GetBasePath(arg0);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int getVersionAndFileListPath(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// Throws when the base path has no StreamingAssets segment, including the empty base
			// path on non-editor builds, and Lua then gets an error.
			string o = obj.getVersionAndFileListPath(arg0);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LocalFileExistEx(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// On WebGL this always answers false.
			bool o = obj.LocalFileExistEx(arg0);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LocalFileExist(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// On WebGL the argument is joined to the trimmed base path before checking, so pass a
			// bare file name there.
			bool o = obj.LocalFileExist(arg0);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_streamingAssetsPath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			// The value depends on build platform; unknown platforms give an empty string and log
			// an error.
			string ret = obj.streamingAssetsPath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index streamingAssetsPath on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_streamingAssetsBundlePath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			// Outside the editor this is empty, so paths built from it are relative.
			string ret = obj.streamingAssetsBundlePath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index streamingAssetsBundlePath on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_localBundlePath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			string ret = obj.localBundlePath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index localBundlePath on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_localPath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			string ret = obj.localPath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index localPath on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_serverPath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			string ret = obj.serverPath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index serverPath on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_localNoWWWPath(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			// On WebGL no file scheme is added; elsewhere the result starts with file scheme.
			string ret = obj.localNoWWWPath;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index localNoWWWPath on a nil value");
		}
	}
}
