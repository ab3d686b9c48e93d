using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using LuaInterface;
using UnityEngine.Networking;

public partial class RyAsset : YieldInstruction {
	public ObscuredInt refCount { get; set; }
	/// <summary>
	/// True only once at least one asset object has been collected, so a bundle that loaded but
	/// yielded no objects still reads as not initialised.
	/// </summary>
	public bool isInit { get { return objects != null && objects.Count > 0; }}

	public AssetBundle assetBundle;
	public List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
	
	public void Init(AssetBundle assetBundle) {
		this.assetBundle = assetBundle;
	}
	
	/// <summary>
	/// Ignores both the bundle held by this instance and the type argument; it loads through the
	/// manager's synchronous path by name and records any non-null result.
	/// </summary>
	public UnityEngine.Object AssetLoad(string name, AssetType type) {
		var o = AssetManager.instance.LoadAssetSpriteSync(name);
		if (o != null) {
			objects.Add(o);
		}
		return o;
	}

    public UnityEngine.Object AssetLoad(string name)
    {
        var o = AssetManager.instance.LoadAssetSpriteSync(name);
        if (o != null)
        {
            objects.Add(o);
        }
        return o;
    }

    /// <summary>
    /// Must be called after Init, since assetBundle is dereferenced here; a null bundle throws.
    /// </summary>
    public void AssetLoadAsync(string name, AssetType type, LuaFunction callback) {
		if (!assetBundle.isStreamedSceneAssetBundle){
			var request = assetBundle.LoadAssetAsync(name);
		
			// Objects are added and the callback fires only when Unity completes the request, so
			// callers must not read objects right after this returns.
			request.completed += delegate {
				if (request.asset != null) {
					objects.Add(request.asset);
				}
				if (callback != null) {
					// The callback is invoked even when the asset is null, so Lua handlers must
					// accept a nil argument.
					callback.Call(request.asset);
				}
			};
		} else {
			IEnumerator coroutine;
			if (type == AssetType.Scenes) {

			} else {
				// A streamed scene bundle is loaded as an additive scene by name, which requires
				// that name to match a scene in the bundle.
				coroutine = AssetManager.instance.LoadScene(name, LoadSceneMode.Additive);
				AssetManager.instance.StartCoroutine(coroutine);
			}

		}
	}

    /// <summary>
    /// Same as the typed overload but does nothing at all for streamed scene bundles, so the
    /// callback never fires in that case.
    /// </summary>
    public void AssetLoadAsync(string name, LuaFunction callback)
    {
        if (!assetBundle.isStreamedSceneAssetBundle)
        {
            var request = assetBundle.LoadAssetAsync(name);

            request.completed += delegate
            {
                if (request.asset != null)
                {
                    objects.Add(request.asset);
                }
                if (callback != null)
                {
                    callback.Call(request.asset);
                }
            };
        }
    }
}

/// <summary>
/// isInit is set by LoadBatchAsset only when every expected bundle has reported in.
/// </summary>
public class BatchAsset {
	public bool isInit = false;
	public List<RyAsset> assets = new List<RyAsset>();
}

/// <summary>
/// 资源管理器.
/// </summary>
public partial class AssetManager : MonoBehaviour {
    //定义静态单例模式
    public static AssetManager instance { get; private set; }

	AssetBundle assetBundle;
	AssetBundleManifest manifest = null;
	public string fileListStr;
	public string versionStr;


    // Awake方法
    void Awake() {
        // The last AssetManager to wake becomes the static instance that the rest of this file and
        // Lua reach through.
        instance = this;
    }

