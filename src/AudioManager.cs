/*
 * Plays sound effects, one exclusive "single" clip and one background clip, each loaded on demand
 * from asset bundles as a prefab carrying an AudioSource and cached by name. A play call for an
 * uncached name records what is wanted (the wait list, or the single or back name field) and
 * starts LoadAudioSource. When the load finishes, it checks those records and starts the matching
 * clip. The enableAudio flag gates play calls, and turning it off stops the single and background
 * sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RyClient;

public class AudioManager : MonoBehaviour
{
    protected static AudioManager mInst;

    /// <summary>
    /// Created on first access as a new GameObject that survives scene loads; loaded clips are
    /// parented under it, so they survive scene changes too.
    /// </summary>
    public static AudioManager instance
    {
        get
        {
            if (mInst == null)
            {
                GameObject go = new GameObject("AudioManager");
                mInst = go.AddComponent<AudioManager>();
                GameObject.DontDestroyOnLoad(go);
            }

            return mInst;
        }
    }

    protected AudioSource mSingleAudioSource;
    protected AudioSource mBackAudioSource;
    protected Dictionary<string, AudioSource> mAudioList = new Dictionary<string, AudioSource>();
    protected string mSingleAudioName = string.Empty;
    protected string mBackAudioName = string.Empty;
    protected List<string> mWaitPlayAudio = new List<string>();
    protected List<string> mLoadingAudio = new List<string>();
    protected bool mEnableAudio = false;

    public bool enableAudio
    {
        get
        {
            return mEnableAudio;
        }
        set
        {
            if (mEnableAudio != value)
            {
                mEnableAudio = value;

                if (mEnableAudio)
                {
                    EnableAudio();
                }
                else
                {
                    DisableAudio();
                }
            }
        }
    }
    protected void EnableAudio()
    {
        PlayBackAudio(mBackAudioName);
    }

    /// <summary>
    /// Sources started by PlayAudio keep playing; only the single and background sources are
    /// stopped.
    /// </summary>
    protected void DisableAudio()
    {
        if (mSingleAudioSource != null)
        {
            if (mSingleAudioSource.isPlaying)
            {
                mSingleAudioSource.Stop();
            }
        }

        if (mBackAudioSource != null)
        {
            if (mBackAudioSource.isPlaying)
            {
                mBackAudioSource.Stop();
            }
        }
    }

    void Start()
    {
        // GetInt returns 0 for a missing key, so audio starts enabled unless "voice" is stored as
        // non-zero. Because the field starts false, enabling here runs EnableAudio and plays any
        // background name already requested.
        enableAudio = PlayerPrefs.GetInt("voice") == 0;
    }

    void Update()
    {

    }

    public void Clear()
    {
        foreach (KeyValuePair<string, AudioSource> pair in mAudioList)
        {
            if (pair.Value != null)
            {
                if (pair.Value.isPlaying)
                {
                    pair.Value.Stop();
                }

                GameObject.Destroy(pair.Value.gameObject);
            }
        }

        mAudioList.Clear();
    }

    public void PlayAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName)) return;

        if (!enableAudio)
        {
            return;
        }

        AudioSource au;

        // A miss queues the name so the finished load plays it. The wait list skips duplicates and
        // LoadAudioSource ignores a name already loading, so repeated calls during one load give a
        // single play.
        if (!mAudioList.TryGetValue(audioName, out au))
        {
            if (!mWaitPlayAudio.Contains(audioName))
            {
                mWaitPlayAudio.Add(audioName);
            }

            StartCoroutine(LoadAudioSource(audioName));
            return;
        }

        if (au == null) return;

        au.Play();
    }

    public void PlaySingleAudio(string audioName)
    {
        if (!enableAudio)
        {
            return;
        }

        // Set before any check so a load still in progress is matched against the latest request;
        // an earlier name that is still loading then only gets cached.
        mSingleAudioName = audioName;

        if ( mSingleAudioSource != null )
        {
            // Loaded objects are renamed to their cache key, so a name match means the same clip,
            // which is restarted from the beginning.
            if (string.Equals(audioName, mSingleAudioSource.name))
            {
                if (mSingleAudioSource.isPlaying)
                {
                    mSingleAudioSource.Stop();
                }
                mSingleAudioSource.Play();
                return;
            }
            else
            {
                if (mSingleAudioSource.isPlaying)
                {
                    mSingleAudioSource.Stop();
                }
                mSingleAudioSource = null;
            }
        }
        if (string.IsNullOrEmpty(audioName)) return;

        // The out argument writes straight into the field, so on a miss it becomes null until the
        // load finishes and assigns the source by name.
        if (!mAudioList.TryGetValue(audioName, out mSingleAudioSource))
        {
            StartCoroutine(LoadAudioSource(audioName));
            return;
        }

        if (mSingleAudioSource == null) return;

        mSingleAudioSource.Play();
    }

    public void PlayBackAudio(string audioName)
    {
        // Stored before the enabled check so EnableAudio can start this clip later, when audio is
        // turned back on.
        mBackAudioName = audioName;

        if (!enableAudio)
        {
            return;
        }

        if (mBackAudioSource != null)
        {
            if (string.Equals(audioName, mBackAudioSource.name))
            {
                // Unlike the single clip, the same background name is not restarted; a stopped
                // source is only resumed at full volume.
                if (!mBackAudioSource.isPlaying)
                {
                    mBackAudioSource.volume = 1;
                    mBackAudioSource.Play();
                }
                return;
            }
            else
            {
                if (mBackAudioSource.isPlaying)
                {
                    mBackAudioSource.Stop();
                }
                mBackAudioSource = null;
            }
        }

        if (string.IsNullOrEmpty(audioName)) return;

        if (!mAudioList.TryGetValue(audioName, out mBackAudioSource))
        {
            StartCoroutine(LoadAudioSource(audioName));
            return;
        }

        if (mBackAudioSource == null) return;

        mBackAudioSource.volume = 1;

        mBackAudioSource.Play();
    }

    /// <summary>
    /// Loads one named clip, caches its AudioSource and plays it for whichever request waits on it.
    /// Example: PlayBackAudio("bgm") with nothing cached sets mBackAudioName to "bgm" and starts
    /// this; the loaded object is renamed "bgm", matches and plays. Had PlayBackAudio("menu") run
    /// meanwhile, "bgm" would only be cached.
    /// </summary>
    public IEnumerator LoadAudioSource(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            yield break;
        }

        if (mLoadingAudio.Contains(audioName))
        {
            yield break;
        }

        mLoadingAudio.Add(audioName);

        List<string> pathList = AssetManager.instance.GetAllDependencies(audioName.ToLower());

        BatchAsset ba = AssetManager.instance.LoadBatchAsset(pathList, AssetPathType.Type_RunAssets, null, AssetType.Default);

        yield return StartCoroutine(ba.Wating());

        ba.LoadAll();

        RyAsset ra = ba.GetAsset(0);

        // Cleared before the checks below so a load that yields no usable prefab can be tried
        // again by a later play call.
        mLoadingAudio.Remove(audioName);

        // Takes the first asset in the batch's first bundle and expects it to be a GameObject
        // prefab.
        GameObject audioPrefab = ra.AssetBundle.LoadAsset(ra.AssetBundle.GetAllAssetNames()[0]) as GameObject;
       

        if (audioPrefab == null)
        {
            yield break;
        }

        GameObject audioObj = Instantiate(audioPrefab) as GameObject;

        if (audioObj == null)
        {
            yield break;
        }

        AudioSource audio = audioObj.GetComponent<AudioSource>();

        if (audio == null)
        {
            GameObject.Destroy(audioObj);
            yield break;
        }

        audioObj.name = audioName;
        audioObj.transform.parent = transform;

        mAudioList.Add(audioName, audio);

        if (mWaitPlayAudio.Contains(audio.name))
        {
            mWaitPlayAudio.Remove(audio.name);
            audio.Play();
        }

        if (string.Equals(audio.name, mSingleAudioName))
        {
            mSingleAudioSource = audio;

            if (!mSingleAudioSource.isPlaying)
            {
                mSingleAudioSource.Play();
            }
        }

        if (string.Equals(audio.name, mBackAudioName))
        {
            mBackAudioSource = audio;

            if (!mBackAudioSource.isPlaying)
            {
                mBackAudioSource.Play();
            }
        }
    }
}
