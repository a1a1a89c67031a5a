/*
 * Plays short one-shot sound effects from a pooled set of AudioSources under one persistent
 * GameObject, routed to the mixer's "UI" group. A clip name is tracked while the clip plays, so
 * the same clip cannot overlap itself. Sound and music volumes are stored in Settings as 0–1
 * values and pushed to the mixer in decibels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using System.Collections;

namespace DrataVia
{
    public class AudioManager : IAudioManager
    {
        /// <summary>
        /// Names of the clips now playing; the value is unused and only the key acts as a lock.
        /// </summary>
        Dictionary<string, int> _currPlaying = new Dictionary<string, int>();
        Queue<AudioSource> _free = new Queue<AudioSource>();

        private const int CACHED = 5;

        private AudioMixerGroup _mixerGroup;
        private AudioMixer _mixer;
        private GameObject _audioSourceHolder;

        readonly ICoroutine _coroutine;

        public AudioManager(ICoroutine coroutine)
        {
            _coroutine = coroutine;
            // The mixer must be set before any GetAudioSource call, because new sources look up
            // their mixer group on it.
            _mixer = App.Mixer;

            _audioSourceHolder = new GameObject("Audio");
            // Keeps pooled sources alive across scene loads.
            GameObject.DontDestroyOnLoad(_audioSourceHolder);
            

            for (int i = 0; i < CACHED; i++)
            {
                GetAudioSource();
            }

            // Pushes the saved volumes into the mixer at startup.
            SetCurrentSoundVolume();
            SetCurrentMusicVolume();
        }

        public void PlayFx(string name)
        {
            // Resources.Load gives null for a missing path, and PlayFx then ignores it.
            AudioClip clip = Resources.Load<AudioClip>(name);
            PlayFx(clip);
        }

        public void PlayFx(AudioClip clip)
        {
            // A second request for a clip that is already playing is dropped, not queued.
            if (clip && !_currPlaying.ContainsKey(clip.name))
            {
                _currPlaying.Add(clip.name, 0);
                _coroutine.StartCoroutine(PlayFXCoroutine(clip));
            }
        }

        IEnumerator PlayFXCoroutine(AudioClip clip)
        {
            var source = GetAudioSource();

            source.clip = clip;
            source.Play();

            // Holds the source for the clip's full length before returning it to the pool.
            yield return new WaitForSeconds(clip.length);

            _currPlaying.Remove(clip.name);
            source.clip = null;
            _free.Enqueue(source);
        }

        private AudioSource GetAudioSource()
        {
            // The pool grows on demand, adding a source whenever none is free.
            if(_free.Count == 0)
            {
                var newAudioSource = _audioSourceHolder.AddComponent<AudioSource>();
                if (_mixerGroup == null)
                {
                    // Takes the first group matching "UI" and caches it for later sources.
                    _mixerGroup = _mixer.FindMatchingGroups("UI")[0];
                }
                newAudioSource.outputAudioMixerGroup = _mixerGroup;
                _free.Enqueue(newAudioSource);
            }

            return _free.Dequeue();
        }

        public float SoundVolume
        {
            get {return Mathf.Clamp01(Settings.Inst.SoundVolume.Float);}
        }

        public float MusicVolume
        {
            get { return Mathf.Clamp01(Settings.Inst.MusicVolume.Float); }
        }

        public void SetSoundVolume(float vol)
        {
            vol = Mathf.Clamp01(vol);

            Settings.Inst.SoundVolume.SetFloat(vol);

            // Mixer exposed parameters take decibels, so the linear 0–1 value is converted first.
            _mixer.SetFloat("SoundVol", Utils.SoundLinearToDecibel(vol));
        }

        public void SetMusicVolume(float vol)
        {
            vol = Mathf.Clamp01(vol);

            Settings.Inst.MusicVolume.SetFloat(vol);

            _mixer.SetFloat("MusicVol", Utils.SoundLinearToDecibel(vol));
        }

        /// <summary>
        /// Re-applies the stored value, clamping it and writing it back to both Settings and the
        /// mixer.
        /// </summary>
        public void SetCurrentSoundVolume()
        {
            SetSoundVolume(SoundVolume);
        }

        public void SetCurrentMusicVolume()
        {
            SetMusicVolume(MusicVolume);
        }
    }
}
