/*
 * Plays an assigned audio clip as an effect through the audio manager, skipping when none is set.
 */
using UnityEngine;

namespace DrataVia
{
    public class UISoundHolder : MonoBehaviour
    {

        [SerializeField]
        private AudioClip _clip;

        private void Play()
        {
            if (_clip) App.AudioManager.PlayFx(_clip);
        }
    }
}
