// Stand-in for Unity (not the engine): sound. A clip is a name and a length (no samples); a source
// plays for the clip's length in real time unless it loops, and AudioListener.pause holds it.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        float time;

        public void Play()
        {
            isPlaying = clip != null;
            time = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal override void EngineUpdate()
        {
            if (isPlaying && !AudioListener.pause)
            {
                time += Engine.FrameTime * pitch;
                if (time >= clip.length && !loop)
                {
                    Stop();
                }
            }
        }
    }
}
