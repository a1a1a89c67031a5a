/*
 * Shows a hit-direction marker. Each Damage call restarts the attached Animation from the start
 * and rotates the pivot to the given angle in degrees around Z. OnEnable sets the image's alpha to
 * 0, so the marker stays invisible until damage triggers the animation.
 */
using Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIDamageDirection : BaseUI {
        [SerializeField] private Transform pivot;
        [SerializeField] private Image image;

        private Animation anim;
        private RectTransform rcTransform;
       

        private void Awake() {
            anim = GetComponent<Animation>();
            rcTransform = pivot.GetComponent<RectTransform>();
        }

        private void OnEnable() {
            image.color = new Color(255, 255, 255, 0);
        }

        public void Damage(float angle) {
            anim.Stop();
            anim.Play();
            rcTransform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }
}
