/*
 * Main heavy weapon of a ship. Init creates four WeaponSectors, one for each Broadside 0 to 3, and
 * gives the heavy guns, sorted by Index, to the sectors their Sector values name. Each
 * UpdateWeapon call updates all sectors and finds the sector the aim point lies in. If that sector
 * differs from the current one, it switches, tells the ship and ends the call. Otherwise it works
 * out the state, reports any change and fires the ready squads while Shooting. ChangeBallType
 * reloads every sector, and Deinit despawns them.
 */
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;

namespace DrataVia
{
    public class ShipWeaponMain : BaseBehaviour
    {
        #region Properties

        public Ship Ship { get; private set; }

        public int MinDistance
        {
            get { return 5; }
        }

        public int MaxDistance
        {
            get
            {
                // Returns 0 when the ship, its Dummy or its Main data is missing, for example
                // after Deinit clears Ship.
                if (Ship != null && Ship.Dummy != null && Ship.Dummy.Main != null)
                {
                    return Ship.Dummy.Main.MaxRange;
                }
                else
                {
                    return 0;
                }
            }
        }

        public WeaponState State { get; private set; }

        public Broadside Sector { get; private set; }

        public WeaponSector CurrentSector { get; private set; }

        public List<WeaponSector> Sectors
        {
            get => sectors;
        }

        public CannonballType BallType { get; private set; }

        #endregion //Properties



        #region Private Fields

        private List<WeaponSector> sectors = new List<WeaponSector>();

        private float prepareTime;
        private float shootTime;

        private bool inited = false;
        
        #endregion //Private Fields

        #region Public Methods

        public void Init(Ship ship, Transform gunsAnchors)
        {
            Ship = ship;
            
            for (var i = 0; i < 4; i++)
            {
                sectors.Add(Boot.Spawn<WeaponSector>(transform).Init(Ship, (Broadside)(byte)i));
            }   // i < BroadsidesCount

            var gunsData = new List<GunView>();
            for (var i = 0; i < gunsAnchors.childCount; i++)
            {
                var anchor = gunsAnchors.GetChild(i);
                var info = anchor.name.ParseGunInfo();
                if (info.type == GunType.Heavy)
                {
                    gunsData.Add(info.SpawnShipGun(anchor));
                }
            }

            // Sorting by Index fixes the order in which each sector receives its guns, whatever
            // the order of the anchors in the hierarchy.
            gunsData.Sort((x, y) => x.Index.CompareTo(y.Index));

            for (var i = 0; i < gunsData.Count; i++)
            {
                // The gun's Sector, cast to int, must be 0 to 3 to match the list built above.
                sectors[(int)gunsData[i].Sector].AddGun(gunsData[i]); // index < BroadsidesCount 
            }


            prepareTime = 0;
            shootTime = 0;

            BallType = (CannonballType)1;

            inited = true;
            
            // Uses whatever Sector currently holds. If no sector has that Type, CurrentSector
            // stays null until UpdateWeapon looks it up again.
            CurrentSector = sectors.Find(a => a.Type == Sector);
        }

        public void Deinit()
        {
            inited = false;
            Ship = null;
            foreach (var sec in sectors)
            {
                sec.Despawn();
            }

            sectors.Clear();
        }

        public void UpdateWeapon(Vector3 targetPoint, bool tryFire)
        {
            for (var i = 0; i < sectors.Count; i++)
            {
                sectors[i].UpdateSector();
            }

            var newSector = CalcSector(targetPoint);
            // An aim point outside every arc keeps the current sector.
            if (newSector == Broadside.None)
            {
                newSector = Sector;
            }

            // A sector switch ends this call, so state and firing are handled on the next update.
            // prepareTime is set to the current time, so Prepare adds no waiting.
            if (Sector != newSector)
            {
                Sector = newSector;
                CurrentSector = sectors.Find(s => s.Type == Sector);

                prepareTime = Time.time + 0;
                Ship.SectorChanged();
                return;
            }
            else
            {
                // Recovers a CurrentSector that Init could not find.
                if (CurrentSector == null)
                {
                    CurrentSector = sectors.Find(a => a.Type == Sector);
                }
            }

            var newState = GetNewState(tryFire);
            // WeaponChangedState is called only on an actual transition.
            if (State != newState)
            {
                State = newState;
                Ship.WeaponChangedState();
            }

            if (State == WeaponState.Shooting)
            {
                Shoot(targetPoint);
            }
        }

