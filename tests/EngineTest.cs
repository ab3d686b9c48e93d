using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine with empty packaged and data folders, and reads the log.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected static readonly string Root = Path.Combine(Path.GetTempPath(), "client-tests-" + Environment.ProcessId);
    protected static readonly string Streaming = Path.Combine(Root, "StreamingAssets");
    protected static readonly string Persistent = Path.Combine(Root, "PersistentData");
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter mConsole = Console.Out;

    protected EngineTest()
    {
        Engine.Reset();
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
        Directory.CreateDirectory(Path.Combine(Streaming, "data"));
        Directory.CreateDirectory(Persistent);
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", Streaming);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Persistent);
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        Console.SetOut(mConsole);
        Engine.Reset();
    }

    /// <summary>
    /// Writes a file under the packaged folder, or under the data folder when local.
    /// </summary>
    protected static string Write(string path, string text, bool local = false)
    {
        string full = Path.Combine(local ? Persistent : Streaming, path);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, text);
        return full;
    }

    /// <summary>
    /// The packaged manifest bundle "data": a line "bundle dependency ..." each.
    /// </summary>
    protected static void Manifest(params string[] entries)
    {
        Write("data/data", "manifest " + string.Join("\nmanifest ", entries));
    }

    /// <summary>
    /// AssetManager once its manifest has loaded.
    /// </summary>
    protected static AssetManager Manager()
    {
        AssetManager am = AssetManager.instance;
        Engine.Step();
        return am;
    }

    protected static LuaState Lua()
    {
        new GameObject("Lua").AddComponent<LuaClient>();
        return LuaClient.GetMainState();
    }

    protected static LuaFunction Recorder(System.Collections.Generic.List<object[]> calls)
    {
        return new LuaFunction(args => calls.Add(args));
    }
}
