/*
 * Bridges game code and the Android host activity. Outgoing calls wrap a method name and a
 * parameter string in a JSON object and invoke a fixed activity method through JNI, either without
 * a result or returning a string. Incoming plugin messages are passed on to Lua. IsAppInstalled
 * and OpenApp build their own JSON parameters on top of this.
 */
using UnityEngine;
using LitJson;

public class ExternalInterface : MonoBehaviour
{
    protected static ExternalInterface mInst;

    public static ExternalInterface instance
    {
        get
        {
            if (mInst == null)
            {
                GameObject go = new GameObject("ExternalInterface");
                GameObject.DontDestroyOnLoad(go);
                Transform t = go.transform;
                t.localPosition = Vector3.zero;
                t.localEulerAngles = Vector3.zero;
                t.localScale = Vector3.one;
                mInst = go.AddComponent<ExternalInterface>();
            }

            return mInst;
        }
    }

    //c#调用安卓或ios
    public void CallMethod(string methodName, string param)
    {
        Debug.Log("ExternalInterface methodName: " + methodName + " param: " + param);
        // Example: CallMethod("OpenApp", p) sends the activity method OnGameMessage the text
        // {"method_name":"OpenApp","method_params":p}, with p embedded as an escaped JSON string
        // rather than a nested object.
        JsonData jd = new JsonData();
        jd[METHOD_NAME] = methodName;
        jd[METHOD_PARAMS] = param;

        CallNativeMethod(MESSAGE_METHOD_NAME, jd.ToJson());
    }

    public string CallReturnMethod(string methodName, string param)
    {
        Debug.Log("CallNativeReturnMethod methodName: " + methodName + " param: " + param);
        JsonData jd = new JsonData();
        jd[METHOD_NAME] = methodName;
        jd[METHOD_PARAMS] = param;

        return CallNativeReturnMethod(INTERFACE_METHOD_NAME, jd.ToJson());
    }

    public void CallNativeMethod(string methodName, string param)
    {
        Debug.Log("ExtraInterfaceAndroidImpl CallNativeMethod methodName: " + methodName + " param: " + param);
        // The current activity is looked up through UnityPlayer on every call; these Android Java
        // classes only work in an Android player.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call(methodName, param);
    }

    public string CallNativeReturnMethod(string methodName, string param)
    {
        Debug.Log("ExtraInterfaceAndroidImpl CallNativeReturnMethod methodName: " + methodName + " param: " + param);
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        return currentActivity.Call<string>(methodName, param);
    }

    //本地插件发送来的消息
    public void OnSdkMessage(string jsonstr)
    {
        // No parsing happens here; Lua receives the plugin's text as it arrived.
        Debug.Log("C#---OnSdkMessage: " + jsonstr);
        LuaClient.Instance.CallLuaFunc("OnExternalMessage", jsonstr);
    }

    public bool IsAppInstalled(string appid)
    {
        JsonData jd = new JsonData();
        jd["appId"] = appid;

        string ret = CallReturnMethod("IsAppInstalled", jd.ToJson());
        // The reply must be a JSON object whose "code" holds an integer; only 0 counts as
        // installed.
        JsonData retJsonData = JsonMapper.ToObject(ret);
        return (int)retJsonData["code"] == 0;
    }

    public void OpenApp(string appid, string downloadUri)
    {
        JsonData jd = new JsonData();
        jd["appId"] = appid;
        jd["downloadUrl"] = downloadUri;

        CallMethod("OpenApp", jd.ToJson());
    }


    protected static string RECV_METHOD_NAME = "OnPluginMessage";

    protected static string METHOD_NAME = "method_name";
    protected static string METHOD_PARAMS = "method_params";

    /// <summary>
    /// Activity method targets: OnGameMessage for calls without a result, CallNativeInterface for
    /// calls that return a string.
    /// </summary>
    protected static string MESSAGE_METHOD_NAME = "OnGameMessage";
    protected static string INTERFACE_METHOD_NAME = "CallNativeInterface";

}
