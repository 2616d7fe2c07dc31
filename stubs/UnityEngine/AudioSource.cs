// Stand-in for UnityEngine.AudioSource and AudioRolloffMode (Unity engine): keeps its clip, volume,
// mute and playing state; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }

        public void Play()
        {
            // isPlaying stays true until Pause or Stop, unlike Unity, where it turns false when
            // the clip ends.
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }
}
