/*
 * Exposes AssetManager to Lua through tolua: Register declares the class with MonoBehaviour as its
 * base and binds each Lua name to a static callback here, and the fileListStr, versionStr and
 * instance properties to getter and setter callbacks. Every callback reads its arguments from the
 * Lua stack, with the receiver in slot 1, converts them with checking helpers, calls the matching
 * AssetManager member, pushes any result and returns how many values it pushed. A C# exception is
 * turned into a Lua error by toluaL_exception instead of escaping into native code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

public class AssetManagerWrap
{
	/// <summary>
	/// This must run on a LuaState before Lua code can use AssetManager; the strings given here are
	/// the names Lua sees, so changing one changes the Lua API while the C# method keeps its name.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(AssetManager), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("Init", Init);
		L.RegFunction("checkLocalPath", checkLocalPath);
		L.RegFunction("WaitInit", WaitInit);
		L.RegFunction("GetAllDependencies", GetAllDependencies);
		L.RegFunction("LoadAsset", LoadAsset);
		L.RegFunction("LoadBatchAsset", LoadBatchAsset);
		L.RegFunction("WriteFile", WriteFile);
		L.RegFunction("FileCopy", FileCopy);
		L.RegFunction("LoadAssetSpriteSync", LoadAssetSpriteSync);
		L.RegFunction("LoadAssetSpriteAsync", LoadAssetSpriteAsync);
		L.RegFunction("SetNativeSize", SetNativeSize);
		L.RegFunction("DestroyLoadedAsset", DestroyLoadedAsset);
		// __eq makes Lua's == on two of these values call op_Equality, and __tostring uses tolua's
		// shared converter.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("fileListStr", get_fileListStr, set_fileListStr);
		L.RegVar("versionStr", get_versionStr, set_versionStr);
		// Read only from Lua; the first read creates the lazy singleton.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback lets native Lua call this static method in ahead-of-time builds such as
	/// IL2CPP; every callback below carries it.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			// The receiver counts as an argument, so a count of 1 means a call with no explicit
			// arguments, as in mgr:Init().
			ToLua.CheckArgsCount(L, 1);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			obj.Init();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int checkLocalPath(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			obj.checkLocalPath();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int WaitInit(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			// The enumerator is handed to Lua as an object; this wrapper does not step through it.
			IEnumerator o = obj.WaitInit();
			ToLua.Push(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetAllDependencies(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			List<string> o = obj.GetAllDependencies(arg0);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadAsset(IntPtr L)
	{
		try
		{
			// The overload is chosen by total stack size with the receiver included:
			// mgr:LoadAsset(p, t) gives 3, adding a callback gives 4, adding an AssetType gives 5,
			// and any other count raises a Lua error.
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				// With three slots there is no completion callback, and AssetType.Default is used.
				RyAsset o = obj.LoadAsset(arg0, arg1, null, AssetType.Default);
				// The result is null only for an empty path, and Lua then gets nil.
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				// CheckDelegate turns the Lua function in slot 4 into an AssetComplete delegate.
				AssetComplete arg2 = (AssetComplete)ToLua.CheckDelegate<AssetComplete>(L, 4);
				RyAsset o = obj.LoadAsset(arg0, arg1, arg2, AssetType.Default);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				AssetComplete arg2 = (AssetComplete)ToLua.CheckDelegate<AssetComplete>(L, 4);
				AssetType arg3 = (AssetType)ToLua.CheckObject(L, 5, typeof(AssetType));
				RyAsset o = obj.LoadAsset(arg0, arg1, arg2, arg3);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AssetManager.LoadAsset");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadBatchAsset(IntPtr L)
	{
		try
		{
			// Same count-based dispatch as LoadAsset, but with a BatchComplete callback and a
			// BatchAsset result.
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				// The paths must already be a List<string> object; CheckObject checks and converts
				// it by that type.
				List<string> arg0 = (List<string>)ToLua.CheckObject(L, 2, typeof(List<string>));
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				BatchAsset o = obj.LoadBatchAsset(arg0, arg1, null, AssetType.Default);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				List<string> arg0 = (List<string>)ToLua.CheckObject(L, 2, typeof(List<string>));
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				BatchComplete arg2 = (BatchComplete)ToLua.CheckDelegate<BatchComplete>(L, 4);
				BatchAsset o = obj.LoadBatchAsset(arg0, arg1, arg2, AssetType.Default);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
				List<string> arg0 = (List<string>)ToLua.CheckObject(L, 2, typeof(List<string>));
				AssetPathType arg1 = (AssetPathType)ToLua.CheckObject(L, 3, typeof(AssetPathType));
				BatchComplete arg2 = (BatchComplete)ToLua.CheckDelegate<BatchComplete>(L, 4);
				AssetType arg3 = (AssetType)ToLua.CheckObject(L, 5, typeof(AssetType));
				BatchAsset o = obj.LoadBatchAsset(arg0, arg1, arg2, arg3);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AssetManager.LoadBatchAsset");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int WriteFile(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			// The bytes in slot 3 are wrapped in a LuaByteBuffer, whose buffer field WriteFile
			// writes out; WriteFile returns false when that buffer is null.
			LuaByteBuffer arg1 = new LuaByteBuffer(ToLua.CheckByteBuffer(L, 3));
			// The bool result is not pushed, so Lua gets no value either way; a failure while
			// creating the folder or writing throws and becomes a Lua error.
			obj.WriteFile(arg0, arg1);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int FileCopy(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			// A missing source only logs and returns false, and that value is not passed back, so
			// Lua sees the same empty return as on success.
			obj.FileCopy(arg0, arg1);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadAssetSpriteSync(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			UnityEngine.Object o = obj.LoadAssetSpriteSync(arg0);
			// Pushes nil when the name is missing, a loaded RyAsset holds the bundle, or the bundle
			// had no loadable assets.
			ToLua.Push(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int LoadAssetSpriteAsync(IntPtr L)
	{
		try
		{
			// Four slots are required: the receiver, two strings and a Lua function used as the
			// callback.
			ToLua.CheckArgsCount(L, 4);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			LuaFunction arg2 = ToLua.CheckLuaFunction(L, 4);
			obj.LoadAssetSpriteAsync(arg0, arg1, arg2);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetNativeSize(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			// The second slot must hold a UnityEngine.Object; another type raises a Lua error from
			// CheckObject.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.CheckObject<UnityEngine.Object>(L, 2);
			obj.SetNativeSize(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int DestroyLoadedAsset(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AssetManager obj = (AssetManager)ToLua.CheckObject<AssetManager>(L, 1);
			RyAsset arg0 = (RyAsset)ToLua.CheckObject<RyAsset>(L, 2);
			// A referenced asset stays; otherwise it leaves the loaded list and the next
			// LoadAsset of its path loads it anew.
			obj.DestroyLoadedAsset(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// ToObject, unlike the Check helpers, accepts nil, so comparing with nil works; the
			// test uses UnityEngine.Object's ==, which also counts a destroyed object as equal to
			// null.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_fileListStr(IntPtr L)
	{
		// o is declared outside the try so the handler can see a nil receiver and report the
		// "attempt to index" message rather than the raw exception.
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetManager obj = (AssetManager)o;
			string ret = obj.fileListStr;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fileListStr on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_versionStr(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetManager obj = (AssetManager)o;
			// Same nil-receiver handling as get_fileListStr.
			string ret = obj.versionStr;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index versionStr on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			// No receiver is read from the stack, since instance is static.
			ToLua.Push(L, AssetManager.instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_fileListStr(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetManager obj = (AssetManager)o;
			string arg0 = ToLua.CheckString(L, 2);
			// This replaces the list LoadAssetSpriteSync searches for "path|"; an empty string
			// makes every such call return nil.
			obj.fileListStr = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fileListStr on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_versionStr(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			AssetManager obj = (AssetManager)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.versionStr = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index versionStr on a nil value");
		}
	}
}
