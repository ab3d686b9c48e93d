/*
 * Tests the asset manager through its Lua-facing calls. Each test builds bundle text files, where
 * a Write with true goes to the persistent folder and a Write without it goes to the packaged one.
 * It then starts loads and steps engine frames of 0.1 s to drive loading, callbacks, delayed
 * unloads and reference counts. Callbacks are LuaFunctions that record what they receive, so the
 * tests can check order and timing.
 */
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AssetTests : EngineTest
{
    readonly LuaState lua;
    readonly AssetManager am;

    public AssetTests()
    {
        // The manifest bundle "data" names atlas as depending on common; the other entries have
        // none.
        Manifest("data", "atlas common", "common", "a", "b");
        Write("data/atlas", "sprite btn_ok 120 48\nsprite btn_cancel 60 20");
        Write("data/common", "prefab panel Image");
        Write("data/a", "sprite a_sprite 1 1");
        Write("data/b", "sprite b_sprite 2 2");
        am = Manager();
        lua = Lua();
    }

    /// <summary>
    /// Records each finished asset's assetUrl in done. With no list, no callback is passed.
    /// </summary>
    RyAsset Load(string path, List<string> done = null, AssetType type = AssetType.Default)
    {
        LuaFunction fn = done == null ? null : new LuaFunction(args => done.Add(((RyAsset)args[0]).assetUrl));
        return (RyAsset)lua.Call("AssetManager.LoadAsset", am, path, AssetPathType.Type_RunAssets, fn, type)[0];
    }

    [Fact]
    public void LoadAssetSpriteSyncReadsABundleListedInFilesTxt()
    {
        // Only bundles listed in this file list can be read synchronously.
        lua.SetVar("AssetManager.fileListStr", am, "data/data|1\ndata/atlas|2\n");
        // The atlas holds btn_ok then btn_cancel, and the result expected is btn_cancel.
        Sprite packaged = (Sprite)lua.Call("AssetManager.LoadAssetSpriteSync", am, "atlas")[0];
        Write("data/atlas", "sprite local_sprite 1 1", true);
        // The persistent copy written just before wins. The call succeeds because the stub refuses
        // a second bundle of the same name only while the first stays loaded.
        Sprite local = (Sprite)lua.Call("AssetManager.LoadAssetSpriteSync", am, "atlas")[0];
        // common is not in the file list, so the result is null with a log.
        object missing = lua.Call("AssetManager.LoadAssetSpriteSync", am, "common")[0];

        Assert.Equal("btn_cancel", packaged.name);
        Assert.Equal("local_sprite", local.name);
        Assert.Null(missing);
        Assert.Contains("not find file path!! : common", Log.ToString());
        Load("atlas");
        Engine.Step();
        // Now the async load holds the bundle named atlas, so the synchronous read of that name
        // gets nothing.
        Assert.Null(lua.Call("AssetManager.LoadAssetSpriteSync", am, "atlas")[0]);
    }

    [Fact]
    public void RyAssetAssetLoadReadsItsOwnBundle()
    {
        RyAsset asset = (RyAsset)lua.Call("AssetManager.LoadAsset", am, "atlas", AssetPathType.Type_RunAssets)[0];
        Engine.Step();

        Object o = asset.AssetLoad("btn_ok");
        Assert.Equal("btn_ok", o.name);
        // Names match regardless of case, and a repeat load gives the same object but is still
        // recorded.
        Assert.Same(o, asset.AssetLoad("BTN_OK", AssetType.Default));
        Assert.Equal(new[] { o, o }, asset.objects);
    }

    [Fact]
    public void LoadAssetTakesThreeFourOrFiveArgumentsAndLoadsAPathOnce()
    {
        var done = new List<string>();
        RyAsset three = (RyAsset)lua.Call("AssetManager.LoadAsset", am, "a", AssetPathType.Type_RunAssets)[0];
        RyAsset four = (RyAsset)lua.Call("AssetManager.LoadAsset", am, "a", AssetPathType.Type_RunAssets, new LuaFunction(args => done.Add("four")))[0];
        // Loads of one path share one RyAsset, whether three or four arguments are given.
        Assert.Same(three, four);
        Assert.False(three.IsDone);
        Engine.Step();
        Assert.Equal(new[] { "four" }, done);
        // The path is already done, so the callback runs during the call with no frame stepped,
        // and the Scenes type makes no new asset.
        Assert.Same(three, Load("a", done, AssetType.Scenes));
        Assert.Equal(new[] { "four", "a" }, done);
        Assert.Equal(AssetResult.SUCCESS, three.assetResult);
        // Two arguments are rejected with this exact message.
        LuaException e = Assert.Throws<LuaException>(() => lua.Call("AssetManager.LoadAsset", am, "a"));
        Assert.Equal("invalid arguments to method: AssetManager.LoadAsset", e.Message);
    }

    [Fact]
    public void LoadAssetPrefersTheDataFolderAndReportsAMissingBundle()
    {
        // The persistent copy of b is read instead of the packaged one.
        Write("data/b", "sprite b_local 3 3", true);
        RyAsset b = Load("b", new List<string>());
        var done = new List<string>();
        RyAsset missing = Load("missing", done);
        Engine.Step();

        Assert.NotNull(b.AssetBundle.LoadAsset("b_local"));
        // A missing bundle still calls back, with a FAILED result and an error set.
        Assert.Equal(new[] { "missing" }, done);
        Assert.Equal(AssetResult.FAILED, missing.assetResult);
        Assert.NotNull(missing.Error);
    }

    [Fact]
    public void AtMostFourLoadAndTheRestStartByTypeThenLatestRequest()
    {
        var done = new List<string>();
        foreach (string name in new[] { "data", "atlas", "common", "a", "b" })
        {
            Load(name, done);
        }
        Load("scene", done, AssetType.Scenes);
        Load("w1", done);
        Load("w2", done);
        Load("w3", done);
        // Only data is done at once, as the manager has already read its manifest bundle.
        Assert.Equal(new[] { "data" }, done);
        Engine.Step();
        // Frame 1 loads at most four: atlas, common, a and b, in request order.
        Assert.Equal(new[] { "data", "atlas", "common", "a", "b" }, done);
        Engine.Step();
        // Frame 2 starts the Scenes request first, then the rest from the latest: w3, w2, w1.
        // These missing bundles still call back.
        Assert.Equal(new[] { "data", "atlas", "common", "a", "b", "scene", "w3", "w2", "w1" }, done);
    }

    [Fact]
    public void AnUnreferencedBundleUnloadsAfterItsDelayAndLoadsAnew()
    {
        RyAsset a = Load("a", new List<string>());
        RyAsset b = Load("b", new List<string>());
        b.RefCount = 1;
        // 25 frames is 2.5 s of engine time, by which point the unreferenced a has been unloaded.
        Engine.Step(25);

        Assert.False(a.IsDone);
        // An unloaded path gets a fresh RyAsset on the next load.
        Assert.NotSame(a, Load("a", new List<string>()));
        Assert.Same(b, Load("b", new List<string>()));
        b.RefCount = 0;
        // Once its count drops to 0, b unloads within 15 frames (1.5 s).
        Engine.Step(15);
        Assert.NotSame(b, Load("b", new List<string>()));
    }

    [Fact]
    public void AClearedAssetLoadsItsNewBundleAndUnloadsAgain()
    {
        RyAsset a = Load("a", new List<string>());
        Engine.Step();
        Assert.Equal("a_sprite", a.LoadAll()[0].name);
        Engine.Step(25);
        Write("data/a", "sprite a_new 1 1");
        // The asset cleared by the delay can be restarted, and it reads the bundle text as it now
        // is.
        am.StartCoroutine(a.BeginLoad());
        Engine.Step();

        Assert.Equal("a_new", a.LoadAll()[0].name);
        Engine.Step(25);
        // It unloads again after the same delay.
        Assert.False(a.IsDone);
    }

    [Fact]
    public void DestroyLoadedAssetDropsAnUnreferencedAssetOnly()
    {
        RyAsset a = Load("a", new List<string>());
        RyAsset b = Load("b", new List<string>());
        Engine.Step();
        b.RefCount = 1;
        lua.Call("AssetManager.DestroyLoadedAsset", am, a);
        lua.Call("AssetManager.DestroyLoadedAsset", am, b);
        // A null argument is accepted without throwing.
        lua.Call("AssetManager.DestroyLoadedAsset", am, null);

        // a had no references and is dropped; b is kept by its count of 1.
        Assert.NotSame(a, Load("a", new List<string>()));
        Assert.Same(b, Load("b", new List<string>()));
    }

    [Fact]
    public void LoadBatchAssetCallsBackOnceWhenAllAreDoneAndHoldsTheirReferencesMeanwhile()
    {
        RyAsset a = Load("a", new List<string>());
        Engine.Step();
        var batches = new List<BatchAsset>();
        var counts = new List<int>();
        LuaFunction fn = new LuaFunction(args => {
            batches.Add((BatchAsset)args[0]);
            // Records member 1 (b)'s count as it stands inside the callback.
            counts.Add(((BatchAsset)args[0]).GetAsset(1).RefCount);
        });
        BatchAsset mixed = (BatchAsset)lua.Call("AssetManager.LoadBatchAsset", am, new List<string> { "a", "b" }, AssetPathType.Type_RunAssets, fn)[0];
        Assert.False(mixed.isDone);
        // Already loaded, a is held by the batch while the batch waits.
        Assert.Equal(1, a.RefCount);
        Engine.Step();
        BatchAsset loaded = (BatchAsset)lua.Call("AssetManager.LoadBatchAsset", am, new List<string> { "a", "b" }, AssetPathType.Type_RunAssets, fn, AssetType.Default)[0];
        BatchAsset plain = (BatchAsset)lua.Call("AssetManager.LoadBatchAsset", am, new List<string> { "missing" }, AssetPathType.Type_RunAssets)[0];
        StepUntilWatingEnds(plain);

        // Each batch with a callback calls back once. The plain batch has none.
        Assert.Equal(new[] { mixed, loaded }, batches);
        // Inside the callback b is still held, so its count there is 1; once done, both counts
        // fall to 0.
        Assert.Equal(new[] { 1, 1 }, counts);
        Assert.Equal(0, a.RefCount);
        Assert.Equal(0, mixed.GetAsset(1).RefCount);
        Assert.False(mixed.isError);
        // A batch holding a missing bundle ends with isError set.
        Assert.True(plain.isError);
        // An index past the last member gives null.
        Assert.Null(mixed.GetAsset(2));
        mixed.LoadAll();
        Assert.Equal("b_sprite", mixed.GetAsset(1).LoadAll()[0].name);
    }

    void StepUntilWatingEnds(BatchAsset batch)
    {
        // Wating runs as a coroutine on a throwaway behaviour, and frames are stepped until the
        // batch reports done.
        new GameObject("runner").AddComponent<MonoBehaviour>().StartCoroutine(batch.Wating());
        while (!batch.isDone)
        {
            Engine.Step();
        }
    }

    [Fact]
    public void ABatchHeldByItsRefCountKeepsItsMembersUntilReleasedOrReset()
    {
        BatchAsset held = BatchAsset.CreateBatch(new List<string> { "a" }, AssetPathType.Type_RunAssets, null);
        // While the batch's refCount is set, it holds a reference on each of its members.
        held.refCount = 1;
        BatchAsset reset = BatchAsset.CreateBatch(new List<string> { "b" }, AssetPathType.Type_RunAssets, null);
        reset.refCount = 1;
        Engine.Step();
        Assert.Equal(1, held.GetAsset(0).RefCount);
        held.refCount = 0;
        reset.Reset();
        held.refCount = 1;
        // Raising and dropping the batch count again leaves a's count at 0, not below it.
        held.refCount = 0;
        reset.refCount = 0;
        // Setting refCount to 0 after Reset, or resetting a fresh batch of a, does not take any
        // member's count under 0.
        BatchAsset.CreateBatch(new List<string> { "a" }, AssetPathType.Type_RunAssets, null).Reset();

        Assert.Equal(0, held.GetAsset(0).RefCount);
        Assert.Equal(0, reset.GetAsset(0).RefCount);
    }

    [Fact]
    public void GetAllDependenciesGivesTheBundleFirstThenItsDependencies()
    {
        // The bundle itself comes first, then what the manifest lists for it.
        Assert.Equal(new List<string> { "atlas", "common" }, (List<string>)lua.Call("AssetManager.GetAllDependencies", am, "atlas")[0]);
    }

    [Fact]
    public void LoadAssetSpriteAsyncCallsBackWithTheSprite()
    {
        var got = new List<object>();
        // "Atlas" still finds the bundle atlas. Three frames are enough for the bundle and the
        // sprite to arrive.
        lua.Call("AssetManager.LoadAssetSpriteAsync", am, "Atlas", "btn_ok", new LuaFunction(args => got.Add(args[0])));
        Engine.Step(3);

        Assert.Equal("btn_ok", Assert.IsType<Sprite>(Assert.Single(got)).name);
    }

    [Fact]
    public void SetNativeSizeTakesAnImageOrAGameObjectCarryingOne()
    {
        GameObject go = new GameObject("img");
        Image image = go.AddComponent<Image>();
        Load("atlas");
        Engine.Step();
        image.sprite = Load("atlas").AssetBundle.LoadAsset<Sprite>("btn_ok");
        lua.Call("AssetManager.SetNativeSize", am, image);
        // btn_ok was written as 120 by 48, so the width becomes 120.
        Assert.Equal(120, image.sizeDelta.x);
        image.sprite = Load("atlas").AssetBundle.LoadAsset<Sprite>("btn_cancel");
        // Given a GameObject, the Image on it is used: btn_cancel is 60 by 20, so the height
        // becomes 20.
        lua.Call("AssetManager.SetNativeSize", am, go);
        Assert.Equal(20, image.sizeDelta.y);
    }

    [Fact]
    public void AssetLoadAsyncDeliversAnAssetOrLoadsAStreamedScene()
    {
        Write("data/scenes", "scene Level1");
        RyAsset atlas = Load("atlas", new List<string>());
        RyAsset scenes = Load("scenes", new List<string>());
        Engine.Step();
        var got = new List<object>();
        atlas.AssetLoadAsync("btn_ok", new LuaFunction(args => got.Add(args[0])));
        atlas.AssetLoadAsync("btn_cancel", AssetType.Default, new LuaFunction(args => got.Add(args[0])));
        // With the Default type, a streamed-scene bundle loads no scene.
        scenes.AssetLoadAsync("Level1", AssetType.Default, null);
        Assert.Empty(got);
        Engine.Step(2);
        Assert.False(SceneManager.GetSceneByName("Level1").isLoaded);
        scenes.AssetLoadAsync("Level1", AssetType.Scenes, null);
        // Level2 is not in the bundle, so an error is logged and nothing loads.
        scenes.AssetLoadAsync("Level2", AssetType.Scenes, null);
        Engine.Step(2);

        // Callbacks get the loaded objects in the order asked, and each is recorded in objects.
        Assert.Equal(atlas.objects, got);
        Assert.Equal(new[] { "btn_ok", "btn_cancel" }, got.ConvertAll(o => ((Object)o).name));
        Assert.True(SceneManager.GetSceneByName("Level1").isLoaded);
        Assert.Contains("Scene 'Level2' couldn't be loaded", Log.ToString());
    }

    [Fact]
    public void WriteFileAndFileCopyMakeTheirFolders()
    {
        string target = Path.Combine(Persistent, "x/y/file.txt");
        lua.Call("AssetManager.WriteFile", am, target, "hello");
        Assert.Equal("hello", File.ReadAllText(target));
        // Writes bytes too and returns true; byte 65 is "A" in ASCII.
        Assert.True(am.WriteFile(target, new LuaByteBuffer(new byte[] { 65 })));
        Assert.Equal("A", File.ReadAllText(target));

        string copy = Path.Combine(Persistent, "z/copy.txt");
        lua.Call("AssetManager.FileCopy", am, target, copy);
        Assert.Equal("A", File.ReadAllText(copy));
        // A missing source logs and creates no target folder.
        lua.Call("AssetManager.FileCopy", am, Path.Combine(Persistent, "none"), Path.Combine(Persistent, "w/none"));
        Assert.False(Directory.Exists(Path.Combine(Persistent, "w")));
        Assert.Contains("copy file not exit", Log.ToString());
    }

    /// <summary>
    /// Versions compare part by part as numbers, so 1.9.5 is older than 1.10.0, though it sorts
    /// later as text.
    /// </summary>
    [Theory]
    [InlineData("1.9.5", "1.10.0", true)]
    [InlineData("1.2.3", "2.0.0", true)]
    [InlineData("1.10.0", "1.10.0", false)]
    [InlineData("2.0.0", "1.10.0", false)]
    public void CheckLocalPathCopiesNewAndChangedFilesWhenThePackagedVersionIsNewer(string local, string packaged, bool copies)
    {
        Write("version.txt", packaged);
        Write("files.txt", "data/a|1\ndata/b|2\ndata/common|3\n");
        Write("version.txt", local, true);
        Write("files.txt", "data/a|1\ndata/b|old\n", true);
        // Its entry in files.txt is the same in both lists, so this copy must be left alone.
        Write("data/a", "kept", true);
        lua.Call("AssetManager.checkLocalPath", am);

        Assert.Equal("kept", File.ReadAllText(Path.Combine(Persistent, "data/a")));
        // b changed ("old" against 2) and common is new, so both are copied only when the packaged
        // version is newer.
        Assert.Equal(copies, File.Exists(Path.Combine(Persistent, "data/b")));
        Assert.Equal(copies, File.Exists(Path.Combine(Persistent, "data/common")));
        // version.txt is replaced only when copying happens.
        Assert.Equal(copies ? packaged : local, File.ReadAllText(Path.Combine(Persistent, "version.txt")));
    }

    [Fact]
    public void AssetPathAndManagerVarsFromLua()
    {
        AssetPath path = (AssetPath)lua.Call("AssetPath.New")[0];
        string GetBasePath(AssetPathType type) => (string)lua.Call("AssetPath.GetBasePath", path, type)[0];

        Assert.Equal(Streaming + "/", GetBasePath(AssetPathType.Type_StreamingAssets));
        Assert.Equal(Streaming + "/data/", GetBasePath(AssetPathType.Type_StreamingAssetsBundle));
        Assert.Equal("file://" + Persistent + "/", GetBasePath(AssetPathType.Type_Local));
        Assert.Equal("file://" + Persistent + "/data/", GetBasePath(AssetPathType.Type_LocalBundle));
        Assert.Equal(Persistent + "/", GetBasePath(AssetPathType.Type_LocalNoWWW));
        Assert.Equal(Persistent + "/data/", GetBasePath(AssetPathType.localFilePath));
        // Server and RunAssets have no base path.
        Assert.Null(GetBasePath(AssetPathType.Type_Server));
        Assert.Null(GetBasePath(AssetPathType.Type_RunAssets));
        Assert.Equal(Streaming + "/data/", lua.GetVar("AssetPath.streamingAssetsBundlePath", path));
        Assert.Equal("file://" + Persistent + "/", lua.GetVar("AssetPath.localPath", path));

        Assert.Equal(Streaming + "/files.txt", lua.Call("AssetPath.getVersionAndFileListPath", path, "files.txt")[0]);
        Assert.Equal(false, lua.Call("AssetPath.LocalFileExistEx", path, "files.txt")[0]);
        Write("files.txt", "", true);
        Write("data/a", "", true);
        Assert.Equal("file://" + Persistent + "/files.txt", lua.Call("AssetPath.getVersionAndFileListPath", path, "files.txt")[0]);
        Assert.Equal(true, lua.Call("AssetPath.LocalFileExistEx", path, "files.txt")[0]);
        // LocalFileExist looks in the persistent data folder, while LocalFileExistEx looks in the
        // persistent root.
        Assert.Equal(false, lua.Call("AssetPath.LocalFileExist", path, "files.txt")[0]);
        Assert.Equal(true, lua.Call("AssetPath.LocalFileExist", path, "a")[0]);
        // New takes no arguments.
        Assert.Throws<LuaException>(() => lua.Call("AssetPath.New", 1));

        Assert.Same(am, lua.GetVar("AssetManager.instance", null));
        lua.SetVar("AssetManager.versionStr", am, "9.9.9");
        Assert.Equal("9.9.9", lua.GetVar("AssetManager.versionStr", am));
        lua.SetVar("AssetManager.fileListStr", am, "x|1");
        Assert.Equal("x|1", lua.GetVar("AssetManager.fileListStr", am));
    }
}
