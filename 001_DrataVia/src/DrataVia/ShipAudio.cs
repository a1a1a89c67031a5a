/*
 * Plays a ship's looping ambient sound and its cannon shot sounds. Start routes the ambient source
 * to the mixer's Ambient group and every shot source to the Battle group, taking the first
 * matching group each time. PlayAmbient loops a random ship clip until Deinit stops and clears it.
 * PlayShot and PlaySupportShot each cycle round-robin through their own pool of sources, so a new
 * shot starts on the next source while earlier ones may still be playing.
 */
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;

namespace DrataVia
{
    public class ShipAudio : BaseBehaviour
    {
        [SerializeField] private AudioSource ambient;
        [SerializeField] private List<AudioSource> shots;
        [SerializeField] private List<AudioSource> supportShots;

        private int shotIndex;
        private int supportShotIndex;

        private void Start()
        {
            ambient.outputAudioMixerGroup = App.Mixer.FindMatchingGroups("Ambient")[0];
            foreach (var x in shots)
            {
                x.outputAudioMixerGroup = App.Mixer.FindMatchingGroups("Battle")[0];
            }
            foreach (var x in supportShots)
            {
                x.outputAudioMixerGroup = App.Mixer.FindMatchingGroups("Battle")[0];
            }
        }

        public void PlayAmbient()
        {
            ambient.loop = true;
            ambient.clip = App.ViewData.Audio.RandomShip();
            ambient.Play();
        }

        public void Deinit()
        {
            ambient.Stop();
            ambient.clip = null;
        }

        public void PlayShot()
        {
            // Pitch is drawn from 0.7 to 1.0 and rounded to one decimal, e.g. 0.83 becomes 0.8, so
            // shots vary over the four steps 0.7 to 1.0.
            shots[shotIndex].pitch = (float)Math.Round(Random.Range(0.7f, 1.0f), 1);
            shots[shotIndex].PlayOneShot(App.ViewData.Audio.RandomShot());
            shotIndex++;
            if (shotIndex >= shots.Count) shotIndex = 0;
        }

        public void PlaySupportShot()
        {
            supportShots[supportShotIndex].PlayOneShot(App.ViewData.Audio.RandomSupportShot());
            supportShotIndex++;
            if (supportShotIndex >= supportShots.Count) supportShotIndex = 0;
        }

    }


}
