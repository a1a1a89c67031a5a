/*
 * Represents one firing arc of a ship. Init takes the arc's angles, width and activation time from
 * the ship's Dummy for the chosen broadside. AddGun groups the side's guns into GunSquads, after
 * which the sector drives reloads, per-update squad updates and readiness queries across those
 * squads. Init must run before anything that reads Data, and OnDespawn clears the references and
 * despawns every squad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace DrataVia
{
    public class WeaponSector : BaseObj
    {
        public Ship                Ship { get; private set; }
        public Broadside           Type { get; private set; }
        public FiringSector        Data { get; private set; }
        public double              Width => Data.Width;
        public int                 MinAngle => Data.StartAngle;
        public int                 MaxAngle => Data.EndAngle;
        public int                 Prepare => Data.ActivationTime;
        public List<GunSquad>      Squads => squads;

        private List<GunSquad> squads = new();

        /// <summary>
        /// Returns itself so it can be chained after spawning. Broadside.None or any unlisted value
        /// throws, leaving Ship and Type set but Data not assigned.
        /// </summary>
        public WeaponSector Init(Ship ship, Broadside type)
        {
            Ship = ship;
            Type = type;
            switch (type)
            {
                case Broadside.Front: Data = ship.Dummy.FiringSectors.Front; break;
                case Broadside.Back: Data  = ship.Dummy.FiringSectors.Back; break;
                case Broadside.Left: Data  = ship.Dummy.FiringSectors.Left; break;
                case Broadside.Right: Data = ship.Dummy.FiringSectors.Right; break;
                default: throw new Exception($"Unknown Sector Type \"{type}\"");
            }
            return this;
        }
        
        /// <summary>
        /// Returns the longest reload among the squads, or 0 when there are none. With the flag
        /// true it compares each squad's ReloadTime. With false it reads Main.Reload from each
        /// squad's ship, converted to float.
        /// </summary>
        public float GetMaximumReloadTime(bool withDischargeTime = true)
        {
            var maxTime = 0f;
            for (var i = 0; i < squads.Count; i++)
            {
                if (withDischargeTime)
                {
                    if (squads[i].ReloadTime > maxTime)
                        maxTime = squads[i].ReloadTime;
                }
                else
                {
                    if ((float)squads[i].Ship.Dummy.Main.Reload > maxTime)
                        maxTime = (float)squads[i].Ship.Dummy.Main.Reload;
                }
            }

            return maxTime;
        }
        
        /// <summary>
        /// Resets state so the pooled object can be reused. Broadside.None marks it as having no
        /// side.
        /// </summary>
        protected override void OnDespawn()
        {
            Ship = null;
            Type = Broadside.None;
            Data = null;
            foreach (var squad in squads)
                squad.Despawn();
            squads.Clear();
        }

        /// <summary>
        /// Only the last squad is filled, until it reports IsFull. A new squad is then spawned
        /// under this sector with the same ship and side, so guns added in sequence land in
        /// consecutive squads.
        /// </summary>
        public void AddGun(GunView gun)
        {
            GunSquad squad;
            if (squads.Count > 0 && !squads[squads.Count - 1].IsFull)
            {
                squad = squads[squads.Count - 1];
            }
            else
            {
                squad = Boot.Spawn<GunSquad>(transform).Init(Ship, Type);
                squads.Add(squad);
            }
            squad.AddGun(gun);
        }

        public void ReloadAllSquads()
        {
            for (int i = 0; i < Squads.Count; i++)
            {
                Squads[i].Reload();
            }
        }

        /// <summary>
        /// Both ends are inclusive. When StartAngle is not below EndAngle, the arc wraps around:
        /// with 300 to 60, angles 350 and 30 are inside and 180 is outside. Equal start and end
        /// accept every angle.
        /// </summary>
        public bool ContainsAngle(float angle)
        {
            if (Data.StartAngle < Data.EndAngle)
            {
                return angle >= Data.StartAngle && angle <= Data.EndAngle;
            }
            else
            {
                return angle >= Data.StartAngle || angle <= Data.EndAngle;
            }
        }

        public GunSquad FindReadySquad()
        {
            // Gives the first ready squad in list order, or null when none is ready.
            return squads.FirstOrDefault(a => a.IsReady);
        }

        public List<GunSquad> FindReadySquads()
        {
            // Builds a new list on each call, holding ready squads in list order.
            return squads.Where(a => a.IsReady).ToList();
        }

        public void UpdateSector()
        {
            for (int i = 0; i < Squads.Count; i++)
            {
                Squads[i].UpdateSquad();
            }
        }

        public bool IsTotallyReady()
        {
            // Also returns true when the sector has no squads.
            return squads.All(a => a.IsReady);
        }
    }
}
