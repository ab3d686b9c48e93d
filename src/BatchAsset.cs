/*
 * Groups several RyAsset loads into one unit that completes once every member is done. CreateBatch
 * requests each path from AssetManager, raises each distinct member's RefCount by one and
 * subscribes CheckComplete to the unfinished ones. When the last member finishes, completeHandler
 * fires and the members' references are dropped again unless refCount was raised above zero. Reset
 * and CutAssetRefCount share mReleased, so references are released at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatchAsset
{
    /// <summary>
    /// While above zero, this keeps the members referenced after completion. It starts at zero, so
    /// by default the references drop right after the callback.
    /// </summary>
    protected int mRefCount;
    public BatchComplete completeHandler;
    protected List<RyAsset> mAssetList = new List<RyAsset>();
    /// <summary>
    /// Set once the members' references are lowered, by Reset or CutAssetRefCount, so they are
    /// lowered only once.
    /// </summary>
    protected bool mReleased;

    public static BatchAsset CreateBatch(List<string> paths, AssetPathType pathType, BatchComplete completeFun, AssetType assetType = AssetType.Default)
    {
        BatchAsset batch = new BatchAsset();
        for (int i = 0; i < paths.Count; ++i)
        {

            RyAsset asset = AssetManager.instance.LoadAsset(paths[i], pathType, null, assetType);
            // Null results from empty paths and repeated paths are skipped, so each asset is
            // counted once per batch.
            if (asset == null || batch.mAssetList.Contains(asset))
            {
                continue;
            }
            batch.AddAsset(asset);
            // This reference keeps the asset from the delayed destroy that RyAsset starts after
            // loading.
            asset.RefCount++;
            if (!asset.IsDone)
            {
                asset.completeHandler += batch.CheckComplete;
            }
        }

        batch.completeHandler += completeFun;
        // Members that were already loaded call back nothing, so the batch completes here.
        if (batch.isDone)
        {
            batch.CheckComplete(null);
        }
        return batch;
    }

    public void Reset()
    {
        if (mReleased)
        {
            return;
        }
        mReleased = true;
        for (int i = 0; i < mAssetList.Count; ++i)
        {
            RyAsset asset = mAssetList[i];
            if (asset == null)
            {
                continue;
            }

            asset.RefCount--;
        }
    }

    /// <summary>
    /// Null entries count as done, so an empty batch is done at once.
    /// </summary>
    public bool isDone
    {
        get
        {
            for (int i = 0; i < mAssetList.Count; ++i)
            {
                RyAsset asset = mAssetList[i];
                if (asset == null)
                {
                    continue;
                }
                if (!asset.IsDone)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool isError
    {
        get
        {
            for (int i = 0; i < mAssetList.Count; ++i)
            {
                // Error comes from each member's WWW, so a member that has not started downloading
                // reports no error.
                if (!string.IsNullOrEmpty(mAssetList[i].Error))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public int assetCount
    {
        get
        {
            return mAssetList.Count;
        }
    }

    public int refCount
    {
        get
        {
            return mRefCount;
        }

        // Dropping to zero or below releases the members once loading has finished. Setting the
        // current value again does nothing.
        set
        {
            if (mRefCount != value)
            {
                mRefCount = value;
                if (mRefCount <= 0)
                {
                    CutAssetRefCount();
                }
            }
        }
    }


    /// <summary>
    /// Polled once per frame. Failed members count as done, so isError tells whether the batch
    /// succeeded.
    /// </summary>
    public IEnumerator Wating()
    {
        while (!isDone)
        {
            yield return 0;

        }
    }

    public RyAsset GetAsset(int index)
    {
        if (index < 0 || index >= assetCount)
        {
            return null;
        }

        return mAssetList[index];
    }

    public void LoadAll()
    {
        // Members still loading are skipped.
        for (int i = mAssetList.Count - 1; i >= 0; --i)
        {
            if (mAssetList[i] == null || !mAssetList[i].IsDone)
            {
                continue;
            }
            mAssetList[i].LoadAll();

        }
    }

    protected void AddAsset(RyAsset asset)
    {
        if (mAssetList.Contains(asset))
        {
            return;
        }
        mAssetList.Add(asset);
    }

    protected void CheckComplete(RyAsset asset)
    {
        if (!isDone)
        {
            return;
        }
        if (completeHandler != null)
        {
            completeHandler(this);
        }
        // Runs after the callback, so a callback that raises refCount above zero keeps the members
        // referenced.
        CutAssetRefCount();
    }

    protected void CutAssetRefCount()
    {
        // Releases only after completion, only with refCount at zero or below, and only once.
        if (!isDone || mRefCount > 0 || mReleased)
        {
            return;
        }
        mReleased = true;
        for (int i = 0; i < mAssetList.Count; ++i)
        {
            RyAsset asset = mAssetList[i];
            if (asset == null)
            {
                continue;
            }
            asset.RefCount--;
        }
    }
}

public delegate void BatchComplete(BatchAsset batch);
