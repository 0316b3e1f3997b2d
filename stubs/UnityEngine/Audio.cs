// Stand-in for the Unity 4 engine (UnityEngine): audio sources, clips and the listener; no sound is played, only state is kept.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        /// <summary>
        /// Plays nothing, unlike Unity's AudioSource.
        /// </summary>
        public void Play()
        {
        }

        public void PlayDelayed(float delay)
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }
}
