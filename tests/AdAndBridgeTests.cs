/*
 * Tests the reward-ad manager and the native bridge. A Lua global OnExternalMessage collects each
 * message that is sent on to scripts, and the Android activity records each call made on it. Each
 * test then checks what reached Lua or the activity and in what order. Ad tests step the engine so
 * that a load can finish.
 */
using System;
using System.Collections.Generic;
using LitJson;
using LuaInterface;
using UnityEngine;
using Xunit;

public class AdAndBridgeTests : EngineTest
{
    readonly List<string> messages = new List<string>();
    readonly AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

    public AdAndBridgeTests()
    {
        Lua()["OnExternalMessage"] = new LuaFunction(args => messages.Add((string)args[0]));
        // Cleared so that calls[0] is the first call made by the test itself.
        activity.calls.Clear();
    }

    /// <summary>
    /// Params are JSON inside a JSON string, so they are parsed twice:
    /// {"method_name":"GoogleCallBack","method_params":"{\"code\":\"0\"}"} gives "0".
    /// </summary>
    static string Code(string message)
    {
        Assert.Equal("GoogleCallBack", (string)JsonMapper.ToObject(message)["method_name"]);
        return (string)JsonMapper.ToObject((string)JsonMapper.ToObject(message)["method_params"])["code"];
    }

    [Fact]
    public void LoadRewardAdReportsTheCachedVideoAndRefusesASecondLoad()
    {
        CsjAdManager ads = CsjAdManager.instance;
        ads.LoadRewardAd(945);
        // The load finishes only on the next frame, so nothing is cached or reported yet.
        Assert.False(ads.getRewardedAddIsLoaded());
        Assert.Empty(messages);
        Engine.Step();

        Assert.True(ads.getRewardedAddIsLoaded());
        Assert.Equal("{\"method_name\":\"GoogleCallBack\",\"method_params\":\"{\\\"code\\\":\\\"0\\\"}\"}", Assert.Single(messages));
        // A load while a video is cached sends no second message and only logs the quoted text.
        ads.LoadRewardAd(945);
        Engine.Step();
        Assert.Single(messages);
        Assert.Contains("广告已经加载", Log.ToString());
    }

    [Fact]
    public void ShowRewardAdPlaysTheCachedVideoThenAllowsANewLoad()
    {
        CsjAdManager ads = CsjAdManager.instance;
        // Showing before any load sends nothing and logs the quoted text.
        ads.ShowRewardAd();
        Assert.Empty(messages);
        Assert.Contains("请先加载广告", Log.ToString());
        ads.LoadRewardAd(945);
        Engine.Step();
        ads.ShowRewardAd();

        // The 0 comes from the load. The 2, 5 and 4 are sent during ShowRewardAd itself, with no
        // frame stepped after it.
        Assert.Equal(new[] { "0", "2", "5", "4" }, messages.ConvertAll(Code));
        Assert.Contains("verify:True amount:3 name:金币", Log.ToString());
        // Showing uses up the cached video, so a new load is taken again below.
        Assert.False(ads.getRewardedAddIsLoaded());
        ads.LoadRewardAd(945);
        Engine.Step();
        Assert.True(ads.getRewardedAddIsLoaded());
    }

    [Fact]
    public void CallMethodAndOpenAppSendOnGameMessage()
    {
        ExternalInterface.instance.CallMethod("Share", "{\"text\":\"hi\"}");
        ExternalInterface.instance.OpenApp("com.game", "http://localhost/game.apk");

        Assert.Equal("OnGameMessage", activity.calls[0].Key);
        // method_params stays a string holding the caller's JSON, escaped, not a nested object.
        Assert.Equal("{\"method_name\":\"Share\",\"method_params\":\"{\\\"text\\\":\\\"hi\\\"}\"}", activity.calls[0].Value[0]);
        JsonData open = JsonMapper.ToObject((string)activity.calls[1].Value[0]);
        Assert.Equal("OpenApp", (string)open["method_name"]);
        JsonData param = JsonMapper.ToObject((string)open["method_params"]);
        Assert.Equal("com.game", (string)param["appId"]);
        Assert.Equal("http://localhost/game.apk", (string)param["downloadUrl"]);
    }

    [Fact]
    public void CallReturnMethodAndIsAppInstalledGoThroughCallNativeInterface()
    {
        // Sets the comma-separated list of installed apps that IsAppInstalled is checked against
        // below.
        Environment.SetEnvironmentVariable("ANDROID_INSTALLED_APPS", "com.a,com.b");
        string reply = ExternalInterface.instance.CallReturnMethod("Unknown", "{}");

        // A method with no native handler answers {"code":-1}.
        Assert.Equal("{\"code\":-1}", reply);
        Assert.Equal("CallNativeInterface", activity.calls[0].Key);
        Assert.Equal("{\"method_name\":\"Unknown\",\"method_params\":\"{}\"}", activity.calls[0].Value[0]);
        Assert.True(ExternalInterface.instance.IsAppInstalled("com.b"));
        Assert.False(ExternalInterface.instance.IsAppInstalled("com.c"));
    }

    [Fact]
    public void OnSdkMessageReachesLuaAsItCame()
    {
        // The message reaches Lua unchanged, without being parsed or rewrapped.
        ExternalInterface.instance.OnSdkMessage("{\"method_name\":\"PayBack\"}");

        Assert.Equal(new[] { "{\"method_name\":\"PayBack\"}" }, messages);
    }
}
