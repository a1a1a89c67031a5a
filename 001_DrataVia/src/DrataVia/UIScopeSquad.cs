/*
 * Shows one gun squad as a segment taking 1/total of a full turn. Init places and sizes the
 * segment from the squad's index among total squads, and UpdateSquad sets its fill and color from
 * the reloading and firing flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIScopeSquad : BaseUI
	{
		[SerializeField] private Image fill;

		[SerializeField] private Color ready = Color.green;
		[SerializeField] private Color fire = Color.red;
		[SerializeField] private Color load = Color.yellow;

		[SerializeField] private Image div0;
		[SerializeField] private Image div1;

		GunSquad squad;
		float maxAmount;

		const float DivAngle = 3f;

		#region BaseUI
		public override int PreSpawn
		{
			get
			{
				return 8;
			}
		}

		protected override void OnDespawn()
		{
			squad = null;
		}
		#endregion

		/// <summary>
		/// Example with total 4: step is -90, maxAmount is 0.25, and index 2 rotates to -180
		/// degrees. div1 sits at -87, its far edge moved back by DivAngle.
		/// </summary>
		public UIScopeSquad Init(GunSquad _squad, int index, int total)
		{
			squad = _squad;
			float step = -360f / total;
			maxAmount = 1f / total;

			transform.rotation = Quaternion.Euler(0, 0, index * step);

			fill.fillAmount = maxAmount;

			div0.fillAmount = 0.008333334f;//0.008333334 = 3 degrees
			div1.fillAmount = 0.008333334f;

			div0.transform.localRotation = Quaternion.Euler(0, 0, 0);
			div1.transform.localRotation = Quaternion.Euler(0, 0, step + DivAngle);
			Enable();
			return this;
		}

		/// <summary>
		/// While reloading, the fill grows with LoadProgress up to maxAmount; a progress of 0.5
		/// with four squads gives 0.125.
		/// </summary>
		public void UpdateSquad()
		{
			if (squad.IsReloading)
			{
				fill.fillAmount = maxAmount * squad.LoadProgress;
				fill.color = load;
			}
			else
			{
				fill.fillAmount = maxAmount;
				fill.color = squad.IsFiring ? fire : ready;
			}
		}
	}
}
