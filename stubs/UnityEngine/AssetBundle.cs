// Stand-in for Unity's AssetBundle, AssetBundleManifest, AssetBundleRequest and Sprite.
// A bundle is a plain UTF-8 text file, one asset a line, its words split by spaces:
//   prefab NAME [COMPONENT ...]        a GameObject carrying the named components (AudioSource, Image)
//   sprite NAME WIDTH HEIGHT           a Sprite of that native size
//   scene NAME                         makes it a streamed-scene bundle that holds scene NAME
//   manifest BUNDLE [DEPENDENCY ...]   an entry of the AssetBundleManifest asset "AssetBundleManifest"
// Blank lines and lines starting with # are skipped. Asset names are matched ignoring case.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static List<AssetBundle> sLoaded = new List<AssetBundle>();

        List<Object> mAssets = new List<Object>();
        internal List<string> mScenes = new List<string>();

        public bool isStreamedSceneAssetBundle
        {
            get { return mScenes.Count > 0; }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Load(File.ReadAllText(path), Path.GetFileName(path));
        }

        /// <summary>
        /// Null, with an error, while a bundle of the same name is loaded, as in Unity.
        /// </summary>
        internal static AssetBundle Load(string text, string name)
        {
            if (sLoaded.Exists(loaded => loaded.name == name))
            {
                Debug.LogError("AssetBundle " + name + " is loaded already");
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = name;
            AssetBundleManifest manifest = null;
            foreach (string line in text.Split('\n'))
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#"))
                {
                    continue;
                }
                string[] rest = new string[words.Length - 2];
                Array.Copy(words, 2, rest, 0, rest.Length);
                switch (words[0])
                {
                    case "prefab":
                        GameObject go = new GameObject(words[1]);
                        foreach (string component in rest)
                        {
                            go.Attach((Component)Activator.CreateInstance(FindComponent(component)));
                        }
                        bundle.mAssets.Add(go);
                        break;
                    case "sprite":
                        bundle.mAssets.Add(new Sprite { name = words[1], rect = new Rect(0, 0, float.Parse(rest[0]), float.Parse(rest[1])) });
                        break;
                    case "scene":
                        bundle.mScenes.Add(words[1]);
                        break;
                    case "manifest":
                        if (manifest == null)
                        {
                            manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                            bundle.mAssets.Add(manifest);
                        }
                        manifest.mDependencies[words[1]] = rest;
                        break;
                    default:
                        throw new FormatException("unknown asset kind in bundle " + name + ": " + words[0]);
                }
            }
            sLoaded.Add(bundle);
            return bundle;
        }

        static Type FindComponent(string name)
        {
            foreach (Type t in typeof(Component).Assembly.GetTypes())
            {
                if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                {
                    return t;
                }
            }
            throw new FormatException("unknown component: " + name);
        }

        public Object LoadAsset(string name)
        {
            foreach (Object asset in mAssets)
            {
                if (string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Unity picks an asset that is both of type T and of that name, but this stub takes the
        /// first asset of that name and gives null when that one is not a T.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public Object[] LoadAllAssets()
        {
            return mAssets.ToArray();
        }

        public string[] GetAllAssetNames()
        {
            // Unity gives each asset's project path here, lowercased; this stub gives only the
            // lowercased asset name.
            return mAssets.ConvertAll(asset => asset.name.ToLowerInvariant()).ToArray();
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            AssetBundleRequest request = null;
            request = new AssetBundleRequest(() => request.asset = LoadAsset(name));
            return request;
        }

        /// <summary>
        /// The argument is ignored. The stub only drops the bundle from the loaded list, so a
        /// bundle of that name can load again. Objects already taken from it stay usable even for
        /// true, unlike Unity, which destroys them on Unload(true).
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            sLoaded.Remove(this);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Action onDone) : base(onDone)
        {
        }

        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>();

        /// <summary>
        /// Direct and indirect dependencies; none for a bundle the manifest does not name.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all);
            return all.ToArray();
        }

        void Collect(string bundle, List<string> all)
        {
            string[] direct;
            if (!mDependencies.TryGetValue(bundle, out direct))
            {
                return;
            }
            foreach (string dependency in direct)
            {
                if (!all.Contains(dependency) && dependency != bundle)
                {
                    all.Add(dependency);
                    Collect(dependency, all);
                }
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