	/// <summary>
	/// 初始化
	/// </summary>
	public void Init() {
        DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 校验一个本地文件路径，如果没有就从StreamAsset里面进行复制
	/// </summary>
	public void checkLocalPath() {
		// Each list file is copied from streaming assets only when absent, so an existing local
		// copy is never overwritten here.
		string versionPath = AssetPath.instance.getVersionAndFileListPath("version.text");
		if (!AssetPath.instance.LocalFileExist(versionPath)) {
			LoadFileFromStreamingAssets("version.text");
		}
		string fileListPath = AssetPath.instance.getVersionAndFileListPath("FileList.text");
		if (!AssetPath.instance.LocalFileExist(fileListPath)) {
			LoadFileFromStreamingAssets("FileList.text");
		}
		string crcFileListPath = AssetPath.instance.getVersionAndFileListPath("CrcFileList.txt");
		if (!AssetPath.instance.LocalFileExist(crcFileListPath)) {
			LoadFileFromStreamingAssets("CrcFileList.txt");
		}

		// The bundle check uses LocalFileExistEx, which always reports false on WebGL, so the copy
		// is attempted there every time.
		string bundlePath = AssetPath.instance.localBundlePath + "And";
		if (!AssetPath.instance.LocalFileExistEx(bundlePath)) {
			LoadFileFromStreamingAssets("And");
		}
	}
	
	/// <summary>
	/// 需要等待初始化
	/// </summary>
	/// <returns></returns>
	public IEnumerator WaitInit() {
		string tmpFileListPath = AssetPath.instance.getVersionAndFileListPath("FileList.text");
		// When a list file is missing the matching string keeps its previous value, and LoadAsset
		// later refuses to load if fileListStr is still empty.
		if (File.Exists(tmpFileListPath)) {
			StreamReader fileListReader = File.OpenText(tmpFileListPath);
			fileListStr = fileListReader.ReadToEnd().Trim();
		}
		string tmpVersionPath = AssetPath.instance.getVersionAndFileListPath("version.text");
		if (File.Exists(tmpVersionPath)) {
			StreamReader versionReader = File.OpenText(tmpVersionPath);
			versionStr = versionReader.ReadToEnd().Trim();
		}

		// Waits one frame between reading the text files and requesting the manifest bundle.
		yield return null;

		string path = AssetPath.instance.localBundlePath;

		var uwr = UnityWebRequestAssetBundle.GetAssetBundle(path);
		yield return uwr.SendWebRequest();
		assetBundle = DownloadHandlerAssetBundle.GetContent(uwr);
		// On failure manifest stays null, and GetAllDependencies will then throw.
		if (assetBundle != null) {
			manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
		} else {
            Debug.Log("获取本地目录路径为 " + path);
			Debug.LogError("Local message is null");
			Debug.LogError(uwr.error);
		}

	}
	


    /// <summary>
    /// 获取所有的依赖
    /// </summary>
    /// <returns>The all dependencies.</returns>
    /// <param name="path">AssetBundle名称.</param>
    public List<string> GetAllDependencies(string path) {
		// Requires WaitInit to have finished with a loaded manifest.
		string[] strArray = manifest.GetAllDependencies(path);
		return new List<string>(strArray);
	}
	
	/// <summary>
	/// 下载一个文件的协程
	/// </summary>
	/// <returns>下载协程.</returns>
	/// <param name="uwr">UnityWebRequest.</param>
	/// <param name="callback">下载完成，完成后的回调.</param>
	IEnumerator DownloadHandlerIE(UnityWebRequest uwr, Action<UnityWebRequest> callback) {
		// The callback runs after the request finishes whether it succeeded or failed; callers
		// must check error themselves.
		yield return uwr.SendWebRequest();

        if (callback != null) {
            callback(uwr);
        }
    }


	/// <summary>
	/// 读取一个AB文件
	/// </summary>
	/// <returns>AssetBundle.</returns>
	/// <param name="path">AB资源对应的名字.</param>
	public RyAsset LoadAsset(string path, AssetPathType pathType, AssetComplete callback = null, AssetType type = AssetType.Default) { 
		if (string.IsNullOrEmpty(fileListStr)) {
			Debug.LogError("fileListStr is null or empty : " + path);
            // An empty file list returns a fresh empty asset instead of null, unlike the not-found
            // case below.
            return new RyAsset();
		}
		// Presence is checked by plain substring search for the name followed by a space, so a
		// name that ends another listed entry also matches.
		int index = fileListStr.IndexOf(path + " ");
        Debug.Log("查找本地文件 : "+index);
		// Returns immediately with an unfinished asset; isDone is set only after a successful
		// download, and is never set on error.
		if (index >= 0) {
			RyAsset asset = new RyAsset();
			var assetPath = AssetPath.instance.GetBasePath(pathType);
			assetPath += path;
			var uwr = UnityWebRequestAssetBundle.GetAssetBundle(assetPath);
			StartCoroutine(
				DownloadHandlerIE(uwr, (UnityWebRequest www)=>{
					if (string.IsNullOrEmpty(www.error)) {
						AssetBundle assetBundle =  DownloadHandlerAssetBundle.GetContent(www);
						asset.Init(assetBundle);
						
						// The same file list is searched again to see if the entry is marked as
						// scenes.
						if (fileListStr.IndexOf(path + " Scenes") >= 0) {
							asset.AssetLoad(path, AssetType.Scenes);
						}

						if (callback != null) {
							callback(asset);
						}

						asset.isDone = true;
					} else {
						Debug.LogError("error info :" + www.error);
					}
				})
			);
			
			return asset;
		} else {
			Debug.LogError("not find file in File list : " + path);
		}
		return null;
	}

    /// <summary>
    /// Loads the name of the batch asset.
    /// </summary>
    /// <returns>The batch asset.</returns>
    /// <param name="assetNameArray">Asset name array.</param>
    public BatchAsset LoadBatchAsset(List<string> assetNameArray, AssetPathType pathType, BatchComplete callback = null, AssetType type = AssetType.Default) {
		BatchAsset batchAsset = new BatchAsset();
		// Expected count starts at the list size and is lowered for blank names and names
		// LoadAsset rejects, e.g. 5 names with 1 blank and 1 unknown give 3.
		uint len = (uint)assetNameArray.Count;
		for (int i = 0; i < assetNameArray.Count; i++) {
			string name = assetNameArray[i];
			if (string.IsNullOrEmpty(name)) {
				len -= 1;
				continue;
			}
			RyAsset asset = AssetManager.instance.LoadAsset(name, pathType, null, type);
			if (asset == null) {
				len -= 1;
				continue;
			}
			asset.AddCoroutine(AssetManager.instance, nowAsset => {
				// Bundles that load with no objects are never counted, so the batch then never
				// completes and its callback never runs.
				if (nowAsset.isInit) {
					batchAsset.assets.Add(nowAsset);
					// If every name is skipped, len is zero and the callback is never called,
					// since no asset ever reports in.
					if (batchAsset.assets.Count == len) {
						batchAsset.isInit = true;
						if (callback != null) {
							callback(batchAsset);
						}
					}
				}
			});
		}
		return batchAsset;
	}

	/// <summary>
	/// 写入一个文件
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name="path">Path.</param>
	public bool WriteFile(string path, LuaByteBuffer file) {
        byte[] bytes = file.buffer;
        string dir = Path.GetDirectoryName(path);
		if (!Directory.Exists(dir)) {
			Directory.CreateDirectory(dir);
		}

		if (bytes != null) {
			// FileMode.Create truncates any existing file at the path.
			FileStream myStream = new FileStream(path, FileMode.Create);
			BinaryWriter sw = new BinaryWriter(myStream);
			sw.Write(bytes);
			sw.Flush();
			sw.Close();
			myStream.Close();

			// Returns true as long as the file exists after writing; it does not compare the
			// written size.
			if (File.Exists(path)) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// 文件拷贝
	/// </summary>
	/// <returns>拷贝.</returns>
	/// <param name="path">输入路径.</param>
	/// <param name="aimpath">输出路径.</param>
	public bool FileCopy(string path, string aimpath) {
		if (!File.Exists(path)) {
			Debug.LogError(" copy file not exit" + path);
			return false;
		}
		string dir = Path.GetDirectoryName(aimpath);
		if (!Directory.Exists(dir)){
			Directory.CreateDirectory(dir);
		}
		
		FileStream sourceFile;
		FileStream targetFile;
		// read
		sourceFile = new FileStream(path, FileMode.Open, FileAccess.Read);
		BinaryReader reader;
		reader = new BinaryReader(sourceFile);
		// The whole source is read into memory at once; files over int.MaxValue bytes do not fit
		// this cast.
		Byte[] sourceBytes = reader.ReadBytes((int)reader.BaseStream.Length);
		sourceFile.Close();
		// write
		targetFile = new FileStream(aimpath, FileMode.CreateNew, FileAccess.Write);
		BinaryWriter writer = new BinaryWriter(targetFile);
		writer.Write(sourceBytes);
		writer.Close();
		targetFile.Close();

		return true;
	}
	
	/// <summary>
	/// 读取同步资源
	/// </summary>
	/// <param name="path">同步</param>
    public UnityEngine.Object LoadAssetSpriteSync(string path) {
        if (string.IsNullOrEmpty(fileListStr))
        {
            return null;
        }
        int index = fileListStr.IndexOf(path + " ");
        if (index >= 0)
        {
            RyAsset asset = new RyAsset();
            var assetPath = AssetPath.instance.GetBasePath(AssetPathType.localFilePath);
            assetPath += path;
            // The bundle is loaded from disk and never unloaded here, so loading the same path
            // twice fails while the first bundle is still loaded.
            var assetBundle = AssetBundle.LoadFromFile(assetPath);
            asset.Init(assetBundle);

            UnityEngine.Object o = null;
            if (assetBundle.isStreamedSceneAssetBundle)
            {
                //请使用另外的异步加载
            } else
            {
                //获取资源下所有的Assets
                string[] assets=assetBundle.GetAllAssetNames();
                    // Every asset in the bundle is loaded and kept, but only the last one is
                    // returned.
                    for (int i = 0; i< assets.Length;i++)
                {
                    o = asset.AssetLoad(assets[i]);
                }
            }
            return o;
        } else {
            Debug.LogError("not find file path!! : " + path);
        }

        return null;
	}

    

	/// <summary>
	/// 加载精灵
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="type">Type.</param>
	/// <param name="luaFunc">Lua func.</param>
	public void LoadAssetSpriteAsync(string path, string type, LuaFunction luaFunc) {
		if (string.IsNullOrEmpty(fileListStr)) {
			Debug.Log("111执行"+ path);
			return;
		}
		// As in LoadAsset, a match is a substring search for the name plus a space.
		int index = fileListStr.IndexOf(path + " ");
		if (index >= 0) {
			RyAsset asset = new RyAsset();
			var assetPath = AssetPath.instance.GetBasePath(AssetPathType.localFilePath);
			assetPath += path;
			var uwr = UnityWebRequestAssetBundle.GetAssetBundle(assetPath);
			StartCoroutine(
				DownloadHandlerIE(uwr, (UnityWebRequest www)=>{
					if (string.IsNullOrEmpty(www.error)) {
						AssetBundle assetBundle =  DownloadHandlerAssetBundle.GetContent(www);
						asset.Init(assetBundle);
						// The type argument is not used; scene bundles are simply skipped and the
						// Lua callback is not called for them.
						if (assetBundle.isStreamedSceneAssetBundle) {
                        
						} else {
							asset.AssetLoadAsync(path, luaFunc);
						}
					} else {
						Debug.LogError("error info is : " + www.error);
					}
				})
			);
		}
	}

	
	/// <summary>
	/// 设置图片大小
	/// </summary>
	/// <param name="go">Go.</param>
    public void SetNativeSize(UnityEngine.Object go) {
        // The object must be a GameObject carrying an Image; anything else throws a null
        // reference.
        var image = (go as GameObject).GetComponent<Image>();
        image.SetNativeSize();
	}

	/// <summary>
	/// 加载一个场景
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="path">Path.</param>
	/// <param name="mode">Mode.</param>
	internal IEnumerator LoadScene(string path, LoadSceneMode mode) {
		var ao = SceneManager.LoadSceneAsync(path, mode);
		yield return ao;
	}

	/// <summary>
	/// 释放所有资源
	/// </summary>
	/// <param name="asset">Asset.</param>
	public void DestroyLoadedAsset(RyAsset asset) {
	}
}
