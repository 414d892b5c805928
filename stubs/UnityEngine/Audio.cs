// Stand-in for Unity's AudioClip, AudioSource and AudioMixer: nothing is heard, what is played is recorded (not Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        // Stand-in: every clip played, by PlayOneShot or Play, in order.
        public List<AudioClip> played { get; } = new();

        public void PlayOneShot(AudioClip clip) { if (clip) played.Add(clip); }
        public void Play()
        {
            isPlaying = clip;
            if (clip) played.Add(clip);
        }
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
