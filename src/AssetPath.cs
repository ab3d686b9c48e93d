using System.IO;
using UnityEngine;
/// <summary>
/// 账号类单例可以不用MonoBehavier,如果是公共管理单例必须用MonoBehavier
/// </summary>
public class AssetPath : Singleton<AssetPath> {
    protected string mStreamingAssetsPath = null;
    protected string mStreamingAssetsBundlePath = null;
    protected string mLocalPath = null;
    protected string mLocalBundlePath = null;
    protected string mServerPath = null;
    protected string mLocalNoWWWPath = null;


    public string streamingAssetsPath
    {
        get
        {
            if (string.IsNullOrEmpty(mStreamingAssetsPath))
            {
                mStreamingAssetsPath = string.Format("{0}/", Application.streamingAssetsPath);
            }
            return mStreamingAssetsPath;
        }
    }

    public string streamingAssetsBundlePath
    {
        get
        {
            if (string.IsNullOrEmpty(mStreamingAssetsBundlePath))
            {
                mStreamingAssetsBundlePath = string.Format("{0}{1}/", streamingAssetsPath, "data");
            }
            return mStreamingAssetsBundlePath;
        }
    }

    public string localBundlePath
    {
        get
        {
            if (string.IsNullOrEmpty(mLocalBundlePath))
            {
                mLocalBundlePath = string.Format("{0}{1}/", localPath, "data");
            }

            return mLocalBundlePath;
        }
    }
    public string localPath
    {
        get
        {
            if (string.IsNullOrEmpty(mLocalPath))
            {
                mLocalPath = string.Format("file://{0}/", Application.persistentDataPath);
            }

            return mLocalPath;
        }

    }
    /// <summary>
    /// Never assigned here, so it returns null, and a Type_Server path becomes only the asset name.
    /// </summary>
    public string serverPath
    {
        get
        {
            if (string.IsNullOrEmpty(mServerPath))
            {

            }
            return mServerPath;
        }
    }
    public string localNoWWWPath
    {
        get
        {
            if (string.IsNullOrEmpty(mLocalNoWWWPath))
            {
                mLocalNoWWWPath = string.Format("{0}/", Application.persistentDataPath);
            }
            return mLocalNoWWWPath;
        }
    }
    /// <summary>
    /// Type_RunAssets and Type_Nothing return null; RyAsset resolves Type_RunAssets itself.
    /// </summary>
    public string GetBasePath(AssetPathType pathType)
    {
        switch (pathType)
        {
            case AssetPathType.Type_StreamingAssets:
                return streamingAssetsPath;
            case AssetPathType.Type_StreamingAssetsBundle:
                return streamingAssetsBundlePath;
            case AssetPathType.Type_Local:
                return localPath;
            case AssetPathType.Type_LocalBundle:
                return localBundlePath;
            case AssetPathType.Type_Server:
                return serverPath;
            case AssetPathType.Type_LocalNoWWW:
                return localNoWWWPath;
        }
        return null;
    }

    /// <summary>
    /// A file in the data folder takes precedence over the packaged copy.
    /// </summary>
    public string getVersionAndFileListPath(string filePath)
    {
        if (LocalFileExistEx(filePath))
        {
            return string.Format("{0}{1}", localPath, filePath);
        }
        else
        {
            return string.Format("{0}{1}", streamingAssetsPath, filePath);
        }
    }

    /// <summary>
    /// Checks the root of the data folder; LocalFileExist checks its "data" subfolder, where
    /// bundles are stored.
    /// </summary>
    public bool LocalFileExistEx(string filePath)
    {
        string fileFullPath = string.Format("{0}{1}", Application.persistentDataPath + "/", filePath);
        return File.Exists(fileFullPath);
    }

    public bool LocalFileExist(string filePath)
    {
        string fileFullPath = string.Format("{0}{1}", Application.persistentDataPath + "/data/", filePath);
        return File.Exists(fileFullPath);
    }

}
