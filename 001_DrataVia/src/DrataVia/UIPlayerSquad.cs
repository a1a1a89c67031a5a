/*
 * Shows the state of one gun squad: a full red fill while firing, a yellow fill at LoadProgress
 * while reloading, and a full green fill when ready. UIPlayerShip binds it with Init, unbinds it
 * with Deinit and calls UpdateSquad every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIPlayerSquad : BaseUIBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Color firing = Color.red;
        [SerializeField]
        private Color loading = Color.yellow;
        [SerializeField]
        private Color ready = Color.green;

        private GunSquad squad;
        private bool inited = false;

        public void Init(GunSquad squad)
        {
            this.squad = squad;
            Enable();
            inited = true;
        }

        public void Deinit()
        {
            inited = false;
            Disable();
            squad = null;
        }

        public void UpdateSquad()
        {
            // Unbound indicators keep their last look, and squad is null then.
            if (!inited)
            {
                return;
            }
            // Firing is checked before reloading, so a squad flagged as both shows as firing.
            if (squad.IsFiring)
            {
                image.fillAmount = 1;
                image.color = firing;
                return;
            }
            if (squad.IsReloading)
            {
                image.fillAmount = squad.LoadProgress;
                image.color = loading;
                return;
            }
            image.fillAmount = 1;
            image.color = ready;
        }
    }
}
