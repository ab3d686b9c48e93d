/*
 * Loads asset bundles on demand and caches each by path in three lists (waiting, loading and
 * loaded), which FindAsset searches in that order before it creates a new RyAsset. Every new
 * RyAsset gets LoadNext as its first completion handler. A finished load therefore moves from
 * loading to loaded and pulls the best-ranked waiting request into the freed slot. Init loads the
 * "data" manifest bundle and sets init, which WaitInit polls; dependency lookups need that
 * manifest. checkLocalPath copies newer packaged files into the data folder, and LoadSprite chains
 * a dependency lookup, a batch load and a Lua callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 资源管理器.
/// Singleton loader that keeps at most mMaxCount bundle loads running at once; further requests
/// wait in a queue ordered by asset type and request order.
/// </summary>
public partial class AssetManager : MonoBehaviour
{
    /// <summary>
    /// Created lazily by the instance getter and stays null until the first access.
    /// </summary>
    protected static AssetManager mInst = null;

    //定义静态单例模式
    public static AssetManager instance
    {
        get
        {
            // The first access builds a GameObject that survives scene loads, attaches this
            // component and calls Init, which queues the manifest load.
            if (mInst == null)
            {
                GameObject go = new GameObject("AssetManager");
                DontDestroyOnLoad(go);
                Transform tran = go.transform;
                tran.localPosition = Vector3.zero;
                tran.localEulerAngles = Vector3.zero;
                tran.localScale = Vector3.one;
                mInst = go.AddComponent<AssetManager>();
                mInst.Init();
            }
            return mInst;
        }
    }

    /// <summary>
    /// Requests made while mMaxCount loads are already running; LoadNext sorts this list and starts
    /// its head.
    /// </summary>
    protected List<RyAsset> mAssetsWaiting = new List<RyAsset>();
    /// <summary>
    /// Loads that have started; FindAsset adds to it only while it holds fewer than mMaxCount
    /// entries.
    /// </summary>
    protected List<RyAsset> mAssetsLoading = new List<RyAsset>();
    /// <summary>
    /// Finished loads, failed ones included; an entry leaves only through DestroyLoadedAsset once
    /// its reference count is zero.
    /// </summary>
    protected List<RyAsset> mAssetsLoaded = new List<RyAsset>();
    protected int mMaxCount = 4;

    private AssetBundleManifest manifest = null;
    public string fileListStr;
    public string versionStr;

    protected int mCurrentPRI;

    /// <summary>
    /// Counter stamped on each request by LoadAsset. A repeated request for the same path gets a
    /// newer, larger stamp, which moves it ahead of older requests of the same assetType in the
    /// waiting queue.
    /// </summary>
    protected long mPRI;

    private bool init = false;

    public AssetManager()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Cleared first so that WaitInit blocks again if Init runs a second time while the
        // manifest reloads.
        init = false;
        // The manifest bundle is requested as Type_RunAssets, so RyAsset reads the data folder
        // copy when one exists and the packaged copy otherwise.
        LoadAsset("data", AssetPathType.Type_RunAssets, (RyAsset ryAsset) => {
            // The manifest supplies the dependency lists that GetAllDependencies returns.
            manifest = ryAsset.AssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            init = true;
        });
    }

    /// <summary>
    /// 校验一个本地文件路径，如果没有就从StreamAsset里面进行复制
    /// When the packaged version is newer than the one in the data folder, copies every packaged
    /// file that is new or has a changed MD5, then overwrites version.txt and files.txt.
    /// </summary>
    public void checkLocalPath()
    {
        string versionFileName = "version.txt";

        // Runs only when version.txt already exists at the root of the data folder; without it
        // nothing is compared or copied.
        if (Singleton<AssetPath>.GetInstance().LocalFileExistEx(versionFileName))
        {
            // 得到本地版本号version
            string localFileUrl = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().localPath, versionFileName);
            WWW localFilewww = new WWW(localFileUrl);
            string localVersionStr = localFilewww.text;
            Debug.Log("localVersionStr: " + localVersionStr);

            // 得到asset目录中version
            string streamAssetsFileUrl = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().streamingAssetsPath, versionFileName);
            WWW streamAssetsFilewww = new WWW(streamAssetsFileUrl);
            string streamVersionStr = streamAssetsFilewww.text;
            Debug.Log("streamVersionStr: " + streamVersionStr);

            // 得到两个PATH下Version号

            string[] localVersion = localVersionStr.Split(new char[] { '.' });
            string[] streamVersion = streamVersionStr.Split(new char[] { '.' });

            int localV1 = int.Parse(localVersion[0]);
            int localV2 = int.Parse(localVersion[1]);
            int localV3 = int.Parse(localVersion[2]);
            int streamV1 = int.Parse(streamVersion[0]);
            int streamV2 = int.Parse(streamVersion[1]);
            int streamV3 = int.Parse(streamVersion[2]);

            // Compares part by part. Packaged 1.3.0 against local 1.2.9 is newer because 3 > 2 at
            // the second part, while equal versions leave the flag false and copy nothing.
            bool isStreamVersionBig = false;
            if (streamV1 > localV1)
            {
                isStreamVersionBig = true;
            }
            else if (streamV1 == localV1)
            {
                if (streamV2 > localV2)
                {
                    isStreamVersionBig = true;
                }
                else if (streamV2 == localV2)
                {
                    if (streamV3 > localV3)
                    {
                        isStreamVersionBig = true;
                    }
                }
            }

            if (isStreamVersionBig)
            {
                // 得到两个PATH下MD5

                // 下载dataList
                string localDataListUrl = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().localPath, "files.txt");
                WWW localDataListWWW = new WWW(localDataListUrl);
                string localDataListStr = localDataListWWW.text;

                // 下载resList
                string streamAssetsDataListUrl = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().streamingAssetsPath, "files.txt");
                WWW streamDataListWWW = new WWW(streamAssetsDataListUrl);
                string streamDataListStr = streamDataListWWW.text;

                // Each line of files.txt is expected as "relativePath|md5", and the loops below
                // split every line on '|'.
                string[] localDataList = localDataListStr.Split(new char[] { '\n' });
                string[] streamDataList = streamDataListStr.Split(new char[] { '\n' });

                for (int i = 0; i < streamDataList.Length; i++)
                {
                    // Blank entries, such as the one after a trailing newline, are skipped.
                    if (streamDataList[i] != null && streamDataList[i] != "")
                    {
                        Debug.Log("streamList: " + streamDataList[i]);

                        string[] streamData = streamDataList[i].Split(new char[] { '|' });

                        string streamFilePath = streamData[0];
                        string streamMd5Str = streamData[1];
                        // matching records that the path appears in the local list; isUpdate stays
                        // true unless that local entry carries the same MD5.
                        bool matching = false;

                        bool isUpdate = true;

                        for (int j = 0; j < localDataList.Length; j++)
                        {
                            string[] localData = localDataList[j].Split(new char[] { '|' });
                            // Local lines without a '|' separator, blank ones included, cannot be
                            // compared and are ignored.
                            if (localData.Length < 2)
                            {
                                continue;
                            }

                            string localFilePath = localData[0];
                            string localMd5Str = localData[1];

                            // The first local entry with the same path decides, and the loop stops
                            // there. Any later duplicate line for that path is not compared.
                            if (localFilePath == streamFilePath)
                            {
                                matching = true;
                                if (localMd5Str == streamMd5Str)
                                {
                                    isUpdate = false;
                                }
                                break;
                            }
                        }
                        // 版本不匹配
                        if (!matching || isUpdate)
                        {
                            // 在localPath下面不能建立目录
                            string copyTargetPath = string.Format("{0}{1}", Application.persistentDataPath + "/", streamFilePath);
                            string copySourcePath = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().streamingAssetsPath, streamFilePath);


                            WWW copyDataWWW = new WWW(copySourcePath);
                            WriteFile(copyTargetPath, new LuaInterface.LuaByteBuffer
                              (copyDataWWW.bytes));
                            copyDataWWW.Dispose();
                        }


                    }
                }

                // copy file list
                string localVersionPath = string.Format("{0}{1}", Application.persistentDataPath + "/", versionFileName);
                string streamVersionPath = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().streamingAssetsPath, versionFileName);
                WriteFile(localVersionPath, new LuaInterface.LuaByteBuffer(
                    new WWW(streamVersionPath).bytes));


                string streamFileListPath = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().streamingAssetsPath, "files.txt");
                string localFileListPath = string.Format("{0}{1}", Application.persistentDataPath + "/", "files.txt");
                WriteFile(localFileListPath, new LuaInterface.LuaByteBuffer(
                    new WWW(streamFileListPath).bytes));
            }
        }
    }

    /// <summary>
    /// 需要等待初始化
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitInit()
    {
        // Yields one frame per check until the manifest callback in Init sets init.
        while (!init)
        {
            yield return 0;
        }

    }


    /// <summary>
    /// 获取所有的依赖
    /// The asset itself comes first, then its dependencies, so GetAsset(0) on the batch is the
    /// requested bundle.
    /// </summary>
    /// <returns>The all dependencies.</returns>
    /// <param name="name">AssetBundle名称.</param>
    public List<string> GetAllDependencies(string name)
    {
        // Needs Init to have finished, because manifest is null until its callback runs. The
        // requested name is placed before its dependencies.
        List<string> list = new List<string>();
        list.Add(name);
        list.AddRange(manifest.GetAllDependencies(name));
        return list;
    }

    /// <summary>
    /// 读取一个AB文件
    /// </summary>
    /// <returns>AssetBundle.</returns>
    /// <param name="path">AB资源对应的名字.</param>
    public RyAsset LoadAsset(string path, AssetPathType pathType,
        AssetComplete completeFun = null, AssetType assetType = AssetType.Default)
    {
        // Null or empty paths return null without creating an entry; BatchAsset.CreateBatch skips
        // such results.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // Returns the existing entry for a path that is waiting, loading or loaded, or creates and
        // queues a new one. An existing entry keeps its original pathType.
        RyAsset asset = FindAsset(path, pathType);
        if (asset == null)
        {
            return null;
        }
        //依次加载和卸载
        asset.PRI = mPRI++;
        asset.assetType = assetType;
        // A finished asset calls back at once. Otherwise the callback joins the asset's event,
        // which BeginLoad raises after its WWW finishes, whether the load succeeded or failed.
        if (asset.IsDone)
        {
            if (completeFun != null)
            {
                completeFun(asset);
            }
        }
        else
        {
            asset.completeHandler += completeFun;
        }

        return asset;
    }

    /// <summary>
    /// Loads the name of the batch asset.
    /// </summary>
    /// <returns>The batch asset.</returns>
    /// <param name="paths">Asset name array.</param>
    public BatchAsset LoadBatchAsset(List<string> paths, AssetPathType pathType,
        BatchComplete completeFun = null, AssetType assetType = AssetType.Default)
    {
        return BatchAsset.CreateBatch(paths, pathType, completeFun, assetType);
    }

    protected RyAsset FindAsset(string path, AssetPathType pathType)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // Matching is by path alone, so the same path requested with another pathType returns the
        // entry created first.
        for (int i = 0; i < mAssetsLoaded.Count; ++i)
        {
            RyAsset asset = mAssetsLoaded[i];
            if (asset == null)
            {
                continue;
            }

            if (string.Equals(path, asset.assetUrl))
            {

                return asset;
            }
        }

        for (int i = 0; i < mAssetsLoading.Count; ++i)
        {
            RyAsset asset = mAssetsLoading[i];
            if (asset == null)
            {
                continue;
            }

            if (string.Equals(path, asset.assetUrl))
            {

                return asset;
            }
        }

        for (int i = 0; i < mAssetsWaiting.Count; ++i)
        {
            RyAsset asset = mAssetsWaiting[i];
            if (asset == null)
            {
                continue;
            }

            if (string.Equals(path, asset.assetUrl))
            {
                return asset;
            }
        }

        // LoadNext is subscribed before LoadAsset adds the caller's callback, so on completion the
        // queues are updated before the caller is called.
        RyAsset ryAsset = new RyAsset();
        ryAsset.assetUrl = path;
        ryAsset.pathType = pathType;
        ryAsset.completeHandler += LoadNext;
        // Starts at once while fewer than mMaxCount loads run. With the default of 4 already
        // loading, a fifth request waits.
        if (mAssetsLoading.Count < mMaxCount)
        {
            StartCoroutine(ryAsset.BeginLoad());
            mAssetsLoading.Add(ryAsset);
        }
        else
        {
            mAssetsWaiting.Add(ryAsset);
        }

        return ryAsset;
    }

    protected void LoadNext(RyAsset asset)
    {
        if (asset == null)
        {
            return;
        }

        // Runs for every finished load, failures included, because BeginLoad raises the event
        // either way.
        if (mAssetsLoading.Contains(asset))
        {
            mAssetsLoading.Remove(asset);
        }

        // Failed loads are added too, so FindAsset keeps returning that entry for its path until
        // it is destroyed.
        mAssetsLoaded.Add(asset);

        if (mAssetsWaiting.Count <= 0)
        {
            return;
        }
        // Higher assetType first, then higher PRI, meaning the most recent request.
        mAssetsWaiting.Sort((RyAsset left, RyAsset right) => {
            if (left.assetType > right.assetType)
            {
                return -1;
            }
            else if (left.assetType < right.assetType)
            {
                return 1;
            }
            else if (left.PRI > right.PRI)
            {
                return -1;
            }
            return left.PRI < right.PRI ? 1 : 0;
        });


        // One waiting request replaces each finished one, which keeps the loading count at or
        // below mMaxCount. For example, waiting entries Default/PRI 7, Scenes/PRI 3 and
        // Default/PRI 9 sort to Scenes 3, Default 9, Default 7, so Scenes 3 starts next.
        RyAsset nextAsset = mAssetsWaiting[0];
        mAssetsWaiting.RemoveAt(0);

        mAssetsLoading.Add(nextAsset);
        StartCoroutine(nextAsset.BeginLoad());
    }

    /// <summary>
    /// 加载精灵
    /// </summary>
    /// <param name="atlasName">Atlas bundle name.</param>
    /// <param name="spriteName">Sprite name.</param>
    /// <param name="func">Lua func.</param>
    public void LoadAssetSpriteAsync(string atlasName, string spriteName, LuaInterface.LuaFunction func)
    {
        // The sprite is delivered later through func rather than returned.
        StartCoroutine(LoadSprite(atlasName, spriteName, func));
    }
    private IEnumerator LoadSprite(string atlasName, string spriteName, LuaInterface.LuaFunction func)
    {
        // The atlas name is lower-cased for the manifest lookup. The atlas itself is index 0 of
        // the list, ahead of its dependencies.
        List<string> pathList = GetAllDependencies(atlasName.ToLower());
        // Creating the batch raises the reference count of each distinct member, which holds them
        // against the delayed destroy.
        BatchAsset batchAsset = LoadBatchAsset(pathList, AssetPathType.Type_RunAssets, null, AssetType.Default);
        // Waits until every member, dependencies included, has finished, whether each load
        // succeeded or failed.
        yield return StartCoroutine(batchAsset.Wating());
        // Loads the assets of each finished member so that dependencies are in memory before the
        // sprite is read from the atlas.
        batchAsset.LoadAll();

        RyAsset ryAsset = batchAsset.GetAsset(0);
        UnityEngine.Object o = ryAsset.AssetBundle.LoadAsset(spriteName);
        // With no func, the sprite is still loaded, but nothing receives it.
        if (func != null)
        {
            func.Call(o);
        }

    }
    /// <summary>
    /// 设置图片大小
    /// </summary>
    /// <param name="obj">An Image, or a GameObject carrying one.</param>
    public void SetNativeSize(UnityEngine.Object obj)
    {
        // Accepts the Image itself or a GameObject holding one; other object types are ignored.
        if (obj is Image)
        {
            Image img = obj as Image;
            img.SetNativeSize();
        }
        else if (obj is GameObject)
        {
            var image = (obj as GameObject).GetComponent<Image>();
            image.SetNativeSize();
        }
    }

    /// <summary>
    /// 释放所有资源
    /// </summary>
    /// <param name="asset">Asset.</param>
    public void DestroyLoadedAsset(RyAsset asset)
    {
        // Only unreferenced assets leave the loaded list. This forgets the entry only;
        // RyAsset.DelayDestroyAssets calls this and then Clear to unload the bundle.
        if (asset == null || asset.RefCount > 0)
        {
            return;
        }

        if (!mAssetsLoaded.Contains(asset))
        {
            return;
        }
        mAssetsLoaded.Remove(asset);

    }
}

/// <summary>
/// Selects the base folder in AssetPath.GetBasePath. Type_RunAssets is resolved by RyAsset instead:
/// the data folder copy if present, else the packaged bundle folder.
/// </summary>
public enum AssetPathType
{
    Type_Nothing,
    Type_StreamingAssets,
    Type_StreamingAssetsBundle,
    Type_Local,
    Type_LocalBundle,
    Type_Server,
    Type_LocalNoWWW,
    Type_RunAssets,
    localFilePath,
}
