// Stands in for the Unity engine's audio (AudioClip, AudioSource, AudioMixer): these hold their values and do nothing; nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Sound is not shipped: a clip is a blank placeholder that holds its length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer: a Master group and the groups under it, and the exposed parameters' values (held, not applied).</summary>
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public AudioMixer()
        {
            _groups.Add(new AudioMixerGroup { name = "Master", Path = "Master" });
        }

        /// <summary>Adds a group, as the mixer asset has it (under Master unless a parent is given).</summary>
        public AudioMixerGroup AddGroup(string name, AudioMixerGroup parent = null)
        {
            var group = new AudioMixerGroup { name = name, Path = (parent ?? _groups[0]).Path + "/" + name };
            _groups.Add(group);
            return group;
        }

        /// <summary>The groups whose path (Master/…/name) contains subPath, ignoring case.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _groups.Where(g => g.Path.IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string Path;
    }
}
