/*
 * Shows a pooled floating damage number, with 12 instances pre-spawned. Init places it at the
 * screen projection of a world point, colors it for a hull hit or any other part, and starts a
 * fade to clear over lifetime seconds. Update reprojects that world point each frame so the label
 * follows the camera, while the text drifts up by speed units per second from its anchor. After
 * lifetime seconds it disables and despawns itself. Deinit ends it early and returns null so
 * callers can clear their reference in one assignment.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia
{
    public class UIDamageHitText : BaseUI {

        [SerializeField] private Text dmgText;
        [SerializeField] private Color colorHullHit = Color.red;
        [SerializeField] private Color colorSailsHit = Color.blue;
        [SerializeField] private float speed = 100f;

        private float lifetime = 1.5f;
        private bool isVisible;
        private float timer;

        private Vector3 stablePos;

        public override int PreSpawn => 12;

        public UIDamageHitText Init(string dmg, Vector3 pos, Ship ship, PartType type) {
            Enable();
            stablePos = pos;
            Vector3 dmgTextPos = Boot.UnityCamera.WorldToScreen(pos);
            transform.position = dmgTextPos;
            dmgText.transform.localPosition = Vector3.zero;
            dmgText.text = dmg;
            // Every PartType other than Hull, not only sails, gets the sails color.
            dmgText.color = type == PartType.Hull ? colorHullHit : colorSailsHit;
            // Resets the renderer to opaque white so the cross-fade on a reused instance starts
            // from full visibility.
            dmgText.canvasRenderer.SetColor(Color.white);
            dmgText.CrossFadeColor(Color.clear, lifetime, false, true);

            isVisible = true;

            return this;
        }

        public UIDamageHitText Deinit() {
            dmgText.text = string.Empty;
            isVisible = false;
            Disable();
            Despawn();
            return null;
        }
        
        private void Update() {
            if (isVisible == false) {
                return;
            }

            timer += Time.deltaTime;
            transform.position = Boot.UnityCamera.WorldToScreen(stablePos);
            dmgText.transform.localPosition += new Vector3(0f, Time.deltaTime * speed, 0f);

            if (timer > lifetime) {
                Disable();
                isVisible = false;
                timer = 0f;
                Despawn();
            }
        }
    }

}
