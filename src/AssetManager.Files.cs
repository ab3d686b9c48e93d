using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.IO;
using LuaInterface;

public partial class AssetManager : MonoBehaviour {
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
		
		// read
		FileStream sourceFile = new FileStream(path, FileMode.Open, FileAccess.Read);
		BinaryReader reader = new BinaryReader(sourceFile);
		// The whole source is read into memory at once; files over int.MaxValue bytes do not fit
		// this cast.
		Byte[] sourceBytes = reader.ReadBytes((int)reader.BaseStream.Length);
		sourceFile.Close();
		// write
		FileStream targetFile = new FileStream(aimpath, FileMode.Create, FileAccess.Write);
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
        // Each line of the file list is "path|md5", so the name is looked for followed by "|".
        int index = fileListStr.IndexOf(path + "|");
        if (index >= 0)
        {
            RyAsset asset = new RyAsset();
            // Read where RyAsset.BeginLoad reads a Type_RunAssets bundle.
            var assetPath = AssetPath.instance.GetBasePath(AssetPath.instance.LocalFileExist(path) ? AssetPathType.localFilePath : AssetPathType.Type_StreamingAssetsBundle);
            assetPath += path;
            // The bundle is unloaded again below, keeping its loaded objects, so the same path can
            // be loaded twice; while a RyAsset holds the bundle, the load fails and null is returned.
            var assetBundle = AssetBundle.LoadFromFile(assetPath);
            if (assetBundle == null)
            {
                return null;
            }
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
            assetBundle.Unload(false);
            return o;
        } else {
            Debug.LogError("not find file path!! : " + path);
        }

        return null;
	}

    

	/// <summary>
	/// 加载一个场景
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="path">Path.</param>
	/// <param name="mode">Mode.</param>
	internal IEnumerator LoadScene(string path, LoadSceneMode mode) {
		yield return SceneManager.LoadSceneAsync(path, mode);
	}
}
