/*
 * Base for loadable maps that owns the background music. OnLoad moves the map's AudioSource onto
 * the camera, loops it and picks a random clip; OnUnload hands the source back and unloads skins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace DrataVia
{
    public class MapBase : Map
    {
        [SerializeField]
        private Transform camSlot = null;

        [SerializeField]
        private AudioSource music = null;

        [SerializeField]
        private List<AudioClip> musics = null;

        [SerializeField]
        private bool playAutomatically = false;

        public Transform CamSlot => camSlot;


        protected override void OnLoad()
        {
            music.Stop();
            // Parented to the camera with its local pose kept, so the source moves with the
            // camera.
            music.transform.SetParent(Boot.UnityCamera.transform, false);
            music.loop = true;
            if (musics.Count > 0)
            {
                music.clip = musics.RandomElement();
                // With an empty list no clip is set and nothing is scheduled.
                StartCoroutine(PlayDelayedSound());
            }

        }

        IEnumerator PlayDelayedSound()
        {
            yield return new WaitForSeconds(1f);
            // After one second the clip plays only if playAutomatically is set; otherwise it waits
            // for PlayMusic.
            if (playAutomatically)
                music.Play();
        }

        public void PlayMusic()
        {
            music.Play();
        }

        protected override void OnUnload()
        {
            // Moved back under the map so it goes away with the map instead of staying on the
            // camera.
            music.transform.SetParent(transform, false);
            music.clip = null;
            music.Stop();
            App.ViewData.UnloadSkins();
        }
    }
}
