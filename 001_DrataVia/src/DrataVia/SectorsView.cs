/*
 * Owns the sector views of one weapon and keeps the view for the weapon's current broadside
 * showing the weapon state. Init spawns one SectorView per weapon sector, keyed by broadside type.
 * OnSectorChanged selects the current view and hides the others, and OnWeaponStateChanged sets its
 * material and visibility. Trigger events from the views set the on-target flag, which re-runs the
 * state update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia 
{
	public class SectorsView : BaseObj
	{
		private ShipWeaponMain _weapon;

		private Dictionary<Broadside, SectorView> sectors = new Dictionary<Broadside, SectorView>();

		private SectorView sector;

		/// <summary>
		/// Setting this always re-runs OnWeaponStateChanged, so the material follows the flag at
		/// once.
		/// </summary>
		public bool OnTarget
		{
			set
			{
				onTarget = value;
				OnWeaponStateChanged();
			}
		}

		private bool inited = false;
		private bool onTarget = false;

		private const float time = 0.1f;
		private double timer;
		
		public SectorsView Init (ShipWeaponMain weapon)
		{
			_weapon =  weapon;

			for (int i = 0; i < _weapon.Sectors.Count; i++)
			{
				var sector = _weapon.Sectors[i];
				this.sector = Boot.Spawn<SectorView>(_weapon.transform);
				this.sector.Init(Mathf.FloorToInt(_weapon.MinDistance),  Mathf.CeilToInt(_weapon.MaxDistance), sector.MinAngle,  sector.MaxAngle, (int)sector.Width, _weapon.Ship.Player.Team);
				this.sector.OnCollisionExit += Sector_OnCollisionExit;
				this.sector.OnCollisionStay += Sector_OnCollisionStay;
				sectors[sector.Type] = this.sector;
			}

			// This runs OnWeaponStateChanged on sector, which at this point is the last view
			// spawned, so the weapon needs at least one sector.
			OnTarget = false;

			Enable();

			inited = true;


			OnSectorChanged();

			return this;
		}

		void Sector_OnCollisionStay(Collider obj)
		{
			var ship = obj.gameObject.GetComponent<Ship>();
			if (ship != null && ship.NotDead && ship.IsEnemyToSelf)
			{
				// This is set again on every physics step while a living enemy ship stays inside a
				// sector's trigger.
				OnTarget = true;
			}
		}

		void Sector_OnCollisionExit(Collider obj)
		{
			var ship = obj.gameObject.GetComponent<Ship>();
			if (ship != null && ship.IsEnemyToSelf)
			{
				// Any enemy leaving clears the flag, even if another enemy stays inside; the next
				// stay event from one still inside sets it again.
				OnTarget = false;
			}
		}

		public SectorsView Deinit()
		{
			inited = false;
			
			Disable();

			foreach (var i in sectors)
			{
				i.Value.OnCollisionExit -= Sector_OnCollisionExit;
				i.Value.OnCollisionStay -= Sector_OnCollisionStay;
				i.Value.Despawn();
			}
			
			sectors.Clear();

			onTarget = false;
			
			_weapon = null;

			return null;
		}

		public void OnSectorChanged()
		{

			// With Broadside.None the current sector stays as it is. Otherwise the weapon's sector
			// must be a key in sectors, or the indexer throws KeyNotFoundException.
			if (_weapon.Sector != Broadside.None)
			{
				onTarget = false;
				foreach (var s in sectors)
				{
					// Compares by reference against the view stored for the weapon's current
					// broadside. Only that view escapes being disabled, and its visibility is left
					// to OnWeaponStateChanged.
					if (s.Value == sectors[_weapon.Sector])
					{
						sector = s.Value;
					}
					else
					{
						s.Value.SetEnabled(false);
					}
				}
			}


			OnWeaponStateChanged();
		}

		public void OnWeaponStateChanged()
		{
			var enabled = false;
			switch (_weapon.State) {
				case WeaponState.Prepare:
				case WeaponState.Ready: {
					enabled = true;
					if (onTarget)
					{
						sector.SetOnTarget();
					}
					else
					{
						sector.SetReady();
					}
				}
				break;
				
				case WeaponState.Shooting:
				case WeaponState.Loading: {
					enabled = true;
					sector.SetLoading();
					break;
				}
				case WeaponState.Unknown:
				case WeaponState.NoSector:
					break;
				default: throw new UnityException("Unknown Weapon State " + _weapon.State);
			}

			sector.SetEnabled(enabled);

		}
	}
}
