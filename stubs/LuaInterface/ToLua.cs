// Stand-in for ToLua's LuaDLL and ToLua: they read and push values on the value stack of one call,
// which the IntPtr L names. An error raised on it (luaL_throw, toluaL_exception) ends the call as a
// LuaException on the Lua side.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace LuaInterface
{
    public static class LuaDLL
    {
        class Stack
        {
            public List<object> values = new List<object>();
            public string error;
        }

        static Dictionary<IntPtr, Stack> sStacks = new Dictionary<IntPtr, Stack>();
        static long sNext;

        internal static object[] Invoke(LuaCSFunction func, object[] args)
        {
            IntPtr L = new IntPtr(++sNext);
            Stack stack = new Stack();
            stack.values.AddRange(args);
            sStacks[L] = stack;
            try
            {
                int count = func(L);
                if (stack.error != null)
                {
                    throw new LuaException(stack.error);
                }
                return stack.values.GetRange(stack.values.Count - count, count).ToArray();
            }
            finally
            {
                sStacks.Remove(L);
            }
        }

        internal static List<object> Values(IntPtr L)
        {
            return sStacks[L].values;
        }

        public static int lua_gettop(IntPtr L)
        {
            return Values(L).Count;
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            Values(L).Add(value);
        }

        public static void lua_pushstring(IntPtr L, string str)
        {
            Values(L).Add(str);
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            // Only records the message and returns 0, so the wrap runs on and Invoke raises it
            // afterwards; ToLua's luaL_throw ends the call at once.
            sStacks[L].error = message;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e)
        {
            return luaL_throw(L, e.Message);
        }

        /// <summary>
        /// With no object to index, the error is msg.
        /// </summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg)
        {
            return luaL_throw(L, o == null ? msg : e.Message);
        }
    }

    public static class ToLua
    {
        public static object ToObject(IntPtr L, int stackPos)
        {
            List<object> values = LuaDLL.Values(L);
            return stackPos <= values.Count ? values[stackPos - 1] : null;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
            {
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
            }
        }

        /// <summary>
        /// nil gives null; a value of another type is an argument error.
        /// </summary>
        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            object value = ToObject(L, stackPos);
            if (value != null && !type.IsInstanceOfType(value))
            {
                throw new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, type.Name, value.GetType().Name));
            }
            return value;
        }

        public static object CheckObject<T>(IntPtr L, int stackPos)
        {
            return CheckObject(L, stackPos, typeof(T));
        }

        /// <summary>
        /// A Lua number reads as its text.
        /// </summary>
        public static string CheckString(IntPtr L, int stackPos)
        {
            object value = ToObject(L, stackPos);
            if (value is IConvertible && !(value is string) && !(value is bool))
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return (string)CheckObject(L, stackPos, typeof(string));
        }

        public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
        {
            object value = ToObject(L, stackPos);
            if (value is string)
            {
                return Encoding.UTF8.GetBytes((string)value);
            }
            return (byte[])CheckObject(L, stackPos, typeof(byte[]));
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
        {
            return (LuaFunction)CheckObject(L, stackPos, typeof(LuaFunction));
        }

        /// <summary>
        /// A Lua function becomes a delegate of type T that calls it with the delegate's arguments.
        /// </summary>
        public static Delegate CheckDelegate<T>(IntPtr L, int stackPos)
        {
            object value = ToObject(L, stackPos);
            if (!(value is LuaFunction))
            {
                return (Delegate)CheckObject(L, stackPos, typeof(T));
            }
            List<ParameterExpression> parameters = new List<ParameterExpression>();
            foreach (System.Reflection.ParameterInfo p in typeof(T).GetMethod("Invoke").GetParameters())
            {
                parameters.Add(Expression.Parameter(p.ParameterType, p.Name));
            }
            Expression args = Expression.NewArrayInit(typeof(object), parameters.ConvertAll(p => (Expression)Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(value), typeof(LuaFunction).GetMethod("Call", new Type[] { typeof(object[]) }), args);
            return Expression.Lambda(typeof(T), call, parameters).Compile();
        }

        public static void Push(IntPtr L, object o)
        {
            LuaDLL.Values(L).Add(o);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Push(L, o);
        }

        public static void PushSealed<T>(IntPtr L, T o)
        {
            Push(L, o);
        }

        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, o == null ? null : o.ToString());
            return 1;
        }
    }
}
