// Stand-in for Unity's SceneManager: no scene content; it records which scenes are loaded. A scene
// loads when a loaded streamed-scene bundle holds it, else the load logs an error.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public bool isLoaded { get; internal set; }
    }

    public static class SceneManager
    {
        internal static List<string> sLoaded = new List<string>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            foreach (AssetBundle bundle in AssetBundle.sLoaded)
            {
                if (bundle.mScenes.Contains(sceneName))
                {
                    return new AsyncOperation(() => {
                        if (mode == LoadSceneMode.Single)
                        {
                            sLoaded.Clear();
                        }
                        sLoaded.Add(sceneName);
                    });
                }
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in any loaded AssetBundle.");
            return null;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { name = name, isLoaded = sLoaded.Contains(name) };
        }
    }
}
