/*
 * Tests the start-up that ClientProxy drives once it is added to a GameObject. The first test
 * writes a manifest in which a depends on b, plus a version and a file list. It then checks the
 * dependency list, the loaded strings, the added components and the exposed Lua functions. It also
 * checks that destroying the object logs a network disconnect without errors. The second test
 * omits files.txt and checks that start-up stops before LuaClient is added, logging the path it
 * could not open.
 */
using RyClient;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void ClientProxyStartsAfterTheManifestAndListsAndStopsTheNetwork()
    {
        Manifest("data", "a b", "b");
        Write("version.txt", "1.2.3");
        Write("files.txt", "data/a|11\ndata/b|22\n");
        GameObject go = new GameObject("ClientProxy");
        go.AddComponent<ClientProxy>();
        // The ads component is taken as the last sign of start-up, and the 20-frame cap makes a
        // stalled start fail the asserts instead of hanging.
        for (int i = 0; i < 20 && go.GetComponent<GoogleMobileAdsScript>() == null; i++)
        {
            Engine.Step();
        }

        Assert.Equal(new[] { "a", "b" }, AssetManager.instance.GetAllDependencies("a"));
        Assert.Equal("1.2.3", AssetManager.instance.versionStr);
        Assert.Equal("data/a|11\ndata/b|22\n", AssetManager.instance.fileListStr);
        Assert.NotNull(go.GetComponent<HttpUtil>());
        Assert.NotNull(go.GetComponent<ExternalInterface>());
        Assert.NotNull(go.GetComponent<GoogleMobileAdsScript>());
        Assert.NotNull(LuaClient.GetMainState()["AssetManager.LoadAsset"]);
        Assert.NotNull(LuaClient.GetMainState()["AssetPath.GetBasePath"]);
        Engine.Step(5);
        Object.Destroy(go);
        Assert.DoesNotContain("[Error]", Log.ToString());
        Assert.Contains("NetClient Disconnect", Log.ToString());
    }

    [Fact]
    public void AFileListThatFailsToLoadStopsTheStart()
    {
        Manifest("data");
        Write("version.txt", "1.2.3");
        GameObject go = new GameObject("ClientProxy");
        go.AddComponent<ClientProxy>();
        Engine.Step(20);

        Assert.Null(AssetManager.instance.fileListStr);
        Assert.Null(go.GetComponent<LuaClient>());
        Assert.Contains("Cannot open file: " + Streaming + "/files.txt", Log.ToString());
    }
}
