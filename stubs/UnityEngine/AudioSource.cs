// Stand-in for Unity's AudioSource: no sound; a source plays from Play until Stop.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public float volume { get; set; } = 1;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
