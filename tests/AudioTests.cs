/*
 * Tests AudioManager on a fresh engine whose manifest lists four bundles, each holding one prefab
 * with an AudioSource. Each test gets the manager through Audio(), which steps one frame so that
 * its Start has run. It then asks for a sound and steps a few frames so the asynchronous bundle
 * load completes. Source then finds the result among the manager's children by name. The checks
 * cover one cached child per clip, the single and background channels, muting by enableAudio or a
 * saved voice preference, Clear, and retrying after a failed load.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AudioTests : EngineTest
{
    /// <summary>
    /// Registers and writes the four bundles, then steps Manager so the manifest has loaded before
    /// any test asks for audio.
    /// </summary>
    public AudioTests()
    {
        Manifest("data", "a", "b", "bgm", "bgm2");
        foreach (string name in new[] { "a", "b", "bgm", "bgm2" })
        {
            Write("data/" + name, "prefab " + name + "_prefab AudioSource");
        }
        Manager();
    }

    /// <summary>
    /// AudioManager after its Start has read PlayerPrefs.
    /// </summary>
    static AudioManager Audio()
    {
        AudioManager audio = AudioManager.instance;
        Engine.Step();
        return audio;
    }

    /// <summary>
    /// Returns the AudioSource on the first child of the manager whose name matches, or null when
    /// there is none; the tests use null to show that nothing was loaded.
    /// </summary>
    static AudioSource Source(string name)
    {
        Transform t = AudioManager.instance.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).name == name)
            {
                return t.GetChild(i).GetComponent<AudioSource>();
            }
        }
        return null;
    }

    [Fact]
    public void PlayAudioLoadsTheClipOnceAndPlaysTheCachedSource()
    {
        AudioManager audio = Audio();
        // The empty request comes first; the single-child count below shows that it added no
        // source.
        audio.PlayAudio("");
        audio.PlayAudio("A");
        // The load is asynchronous, so no child exists until the engine steps.
        Assert.Null(Source("A"));
        Engine.Step(3);

        AudioSource a = Source("A");
        Assert.True(a.isPlaying);
        Assert.Equal(1, audio.transform.childCount);
        // Stopping and asking again replays the same source without adding a child, so the clip is
        // cached after its first load.
        a.Stop();
        audio.PlayAudio("A");
        Assert.True(a.isPlaying);
        Assert.Equal(1, audio.transform.childCount);
    }

    [Fact]
    public void PlaySingleAudioPlaysOneClipAtATime()
    {
        AudioManager audio = Audio();
        audio.PlaySingleAudio("a");
        Engine.Step(3);
        AudioSource a = Source("a");
        Assert.True(a.isPlaying);
        // A repeat request for the clip already playing leaves it playing. A request for another
        // clip stops the current one before the new one has even loaded.
        audio.PlaySingleAudio("a");
        Assert.True(a.isPlaying);
        audio.PlaySingleAudio("b");
        Assert.False(a.isPlaying);
        Engine.Step(3);
        Assert.True(Source("b").isPlaying);
        // An empty name stops the current single clip.
        audio.PlaySingleAudio("");
        Assert.False(Source("b").isPlaying);
    }

    [Fact]
    public void PlayBackAudioLeavesThePlayingTrackAndReplacesAnother()
    {
        AudioManager audio = Audio();
        audio.PlayBackAudio("bgm");
        Engine.Step(3);
        AudioSource bgm = Source("bgm");
        Assert.True(bgm.isPlaying);
        // The changed volume shows whether the next request touches the source; it stays 0.5, so
        // asking for the track already playing leaves it alone.
        bgm.volume = 0.5f;
        audio.PlayBackAudio("bgm");
        Assert.Equal(0.5f, bgm.volume);
        audio.PlayBackAudio("bgm2");
        Engine.Step(3);
        Assert.False(bgm.isPlaying);
        Assert.True(Source("bgm2").isPlaying);
        // A stopped, silent background track that is asked for again is restarted at volume 1.
        Source("bgm2").Stop();
        Source("bgm2").volume = 0;
        audio.PlayBackAudio("bgm2");
        Assert.Equal(1, Source("bgm2").volume);
    }

    [Fact]
    public void MutingStopsSingleAndBackgroundAndUnmutingResumesTheBackground()
    {
        AudioManager audio = Audio();
        audio.PlayBackAudio("bgm");
        audio.PlaySingleAudio("a");
        Engine.Step(3);
        // Turning enableAudio off stops both channels, and PlayAudio afterwards loads nothing.
        audio.enableAudio = false;
        audio.PlayAudio("b");
        Engine.Step(3);

        Assert.False(Source("bgm").isPlaying);
        Assert.False(Source("a").isPlaying);
        Assert.Null(Source("b"));
        // Turning it back on resumes only the background track; the single clip stays stopped.
        audio.enableAudio = true;
        Assert.True(Source("bgm").isPlaying);
        Assert.False(Source("a").isPlaying);
    }

    [Fact]
    public void AVoiceSettingMutesFromStart()
    {
        // The preferences file is written before Audio() steps Start, which reads voice=1 and
        // starts muted.
        File.WriteAllText(Path.Combine(Persistent, "PlayerPrefs.txt"), "voice=1\n");
        AudioManager audio = Audio();
        audio.PlayAudio("a");
        Engine.Step(3);

        Assert.False(audio.enableAudio);
        Assert.Null(Source("a"));
    }

    [Fact]
    public void ClearDestroysEverySourceSoTheNextPlayLoadsAgain()
    {
        AudioManager audio = Audio();
        audio.PlayAudio("a");
        Engine.Step(3);
        AudioSource a = Source("a");
        // Unity's overloaded == reports a destroyed object as null, hence Assert.True(a == null)
        // rather than Assert.Null.
        audio.Clear();

        Assert.True(a == null);
        Assert.Equal(0, audio.transform.childCount);
        audio.PlayAudio("a");
        Engine.Step(3);
        Assert.True(Source("a").isPlaying);
    }

    [Fact]
    public void ASingleAndABackgroundRequestWhileLoadingShareTheClip()
    {
        AudioManager audio = Audio();
        // Both channels ask for bgm before it has loaded; the single child afterwards shows they
        // share one load and one source.
        audio.PlaySingleAudio("bgm");
        audio.PlayBackAudio("bgm");
        Engine.Step(3);

        Assert.Equal(1, audio.transform.childCount);
        Assert.True(Source("bgm").isPlaying);
        // The mute round trip shows the shared source counts as background and resumes.
        audio.enableAudio = false;
        audio.enableAudio = true;
        Assert.True(Source("bgm").isPlaying);
    }

    [Fact]
    public void AFailedLoadCanBeAskedAgain()
    {
        AudioManager audio = Audio();
        // No bundle named late exists yet, so the load fails even after 25 frames; writing it
        // afterwards and asking again succeeds, so a failure is not remembered.
        audio.PlayAudio("late");
        Engine.Step(25);
        Assert.Null(Source("late"));
        Write("data/late", "prefab late AudioSource");
        audio.PlayAudio("late");
        Engine.Step(3);

        Assert.True(Source("late").isPlaying);
    }
}
