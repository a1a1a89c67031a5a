/*
 * Audio contract exposing sound and music volumes as read-only, changed through the setters, plus
 * effect playback by name or by clip.
 */
using UnityEngine;

namespace DrataVia {
    public interface IAudioManager {
        float SoundVolume { get;}
        float MusicVolume { get;}
        
        void PlayFx(string name);
        void PlayFx(AudioClip clip);
        void SetSoundVolume(float value);
        void SetMusicVolume(float value);
        void SetCurrentSoundVolume();
        void SetCurrentMusicVolume();
    }
}
