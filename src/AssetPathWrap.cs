/*
 * Exposes AssetPath to Lua in the same way: Register declares it with Singleton<AssetPath> as its
 * base and binds four methods, a constructor and six path properties that have getters but no
 * setters. Each method callback checks the receiver and one argument, calls through and pushes a
 * string or a boolean, and each getter pushes a field's value. GetBasePath and LocalFileExist are
 * the same calls AssetManager makes when it decides where to read a bundle from.
 */
using System;
using LuaInterface;

public class AssetPathWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(AssetPath), typeof(Singleton<AssetPath>));
		L.RegFunction("GetBasePath", GetBasePath);
		L.RegFunction("getVersionAndFileListPath", getVersionAndFileListPath);
		L.RegFunction("LocalFileExistEx", LocalFileExistEx);
		L.RegFunction("LocalFileExist", LocalFileExist);
		// New is the constructor name Lua calls, as AssetPath.New().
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

			// Only a call with no arguments is accepted; New builds its own object with the
			// parameterless constructor, while AssetManager's lookups go through
			// AssetPath.instance.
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
			// Two slots: the receiver and the path type.
			ToLua.CheckArgsCount(L, 2);
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			// Type_Nothing and Type_RunAssets give nil; RyAsset resolves Type_RunAssets itself.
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
			// The data folder's copy when it is there, else the packaged one.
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
			// AssetManager.LoadAssetSpriteSync makes this same check to read a bundle from the
			// data folder when it is there and from the packaged bundles otherwise.
			AssetPath obj = (AssetPath)ToLua.CheckObject<AssetPath>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// Looks in the data folder's data/ subfolder, where bundles are stored.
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
			// Getters read the receiver with ToObject and keep it in o, so a nil receiver is
			// reported with the "attempt to index" message.
			o = ToLua.ToObject(L, 1);
			AssetPath obj = (AssetPath)o;
			// The packaged files' folder, ending in a slash.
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
			// The packaged bundles' folder, data/ under streamingAssetsPath.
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
			// The data folder as a plain path, with no file scheme.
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
