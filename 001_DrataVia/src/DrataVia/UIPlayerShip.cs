/*
 * Player ship HUD with hull and sail bars, the ship name, the speed, a ship icon turned relative
 * to the camera, and reload indicators for each firing sector. OnSpawn collects the UIPlayerSquad
 * children under each boxSectors child, in child order. Init then pairs them by index with
 * weapon.Sectors and binds them to gun squads, and Deinit unbinds them. Update only runs its
 * rotation and squad refresh between Init and Deinit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIPlayerShip : BaseUI
    {
        [SerializeField]
        private UIPlayerHealth sails;

        [SerializeField]
        private UIPlayerHealth hulls;

        [SerializeField]
        private RectTransform boxShip;

        [SerializeField]
        private RectTransform boxSectors;


        [SerializeField]
        private Text textName;

        [SerializeField]
        private Text textSpeed;


        private float currentRot;
        private float desiredRot;

        private int speed = -1;

        /// <summary>
        /// The outer index follows the child order of boxSectors and must line up with
        /// weapon.Sectors.
        /// </summary>
        private List<List<UIPlayerSquad>> sectors = new List<List<UIPlayerSquad>>();
        /// <summary>
        /// Only the bound indicators, which are the ones Update refreshes every frame.
        /// </summary>
        private List<UIPlayerSquad> squads = new List<UIPlayerSquad>();

        private bool inited;

        private ShipWeaponMain weapon;

        protected override void OnSpawn()
        {
            // Every indicator is deinitialized at spawn, so slots that Init does not bind stay
            // hidden.
            for (int i = 0; i < boxSectors.childCount; i++)
            {
                List<UIPlayerSquad> sectorlist = new List<UIPlayerSquad>();
                boxSectors.GetChild(i).GetComponentsInChildren(sectorlist);
                for (int j = 0; j < sectorlist.Count; j++)
                {
                    sectorlist[j].Deinit();
                }
                sectors.Add(sectorlist);
            }

            Disable();
        }

        public void Init(string name, ShipWeaponMain _weapon, int maxHulls, int maxSails)
        {
            weapon = _weapon;
            textName.text = name;

            SetSpeed(0);
            SetRotation(0f);
            currentRot = 0;

            hulls.SetMax(maxHulls);
            sails.SetMax(maxSails);
            hulls.Set(maxHulls, 0);
            sails.Set(maxSails, 0);

            for (int i = 0; i < sectors.Count; i++)
            {
                for (int j = 0; j < sectors[i].Count; j++)
                {
                    // Slots beyond the weapon's squad count are skipped, e.g. 4 slots with 3
                    // squads leaves the fourth hidden.
                    if (j >= weapon.Sectors[i].Squads.Count)
                    {
                        continue;
                    }
                    this.sectors[i][j].Init(weapon.Sectors[i].Squads[j]);
                    squads.Add(this.sectors[i][j]);
                }
            }

            Enable();
            inited = true;
        }

        public void Deinit()
        {
            inited = false;
            Disable();
            weapon = null;
            for (int i = 0; i < squads.Count; i++)
            {
                squads[i].Deinit();
            }
            // Cleared so that the next Init does not bind the same indicators a second time.
            squads.Clear();
            SetSpeed(0);
            SetRotation(0f);
            currentRot = 0;
            hulls.Set(0, 0);
            sails.Set(0, 0);
        }

        public void SetHealth(int hulls, int restoreHulls, int sails, int restoreSails)
        {
            this.hulls.Set(hulls, restoreHulls);
            this.sails.Set(sails, restoreSails);
        }

        /// <summary>
        /// The initial -1 makes sure the first SetSpeed(0) from Init writes the text; repeated
        /// values skip the text update.
        /// </summary>
        public void SetSpeed(int speed)
        {
            if (this.speed == speed)
            {
                return;
            }
            this.speed = speed;
            textSpeed.text = this.speed.ToString();
        }

        public void SetRotation(float rotation)
        {
            this.desiredRot = rotation;
        }

        private void Update()
        {
            if (!inited)
            {
                return;
            }

            // Moves toward the target heading by a 2×deltaTime fraction per frame, taking the
            // short way around 360 degrees. The icon is then turned by camera yaw minus heading,
            // so it shows the heading relative to the view.
            currentRot = Mathf.LerpAngle(currentRot, desiredRot, 2f * Time.deltaTime);
            boxShip.rotation = Quaternion.Euler(0f, 0f, App.ShipCamera.CamSlot.transform.rotation.eulerAngles.y - currentRot);

            for (int i = 0; i < squads.Count; i++)
            {
                squads[i].UpdateSquad();
            }
        }
    }
}
