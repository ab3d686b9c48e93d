using UnityEngine;

public enum AssetPathType
{
    localFilePath,
}

/// <summary>
/// 资源管理的路径
/// </summary>
public class AssetPath : Singleton<AssetPath>
{
    /// <summary>
    /// 根据路径类型获取基础路径
    /// </summary>
    /// <returns></returns>
    public string GetBasePath(AssetPathType pathType)
    {
        switch (pathType)
        {
            case AssetPathType.localFilePath:
                {
                    return localBundlePath;
                }
            default:
                {
                    return "";
                }
        }
    }

    /// <summary>
    /// 读取可读写目录中存储的fileList.text
    /// version.text路径
    /// </summary>
    /// <returns>The file list string.</returns>
    public string getVersionAndFileListPath(string path)
    {
        string goalPath = GetBasePath(AssetPathType.localFilePath);
        goalPath = goalPath.Remove(goalPath.LastIndexOf("StreamingAssets"));
        return goalPath + path;
    }
 


    /// <summary>
    /// StreamAssetPath目录下路径
    /// </summary>
    public string streamingAssetsPath
    {
        get
        {
#if UNITY_EDITOR
            return "https://cdn.example/StreamingAssets/AssetBundle/" + UnityEditor.EditorUserBuildSettings.activeBuildTarget.ToString() + "/";
#elif UNITY_IPHONE
            return   "https://cdn.example/WWW/StreamingAssets/AssetBundle/" + "IOS/";
#elif UNITY_ANDROID
            return "https://cdn.example/WWW/StreamingAssets/AssetBundle/" + "Android/";
#elif UNITY_WEBGL
            return "https://cdn.example/WWW/StreamingAssets/AssetBundle/Android";
#elif UNITY_STANDALONE_WIN
            return "https://cdn.example/StreamingAssets/AssetBundle/StandaloneWindows64/";
#else
            Debug.LogError("你的平台不对");
            return "";
#endif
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
#if UNITY_EDITOR
            return streamingAssetsPath ;
#else
            Debug.LogError("你的平台不对");
            return "";
#endif
        }
    }

    /// <summary>
    /// 本地可读写目录路径
    /// </summary>
    public string localBundlePath
    {
        get
        {
            return streamingAssetsBundlePath;
        }
    }


    //本地路径：加WWW读取的路径
    public string localPath
    {
        get { return localBundlePath + "/"; }
    }

    public string serverPath
    {
        get { return ""; }
    }

    /// <summary>
    /// 本地读取路径：通过文件方式（无WWW方式读取文件）
    /// </summary>
    public string localNoWWWPath
    {
        get
        {
#if UNITY_WEBGL
            return localBundlePath + "/";
#else
            return "file://" + localBundlePath + "/";
#endif
        }
    }


    /// <summary>
    /// 本地文件是否存在
    /// </summary>
    /// <param name="path">Path.</param>
    public bool LocalFileExistEx(string path)
    {
#if UNITY_WEBGL
        return false;
#else
        return System.IO.File.Exists(path);
#endif
    }

    /// <summary>
    /// 本地文件是否存在
    /// </summary>
    /// <param name="path">Path.</param>
    public bool LocalFileExist(string path)
    {
#if UNITY_WEBGL
        string goalPath = GetBasePath(AssetPathType.localFilePath);
        goalPath = goalPath.Remove(goalPath.LastIndexOf("StreamingAssets"));
        return System.IO.File.Exists(goalPath + path);
#else
        return System.IO.File.Exists(path);
#endif
    }
}
