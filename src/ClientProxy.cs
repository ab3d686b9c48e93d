/*
 * Boots the client: it sets frame rate and screen sleep, waits for the asset manager, then fetches
 * the version and file-list texts in parallel. Only after both are stored on AssetManager does it
 * add the HTTP, Lua, native-interface and ads components. Each frame it advances the network
 * client, and it disconnects it on destroy.
 */
using System.Collections;
using UnityEngine;

public class ClientProxy : MonoBehaviour
{
    private void Awake()
    {
    }

    private void Start()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        UIManager.instance.pass();

        yield return StartCoroutine(AssetManager.instance.WaitInit());

        yield return StartLoadVersionAndFileList();

        gameObject.AddComponent<HttpUtil>();
        gameObject.AddComponent<LuaClient>();
        gameObject.AddComponent<ExternalInterface>();
        gameObject.AddComponent<GoogleMobileAdsScript>();
    }

    bool fileOk = false;
    bool versionOk = false;

    /// <summary>
    /// Both downloads run as separate coroutines; this one only polls once per frame until both
    /// success flags are set.
    /// </summary>
    IEnumerator StartLoadVersionAndFileList()
    {
        StartCoroutine(StartLoadVersionConf());
        StartCoroutine(StartLoadFileListStr());

        while (!fileOk || !versionOk)
        {
            yield return 0;
        }
    }

    IEnumerator StartLoadVersionConf()
    {
        // The path comes from AssetPath, and the downloaded text is stored as a raw string without
        // parsing here.
        string path = Singleton<AssetPath>.GetInstance().getVersionAndFileListPath("version.txt");
        LuaInterface.Debugger.Log(path);
        WWW www = new WWW(path);
        yield return www;
        // A failed load is reported and stops the start, rather than storing an empty text.
        if (string.IsNullOrEmpty(www.error))
        {
            AssetManager.instance.versionStr = www.text;

            versionOk = true;
        }
        else
        {
            Debug.LogError(www.error);
        }
        www.Dispose();
    }

    IEnumerator StartLoadFileListStr()
    {
        string path = Singleton<AssetPath>.GetInstance().getVersionAndFileListPath("files.txt");
        LuaInterface.Debugger.Log(path);
        WWW www = new WWW(path);
        yield return www;
        // A failed load is reported and stops the start, rather than storing an empty text.
        if (string.IsNullOrEmpty(www.error))
        {
            AssetManager.instance.fileListStr = www.text;

            fileOk = true;
        }
        else
        {
            Debug.LogError(www.error);
        }
        www.Dispose();
    }

    private void Update()
    {
        // Drives the network client from this component's frame loop, passing the seconds elapsed
        // since the last frame.
        RyClient.NetClient.Instance.Update(Time.deltaTime);
    }

    void OnDestroy()
    {
        RyClient.NetClient.Instance.Disconnect();
    }
}