        public void ChangeBallType(CannonballType type)
        {
            if (BallType == type)
            {
                return;
            }

            BallType = type;

            // A new ball type forces a reload of all squads in every sector.
            foreach (var sec in sectors)
            {
                sec.ReloadAllSquads();
            }
            
            // Cooldown bars are posted only for the local player's ship, one bar per sector.
            if (Ship.Player.IsSelf)
            {
                foreach (var sec in sectors)
                {
                    App.UI.Battle.AddCooldown(sec.Type, Time.time,
                        Time.time + sec.GetMaximumReloadTime(false));
                }
            }
        }
        #endregion //Public Methods

        #region Private Methods

        public WeaponSector WeaponSector
        {
            get
            {
                // Returns null when no side is selected or the state is not Ready, Shooting or
                // Loading, for example during Prepare.
                return Sector == Broadside.None ||
                       (State != WeaponState.Ready &&
                        State != WeaponState.Shooting &&
                        State != WeaponState.Loading)
                    ? null
                    : sectors.FirstOrDefault(a => a.Type == Sector);
            }
        }

        

        public Broadside CalcSector(Vector3 point)
        {
            // Works only in the XZ plane, so height differences do not change the sector. The bow,
            // the aim direction and the right vector go to Utils.Angle360, and the resulting angle
            // is matched against the sector arcs.
            var dir = (new Vector2(point.x, point.z) - new Vector2(transform.position.x, transform.position.z)).normalized;
            var angle = Utils.Angle360(
                new Vector2(transform.forward.x, transform.forward.z),
                dir,
                new Vector2(transform.right.x, transform.right.z));
            return GetSector(angle);
        }

        private WeaponState GetNewState(bool tryFire)
        {
            // The checks run in this order: Prepare, Shooting while shootTime lies ahead, Loading
            // when CurrentSector is missing or not fully ready, and then Ready or Shooting
            // depending on tryFire.
            if (prepareTime > Time.time)
            {
                return WeaponState.Prepare;
            }

            if (shootTime > Time.time)
            {
                return WeaponState.Shooting;
            }

            if (CurrentSector?.IsTotallyReady() != true)
            {
                return WeaponState.Loading;
            }
            if (!tryFire)
            {
                return WeaponState.Ready;
            }
            return WeaponState.Shooting;
        }

        private Broadside GetSector(float angle)
        {
            // The first sector in list order whose arc holds the angle wins. If no arc holds it,
            // the result is None.
            return sectors.FirstOrDefault(a => a.ContainsAngle(angle))?.Type ?? Broadside.None;
        }

        private void Shoot(Vector3 targetPoint)
        {
            // shootTime is set to now, so on the next update the state falls through to the
            // readiness checks again.
            shootTime = Time.time + 0;

            if (Ship.Player.IsSelf)
            {
                App.UI.Battle.AddCooldown(CurrentSector.Type, Time.time,
                    Time.time + CurrentSector.GetMaximumReloadTime(true));
            }
            
            // Every squad returned by FindReadySquads fires at the same point with the current
            // ball type.
            List<GunSquad> squad = CurrentSector.FindReadySquads();
                        
            for (var i = 0; i < squad.Count; i++)
            {
                squad[i].Fire(targetPoint, BallType);
            }

            // Raised once per Shoot call, with a null payload.
            App.EventsManager.Raise(EventLogic.Fire, new EventArgsGeneric<object[]>(null));
        }

        #endregion //Private Methods
    }// class
}//namespace
