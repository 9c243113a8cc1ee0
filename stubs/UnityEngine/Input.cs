// Stand-in for Unity's Input and audio: no keyboard (GetKeyDown is always false), sound is silent.
namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32, A = 97, B = 98, C = 99, F = 102, G = 103,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F11 = 292,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        /// <summary>Clips are silent and zero long: only a looping source keeps playing.</summary>
        public bool isPlaying { get { return playing && loop; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
