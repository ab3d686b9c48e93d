using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does Unity's part for the start and no more: points the engine stand-in's folders at the
/// example's data, creates a GameObject with ClientProxy, steps frames until the start has ended,
/// prints what it set up, steps a few more frames and destroys the object.
/// </summary>
public static class Program
{
    public static int Main()
    {
        string persistent = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        if (Directory.Exists(persistent))
        {
            Directory.Delete(persistent, true);
        }
        Directory.CreateDirectory(persistent);
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", persistent);

        GameObject go = new GameObject("ClientProxy");
        go.AddComponent<ClientProxy>();
        int frames = 0;
        while (go.GetComponent<GoogleMobileAdsScript>() == null && frames < 1000)
        {
            Engine.Step();
            frames++;
        }
        if (go.GetComponent<GoogleMobileAdsScript>() == null)
        {
            Console.WriteLine("the start did not end");
            return 1;
        }

        Console.WriteLine("start ended after " + frames + " frames");
        Console.WriteLine("manifest bundle \"data\" loaded: ui_atlas needs " + string.Join(", ", AssetManager.instance.GetAllDependencies("ui_atlas")));
        Console.WriteLine("versionStr: " + AssetManager.instance.versionStr);
        Console.WriteLine("fileListStr:\n" + AssetManager.instance.fileListStr.Trim());
        Console.WriteLine("HttpUtil added: " + (go.GetComponent<HttpUtil>() != null));
        Console.WriteLine("LuaClient added: " + (go.GetComponent<LuaClient>() != null));
        Console.WriteLine("ExternalInterface added: " + (go.GetComponent<ExternalInterface>() != null));
        Console.WriteLine("GoogleMobileAdsScript added: " + (go.GetComponent<GoogleMobileAdsScript>() != null));
        Console.WriteLine("Lua has AssetManager.LoadAsset: " + (LuaClient.GetMainState()["AssetManager.LoadAsset"] != null));
        Console.WriteLine("Lua has AssetPath.GetBasePath: " + (LuaClient.GetMainState()["AssetPath.GetBasePath"] != null));

        Engine.Step(10);
        Console.WriteLine("stepped 10 more frames (ClientProxy.Update)");
        UnityEngine.Object.Destroy(go);
        Console.WriteLine("destroyed: " + (go == null));
        return 0;
    }
}
