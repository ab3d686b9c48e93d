using System.IO;
using UnityEngine;
/// <summary>
/// 资源管理的路径
/// 账号类单例可以不用MonoBehavier,如果是公共管理单例必须用MonoBehavier
/// </summary>
public class AssetPath : Singleton<AssetPath> {
    protected string mStreamingAssetsPath = null;
    protected string mStreamingAssetsBundlePath = null;
    protected string mLocalPath = null;
    protected string mLocalBundlePath = null;
    protected string mServerPath = null;
    protected string mLocalNoWWWPath = null;


    /// <summary>
    /// StreamAssetPath目录下路径
    /// </summary>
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

    /// <summary>
    /// streaming平台下目录
    /// - AssetBundle
    ///     - Windows
    /// </summary>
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

    /// <summary>
    /// 本地可读写目录路径
    /// </summary>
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
    //本地路径：加WWW读取的路径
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
    /// <summary>
    /// 本地读取路径：通过文件方式（无WWW方式读取文件）
    /// </summary>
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
    /// 根据路径类型获取基础路径
    /// Type_RunAssets and Type_Nothing return null; RyAsset resolves Type_RunAssets itself.
    /// </summary>
    /// <returns></returns>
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
            case AssetPathType.localFilePath:
                {
                    // The data folder's bundles, as a plain path for AssetBundle.LoadFromFile.
                    return localNoWWWPath + "data/";
                }
        }
        return null;
    }

    /// <summary>
    /// 读取可读写目录中存储的fileList.text
    /// version.text路径
    /// A file in the data folder takes precedence over the packaged copy.
    /// </summary>
    /// <returns>The file list string.</returns>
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
    /// 本地文件是否存在
    /// Checks the root of the data folder; LocalFileExist checks its "data" subfolder, where
    /// bundles are stored.
    /// </summary>
    /// <param name="filePath">Path.</param>
    public bool LocalFileExistEx(string filePath)
    {
#if UNITY_WEBGL
        return false;
#else
        string fileFullPath = string.Format("{0}{1}", Application.persistentDataPath + "/", filePath);
        return File.Exists(fileFullPath);
#endif
    }

    /// <summary>
    /// 本地文件是否存在
    /// </summary>
    /// <param name="filePath">Path.</param>
    public bool LocalFileExist(string filePath)
    {
        string fileFullPath = string.Format("{0}{1}", Application.persistentDataPath + "/data/", filePath);
        return File.Exists(fileFullPath);
    }

}
