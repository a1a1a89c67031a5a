/*
 * Shows one menu ship at a time. ViewShip releases any previous view, spawns the ship into its
 * slot, aims the menu camera and applies the flag and sails the backend holds for it.
 */
using UnityEngine;

namespace DrataVia
{
	public class MapMenu : MapBase
	{
		[SerializeField] private Transform shipSlot;
		[SerializeField] private Transform foamSlot;

		private bool isFirstTime = true;
		private int viewedShip = -1;
		private ShipMenuView view;

		// UNITY

		protected override void OnLoad()
		{
			// Resetting the flag means the first ship viewed after each load passes true to
			// SetTarget.
			isFirstTime = true;
			base.OnLoad();
		}

		protected override void OnUnload()
		{
			base.OnUnload();
			DeinitView();
		}

		// MENU LOGIC

		private void DeinitView()
		{
			// Deinit's return value is stored back into view.
			if (view != null) view = view.Deinit();
			viewedShip = -1;
		}

		public void ViewShip(int id)
		{
			DeinitView();

			view = App.ViewData.SpawnMenuShip(id, shipSlot);
			viewedShip = id;
			view.transform.localPosition += view.pivotOffset;
			view.SetFoamParent(foamSlot);

			// move camera
			App.MenuCamera.SetTarget(view.camFrontDist, view.shipHeightMax, isFirstTime);
			isFirstTime = false;

			// setting properties
			SetShipFlag(BackendEx.GetShipFlag(id));
			SetShipSails(BackendEx.GetShipSkin(id));
		}

		/// <summary>
		/// This needs a live view, so ViewShip must have run first.
		/// </summary>
		public void SetShipFlag(FlagType flag)
		{
			view.SetFlag(flag);
		}

		public void SetShipSails(SailsSkinType skin)
		{
			view.SetSailsSkin(skin);
		}
	}
}
