// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass, with a stand-in of the Android host:
// UnityPlayer.currentActivity keeps every call it gets, in calls, for a run to read. It answers
// CallNativeInterface for method_name IsAppInstalled with {"code":0} when the appId is among the
// installed apps named, comma-separated, by the environment variable ANDROID_INSTALLED_APPS, else
// {"code":1}; any other method gets {"code":-1}.
using System;
using System.Collections.Generic;
using LitJson;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static AndroidJavaObject sCurrentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");

        protected string mClassName;

        /// <summary>
        /// Each call, as the method's name and its arguments.
        /// </summary>
        public readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Call(methodName, args);
            if (methodName != "CallNativeInterface")
            {
                return default(ReturnType);
            }
            JsonData message = JsonMapper.ToObject((string)args[0]);
            int code = -1;
            if ((string)message["method_name"] == "IsAppInstalled")
            {
                string appId = (string)JsonMapper.ToObject((string)message["method_params"])["appId"];
                string installed = Environment.GetEnvironmentVariable("ANDROID_INSTALLED_APPS") ?? "";
                code = Array.IndexOf(installed.Split(','), appId) >= 0 ? 0 : 1;
            }
            return (ReturnType)(object)("{\"code\":" + code + "}");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (mClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (FieldType)(object)sCurrentActivity;
            }
            throw new Exception("java.lang.NoSuchFieldError: " + mClassName + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
