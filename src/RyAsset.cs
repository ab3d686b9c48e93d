/*
 * Wraps one asset bundle download through WWW together with its reference count and its delayed
 * release. BeginLoad resolves the URL, waits for the download, records the result, sets isDone and
 * raises completeHandler, then allows deletion one second later. Once deletion is allowed and
 * refCount is zero, DestroyAssets starts a one-second delayed destroy on AssetManager. That
 * destroy rechecks the count, removes the entry from the loaded list and unloads the bundle
 * through Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class RyAsset
{
    public string assetUrl { get; set; }
    public long PRI { get; set; }
    public AssetResult assetResult { set; get; }
    public AssetPathType pathType { get; set; }
    public AssetType assetType { get; set; }
    public event AssetComplete completeHandler;

    private WWW www = null;

    private bool isDone;

    /// <summary>
    /// False until one second after a load finishes and again after Clear, so a fresh bundle is
    /// kept for at least that second even with no references.
    /// </summary>
    private bool allowDelete;

    private int refCount;

    private bool unloadAll;

    /// <summary>
    /// Together with loadedObjs, this makes LoadAllAssets run once per load. BeginLoad and Clear
    /// reset it.
    /// </summary>
    private bool loaded;

    private UnityEngine.Object[] loadedObjs;

    public int RefCount
    {
        get
        {
            return refCount;
        }
        set
        {
            refCount = value;
            // Dropping to zero after the post-load delay starts the delayed destroy again.
            DestroyAssets();
        }
    }

    public bool IsDone
    {
        get
        {
            return isDone;
        }
        set
        {
            isDone = value;
        }
    }

    public string Error
    {
        get
        {
            if (www == null)
            {
                return null;
            }
            return www.error;
        }
    }

    /// <summary>
    /// Null until the download finishes without an error.
    /// </summary>
    public AssetBundle AssetBundle
    {
        get
        {
            if (www == null)
            {
                return null;
            }

            if (!www.isDone)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                return null;
            }
            return www.assetBundle;
        }
    }

    public UnityEngine.Object[] LoadAll()
    {
        if (loaded)
        {
            return loadedObjs;
        }

        if (AssetBundle == null)
        {
            return null;
        }
        loadedObjs = AssetBundle.LoadAllAssets();
        loaded = true;
        return loadedObjs;
    }

    public void UnLoad(bool unloadAllLoadedObjects)
    {
        if (AssetBundle == null)
        {
            return;
        }

        AssetBundle.Unload(unloadAllLoadedObjects);
    }

    public IEnumerator BeginLoad()
    {
        // A reused entry unloads its previous bundle, keeping the objects already loaded from it,
        // before downloading again.
        if (www != null)
        {
            UnLoad(false);
            www = null;
            loaded = false;
        }

        string path = string.Empty;
        //运行目录下
        if (pathType == AssetPathType.Type_RunAssets)
        {
            if (Singleton<AssetPath>.GetInstance().LocalFileExist(assetUrl))
            {
                path = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().GetBasePath(AssetPathType.Type_LocalBundle), assetUrl);
            }
            else
            {
                //读取原工程下
                path = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().GetBasePath(AssetPathType.Type_StreamingAssetsBundle), assetUrl);
            }
        }
        else
        {
            path = string.Format("{0}{1}", Singleton<AssetPath>.GetInstance().GetBasePath(pathType), assetUrl);
        }

        www = new WWW(path);
        yield return www;
        // Error reads the WWW error, so a null or empty error counts as success.
        if (string.IsNullOrEmpty(Error))
        {
            assetResult = AssetResult.SUCCESS;
            Init(www.assetBundle);
        }
        else
        {
            assetResult = AssetResult.FAILED;
        }
        // Set for failures too, so waiters stop either way; assetResult or Error tells the
        // outcomes apart.
        isDone = true;

        if (completeHandler != null)
        {
            completeHandler(this);
        }
        yield return new WaitForSeconds(1);
        allowDelete = true;

        // If no reference was taken during the delay, the delayed destroy starts here.
        DestroyAssets();
    }

    protected void DestroyAssets()
    {
        // The destroying flag stops a second delayed destroy from starting while one is pending.
        if (refCount > 0 || !allowDelete || destroying)
        {
            return;
        }
        AssetManager.instance.StartCoroutine(DelayDestroyAssets());
    }

    private bool destroying = false;
    protected IEnumerator DelayDestroyAssets()
    {
        destroying = true;
        yield return new WaitForSeconds(1);
        // Rechecked because a reference may have been taken during the delay. The flag is cleared
        // so that a later drop to zero can start the destroy again.
        if (refCount > 0 || !allowDelete)
        {
            destroying = false;
            yield break;
        }

        AssetManager.instance.DestroyLoadedAsset(this);
        Clear();
    }

    public void Clear()
    {
        UnLoad(unloadAll);
        Dispose();
        unloadAll = false;
        isDone = false;
        loaded = false;
        destroying = false;

        allowDelete = false;
        // This goes through the setter, which calls DestroyAssets; allowDelete was cleared just
        // above, so no new destroy starts.
        RefCount = 0;
    }

    public void Dispose()
    {
        if (www == null)
        {
            return;
        }
        www.Dispose();
    }
}

public enum AssetType
{
    Default,
    Scenes,
}

public delegate void AssetComplete(RyAsset asset);

public enum AssetResult
{
    NONE,
    SUCCESS,
    FAILED,
}
