/*
 * Workshop screen for upgrading the player's current ship. On each show it loads that ship,
 * selects the toggle for the stored mode, subscribes to the toggle group and sub-panel events, and
 * refreshes. Refresh shows exactly one sub-panel for the mode: the part upgrade panel for hull,
 * sail and wheel, the cannons panel for cannon and falconet, or customization. Starting or
 * skipping an upgrade checks the price against player data, calls the backend with the mode's
 * string key, and records analytics on success. When money is short it offers the bank instead.
 * OnHide removes the same five handlers OnShow adds, so the two lists must stay in step.
 */
using System;
using Common.Models;
using Common.Models.Price;
using Common.Models.Results;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIWorkshop : BaseUICloseable
	{
		/// <summary>
		/// Defaults to Hull, the first enum member, so the first show opens the hull tab. The value
		/// is kept between shows.
		/// </summary>
		private Mode workshopMode;

		public UIShipInfo shipForUI => shipInfo;
		private UIShipInfo shipInfo = new UIShipInfo();
		
		public enum Mode
		{
			Hull,
			Sail,
			Wheel,
			Cannon,
			Falconet,
			Customization,
			Unknown
		};
		
		/// <summary>
		/// These three fields are overwritten from the CompassData of each cannon upgrade event in
		/// CompassEnable.
		/// </summary>
		[HideInInspector] 
		public bool cannonsOrFalconets = false;
		[HideInInspector] 
		public int cannonsState = 0;
		[HideInInspector]
		public int falconState;
		
		[SerializeField]
		private Button backButton;
		[SerializeField]
		private UIWorkshopModeToggleGroup modeToggleGroup;
		[SerializeField]
		private UIShipPartUpgrade shipPartUpgrade;
		[SerializeField]
		private UICannonsUpgrade cannonsUpgrade;
		[SerializeField]
		private UICustomization customization;
		[SerializeField]
		private Text shipNameText;
		[Header("Compass")]
		[SerializeField]
		private gotoscale compassAnimScriptPrefab;
		
		protected override void OnSpawn()
		{
			Debug.Log(name + " OnSpawn");
			// Child panels are initialised once per spawn. The toggle group's Init registers the
			// toggles that its Setup later looks up, so it must come before any show.
			modeToggleGroup.Init();
			shipPartUpgrade.Init();
			cannonsUpgrade.Init();
			customization.Init();
			App.UIManager.Bind(backButton, UIEnums.UIWorkshop_backbutton, OnBackButtonClick);
		}

		private void OnBackButtonClick()
		{
			App.UI.GoBack();
		}
		
		protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
		{
			if (!e.flag)
			{
				e.flag = true;
				App.UI.GoBack();
			}
		}

		protected override void OnShow()
		{
			// The ship is set first because both the part and cannon data lookups and the name
			// label read shipInfo.
			SetShip(App.Backend.CurrentShip);
			// The toggle is selected before ModeChanged is subscribed, so any event it raises is
			// not handled here. Refresh below draws the panel instead.
			modeToggleGroup.Setup(workshopMode);
			shipNameText.text = shipInfo.nameOfShip;
			modeToggleGroup.ModeChanged += OnModeChanged;
			shipPartUpgrade.PartUpgradeStart += OnPartUpgradeStart;
			shipPartUpgrade.PartUpgradeSkip += OnPartUpgradeSkip;
			shipPartUpgrade.PartUpgradeTimeEnd += OnPartUpgradeTimeEnd;
			cannonsUpgrade.CannonUpgradeEvent += OnCanonUpgradeEvent;
			Refresh();
		}

		private void OnCanonUpgradeEvent(object sender, CompassData data)
		{
			StartCoroutine(CompassEnable(sender, data));
		}

		public void SetShip(int shipId)
		{
			shipInfo.SetShipForUI(shipId);
		}
		
		private void OnPartUpgradeStart(object sender, EventArgsGeneric<MoneyPrice> args)
		{
			TryUpgradePart(workshopMode, args.Object1);
		}

		private void TryUpgradePart(Mode mode, MoneyPrice price)
		{
			// Upgrade cost is checked against player data before the backend call. On failure the
			// screen offers the bank for the same currency kind.
			MoneyPrice upgradePrice = price;
			if (upgradePrice.Check(App.Backend.PlayerData))
			{
				// The level is read before upgrading. Example: a hull at level 2 gives the path
				// "start_upgrade/<ship>/hull/2" while analytics records the target level 3.
				int lvl = GetPartData(workshopMode).PartLevelState.GetLevel(App.Backend.PlayerData);
				string path = string.Format("start_upgrade/{0}/{1}/{2}", shipInfo.nameOfShip, ModeToString(workshopMode), lvl);
				int upgradeLvl = lvl + 1;
				App.Backend.Actions.Ships.Upgrade.UpgradePart(App.Backend.PlayerData, shipInfo.shipID,
					ModeToString(workshopMode), result =>
					{
						if (result.Success)
						{
							AnalyticsData.ChangeMoney(path, "start_upgrade", upgradePrice, name);
							AnalyticsData.ShipUpgradeStart(shipInfo.nameOfShip, ModeToString(workshopMode), upgradeLvl);
							App.EventsManager.Raise(EventLogic.UpgradeShipPart);
						}
						// Refresh runs on both success and failure so the panel shows the
						// backend's current state.
						Refresh();
					});
			}
			else
			{
				// The balance is read as a nullable int at "money/<kind>", so a missing entry logs
				// as empty.
				Debug.Log($"{name} TryUpgradePart: not enough money! Required = {price.Value}, have = { App.Backend.PlayerData.Read<int?>($"money/{price.Kind}")}");
				App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"),
					Boot.Localization.Get("popup_nomoney_ref"),  () => App.UI.ShowBank(upgradePrice.Kind));
			}
		}
		
		private void OnPartUpgradeSkip(object sender, EventArgsGeneric<MoneyPrice> args)
		{
			TrySkipUpgradePart(workshopMode, args.Object1);
		}

		private void TrySkipUpgradePart(Mode mode, MoneyPrice price)
		{
			// The skip path uses the same backend UpgradePart call as the start path. It differs
			// only in the analytics label, the raised event, and logging an error on failure.
			MoneyPrice skipUpgradePrice = price;
			if (skipUpgradePrice.Check(App.Backend.PlayerData))
			{
				int lvl = GetPartData(workshopMode).PartLevelState.GetLevel(App.Backend.PlayerData);
				string path = string.Format("skip_upgrade/{0}/{1}/{2}", shipInfo.nameOfShip,
					ModeToString(workshopMode), lvl);
				App.Backend.Actions.Ships.Upgrade.UpgradePart(App.Backend.PlayerData, shipInfo.shipID,
					ModeToString(workshopMode), result =>
					{
						if (result.Success)
						{
							AnalyticsData.ChangeMoney(path, "skip_upgrade", skipUpgradePrice, name);
							App.EventsManager.Raise(EventLogic.SkipUpgradeShipPart);
						}
						else
						{
							Debug.LogError(
								$"{name} TrySkipUpgradePart FAILED: reason = {result.Message}, skipUpgradePrice.Value = {skipUpgradePrice.Value}");
						}

						Refresh();
					});
			}
			else
			{
				Debug.Log($"{name} TrySkipUpgradePart: not enough money! Required = {price.Value}, have = { App.Backend.PlayerData.Read<int?>($"money/{price.Kind}")}");
				App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"),
					Boot.Localization.Get("popup_nomoney_ref"), () => App.UI.ShowBank(skipUpgradePrice.Kind));
			}
		}
		
		/// <summary>
		/// A finished upgrade timer only needs a redraw of the current panel.
		/// </summary>
		private void OnPartUpgradeTimeEnd(object sender, EventArgs e)
		{
			Refresh();
		}
		
		protected override void OnHide()
		{
			customization.Hide();
			modeToggleGroup.ModeChanged -= OnModeChanged;
			shipPartUpgrade.PartUpgradeStart -= OnPartUpgradeStart;
			shipPartUpgrade.PartUpgradeSkip -= OnPartUpgradeSkip;
			shipPartUpgrade.PartUpgradeTimeEnd -= OnPartUpgradeTimeEnd;
			cannonsUpgrade.CannonUpgradeEvent -= OnCanonUpgradeEvent;
		}

		private void OnModeChanged(object sender, Mode newMode)
		{
			SetOpenState(newMode);
		}

		/// <summary>
		/// Selecting the mode already shown does nothing, which avoids a redundant Refresh.
		/// </summary>
		private void SetOpenState(Mode newMode)
		{
			if (workshopMode != newMode)
			{
				workshopMode = newMode;
				Refresh();
			}
		}
		
		/// <summary>
		/// For callers outside the screen: unlike SetOpenState, this also moves the toggle
		/// selection so it matches the new mode.
		/// </summary>
		public void ForceOpenState(Mode newMode)
		{
			if (workshopMode != newMode)
			{
				workshopMode = newMode;
				modeToggleGroup.Setup(workshopMode);
				Refresh();
			}
		}
		
		public void ForceRefresh(string part)
		{
			Refresh();
		}

		private void Refresh()
		{
			// Refresh is ignored while hidden; OnShow calls it again, so a mode change made while
			// hidden shows up on the next show.
			if (!Showed)
			{
				return;
			}
			// All sub-panels are hidden first, so switching modes never leaves two visible.
			shipPartUpgrade.gameObject.SetActive(false);
			cannonsUpgrade.gameObject.SetActive(false);
			customization.Hide();
			switch (workshopMode)
			{
				case Mode.Hull:
				case Mode.Sail:
				case Mode.Wheel:
					shipPartUpgrade.gameObject.SetActive(true);
					shipPartUpgrade.Setup(GetPartData(workshopMode));
					break;
				case Mode.Cannon:
				case Mode.Falconet:
					cannonsUpgrade.gameObject.SetActive(true);
					cannonsUpgrade.Setup(shipInfo, GetCannonData(workshopMode));
					break;
				case Mode.Customization:
					customization.Show();
					break;
				default:
					// Only Mode.Unknown or an out-of-range value gets here.
					throw new System.ComponentModel.InvalidEnumArgumentException("Unknown state!");
			}
		}
		
		private UIShipPartUpgradeData GetPartData(Mode mode)
		{
			// For cannon, falconet and customization the returned data keeps its default fields;
			// only an out-of-range mode throws.
			UIShipPartUpgradeData newData = new UIShipPartUpgradeData();
			switch (mode)
			{
				case Mode.Hull:
					newData.PartStatNameLocKey = "work_shop_strength";
					// Player state and static ship config are both indexed by the same shipID. The
					// state gives the current level and the config gives all levels.
					newData.PartLevelState = App.Backend.PlayerData.Player.Ships[shipInfo.shipID].Hull;
					newData.PartLevelsData = App.Backend.Ships[shipInfo.shipID].Hull.Levels;
					break;
				case Mode.Sail:
					newData.PartStatNameLocKey = "work_shop_speed";
					newData.PartLevelState = App.Backend.PlayerData.Player.Ships[shipInfo.shipID].Sail;
					newData.PartLevelsData = App.Backend.Ships[shipInfo.shipID].Sail.Levels;
					break;
				case Mode.Wheel:
					newData.PartStatNameLocKey = "ship_stats_turn";
					newData.PartLevelState = App.Backend.PlayerData.Player.Ships[shipInfo.shipID].Handweel;
					newData.PartLevelsData = App.Backend.Ships[shipInfo.shipID].Handweel.Levels;
					break;
				case Mode.Cannon:
				case Mode.Falconet:	
				case Mode.Customization:
					break;
				default:
					throw new System.ArgumentOutOfRangeException("mode", mode, null);
			}
			return newData;
		}
		
		/// <summary>
		/// Builds fresh data on every read from current backend state.
		/// </summary>
		public UICannonsUpgradeData GetCurrentCannonData => GetCannonData(workshopMode);
		
		private UICannonsUpgradeData GetCannonData(Mode mode)
		{
			UICannonsUpgradeData newData = new UICannonsUpgradeData();
			switch (mode)
			{
				case Mode.Cannon:
					newData.MountState = App.Backend.PlayerData.Player.Ships[shipInfo.shipID].Main;
					newData.MainData = App.Backend.Ships[shipInfo.shipID].Main;
					break;
				case Mode.Falconet:
					newData.MountState = App.Backend.PlayerData.Player.Ships[shipInfo.shipID].Support;
					newData.SupportData = App.Backend.Ships[shipInfo.shipID].Support;
					break;
				case Mode.Hull:
					break;
				case Mode.Sail:
					break;
				case Mode.Wheel:
					break;
				case Mode.Customization:
					break;
				default:
					throw new System.ArgumentOutOfRangeException("mode", mode, null);
			}
			return newData;
		}

		/// <summary>
		/// These keys go to the backend upgrade call and to analytics. Wheel maps to "handweel" to
		/// match the backend's part naming, and Unknown maps to an empty string.
		/// </summary>
		private static string ModeToString(Mode mode)
		{
			switch (mode)
			{
				case Mode.Hull: return "hull";
				case Mode.Sail: return "sail";
				case Mode.Wheel: return "handweel";
				case Mode.Cannon: return "cannon";
				case Mode.Falconet: return "falconet";
				case Mode.Customization: return "customization";
				case Mode.Unknown: 
				default: return string.Empty;
			}
		}

		private IEnumerator CompassEnable(object sender, CompassData compassData)
		{
			cannonsOrFalconets = compassData.cannonsOrFalconets;
			cannonsState = compassData.cannonsState;
			falconState = compassData.falconState;
			
			// The compass is created under this screen's parent, not under the screen itself.
			var gameObject = compassAnimScriptPrefab.gameObject.InstanceForUI(this.transform.parent);
			gameObject.SetActive(true);
			var script = gameObject.GetComponentInChildren<CompassAnimScript>();
			// The chance is rounded to one decimal before being shown. For example, 0.46 becomes
			// 0.5.
			var rate = Math.Round(compassData.chance, 1);
			script.chanceRate = (float)rate;
			script.modeUpgrade = compassData.mode;
			script.costToDisplay.text = compassData.cost;
			
			// All setup happens in the first frame; the wait only delays the end of the coroutine.
			yield return new WaitForSeconds(1.5f);
		}
	}
}
