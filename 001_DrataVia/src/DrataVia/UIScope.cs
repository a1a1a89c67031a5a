/*
 * Shows one UIScopeSquad per gun squad of the current WeaponSector under sectors. The set is
 * rebuilt only when the sector changes, and each squad is refreshed on every UpdateScope call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
	public class UIScope : BaseUI
	{
		private List<UIScopeSquad> squads = new List<UIScopeSquad>();
		[SerializeField] private Transform sectors;
		WeaponSector sector;

		protected override void OnSpawn()
		{
			sectors.gameObject.SetActive(false);
			Boot.PreSpawn<UIScopeSquad>();
		}

		protected override void OnDespawn()
		{
			Boot.UnSpawn<UIScopeSquad>();
		}

		private UIScopeSquad SpawnSquad(GunSquad squad, int index, int total)
		{
			return Boot.Spawn<UIScopeSquad>(sectors).Init(squad, index, total);
		}

		/// <summary>
		/// Passing null despawns all squads and hides sectors. Passing the same sector again skips
		/// the rebuild and only refreshes the fills.
		/// </summary>
		public void UpdateScope(WeaponSector ws)
		{
			if (sector != ws)
			{
				for (int i = 0; i < squads.Count; i++)
				{
					squads[i].Despawn();
				}
				squads.Clear();
				sector = ws;
				sectors.gameObject.SetActive(sector != null);
				if (sector != null)
				{
					for (int i = 0; i < sector.Squads.Count; i++)
					{
						squads.Add(SpawnSquad(sector.Squads[i], i, sector.Squads.Count));
					}
				}
			}
			for (int i = 0; i < squads.Count; i++)
			{
				squads[i].UpdateSquad();
			}
		}
	}
}
