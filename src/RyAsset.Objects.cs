/*
 * Wraps one AssetBundle, given by Init, and loads named assets from it at once or asynchronously,
 * keeping each non-null result in objects. isInit turns true only after the first asset is kept.
 * The typed async load hands a streamed-scene bundle's Scenes request to AssetManager, which loads
 * the scene additively.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using LuaInterface;

public partial class RyAsset : YieldInstruction {
	/// <summary>
	/// Stays false after Init until a load returns an asset, because only loaded assets fill
	/// objects.
	/// </summary>
	public bool isInit { get { return objects != null && objects.Count > 0; }}

	public AssetBundle assetBundle;
	public List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
	
	public void Init(AssetBundle assetBundle) {
		this.assetBundle = assetBundle;
	}
	
	/// <summary>
	/// Loads the named asset from this instance's own bundle, ignoring the type argument, and
	/// records any non-null result.
	/// </summary>
	public UnityEngine.Object AssetLoad(string name, AssetType type) {
		var o = assetBundle.LoadAsset(name);
		if (o != null) {
			objects.Add(o);
		}
		return o;
	}

    public UnityEngine.Object AssetLoad(string name)
    {
        var o = assetBundle.LoadAsset(name);
        if (o != null)
        {
            objects.Add(o);
        }
        return o;
    }

    public void AssetLoadAsync(string name, AssetType type, LuaFunction callback) {
		if (!assetBundle.isStreamedSceneAssetBundle){
			var request = assetBundle.LoadAssetAsync(name);
		
			// Runs when the load completes, so objects and the Lua callback see the asset only
			// then; a missing asset still calls back, with null.
			request.completed += delegate {
				if (request.asset != null) {
					objects.Add(request.asset);
				}
				if (callback != null) {
					callback.Call(request.asset);
				}
			};
		} else {
			// Any other type asked of a scene bundle loads nothing and calls no callback.
			if (type == AssetType.Scenes) {
				AssetManager.instance.StartCoroutine(AssetManager.instance.LoadScene(name, LoadSceneMode.Additive));
			}

		}
	}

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
