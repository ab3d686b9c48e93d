using UnityEngine;

/// <summary>
/// Lazily created singleton that survives scene loads; ClientProxy touches it through pass() so
/// that it exists before assets load.
/// </summary>
public class UIManager : MonoBehaviour
{
    protected static UIManager mInst;

    public static UIManager instance
    {
        get
        {
            if (mInst == null)
            {
                GameObject go = new GameObject("UIManager");
                mInst = go.AddComponent<UIManager>();
                GameObject.DontDestroyOnLoad(go);
            }

            return mInst;
        }
    }

    public void pass()
    {
    }
}
