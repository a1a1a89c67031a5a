/*
 * Owns every UI panel of the game, parented under two transforms, and decides which panels are
 * visible from a single UIState value. Init shows only the splash. LoadBattle, LateLoadBattle,
 * LoadMenu and LateLoadMenu then create the panels through Boot. UpdateState touches panels from
 * all four, and LateLoadMenu calls Battle.Initialize, so LoadBattle must come before LateLoadMenu
 * and all four must run before the first SetState. Show methods either move to a new state through
 * SetState, which recomputes every panel and raises StateChanged, or toggle one popup directly;
 * the next SetState closes such a popup again.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Warship.Models.State;
using static Warship.Models.State.Player;
using Warship.Models.State.Resources;
using Warship.Rest.Contracts.Common;
using Warship;

namespace DrataVia
{
	public class UIRoot : BaseUIBehaviour
	{
		[SerializeField] private UIRotate rotate;
		/// <summary>
		/// Serialized parents: content holds most created panels, while topContent holds Wait,
		/// ChestView, FeedbackWindow, MaintenanceWindow, TutorialWindow, NewLevel and
		/// ShipBuyedPopup.
		/// </summary>
		[SerializeField] private Transform content;
		[SerializeField] private Transform topContent;

		public Transform Content { get { return content; } }
		public Transform TopContent { get { return topContent; } }

		public UIRotate Rotate { get { return rotate; } }
		[SerializeField] private UISplash splash;

		public UISplash Splash { get { return splash; } }
		/// <summary>
		/// Properties with private setters stay null until the load method that creates them has
		/// run; SetWait and OpenFeedbackWindow use ?. so they do nothing before then.
		/// </summary>
		public UIMainMenu MainMenu { get; private set; }
		public UIMainHeader MainHeader { get; private set; }
		public UIMoney UIMoney { get; private set; }
		public UIMoneyMain UIMoneyMain { get; private set; }
		public UIDailyPanel DailyPanel { get; private set; }
		public UISocialPopup SocialPopup { get; private set; }
		public UIPopUpBuyShipSuccess ShipBuyedPopup { get; private set; }
		public UIMoneyExchangePopup MoneyExchangePopup { get; private set; }
		public UIOffer Offer { get; private set; }

		[SerializeField] private UIDialogWindow _dialogWindow;

		public UIDialogWindow DialogWindow { get { return _dialogWindow; } }

		[SerializeField] private UILogin login;
		[SerializeField] private UIDisconnect disconnect;
		[SerializeField] private UINewVersion newVersion;

		public UILogin Login { get { return login; } }
		public UIDisconnect Disconnect { get { return disconnect; } }
		public UINewVersion NewVersion { get { return newVersion; } }

		public UIChooseShip UIChooseShip { get; private set; }
		public UIWorkshop Workshop { get; private set; }
		public UIShipStats ShipStats { get; private set; }
		public UIShipYardStats ShipYardStats { get; private set; }
		public NewUIShipYard NewUiShipYard { get; private set; }
		public UIWorkshopShop WorkshopShop { get; private set; }
		public UIShipViewFromShipYard ShipViewFromShipYard { get; private set; }
		public UIShipStatsShipView ShipStatsShipView { get; private set; }
		public UIBank Bank { get; private set; }
		public UINewLevel NewLevel { get; private set; }

		[SerializeField] public GameObject pirateHook;
		/// <summary>
		/// Created in LateLoadMenu, opened only through ShowSettingsMenu and hidden again by every
		/// state change.
		/// </summary>
		UISettingsMenu settingsMenu;
		private UICheats cheats;

		public bool PauseMoneyUpdate;

		public UIPlayerStats PlayerStats { get; private set; }

		public UISettingsBattle SettingsBattle { get; private set; }

		/// <summary>
		/// Assigns Unknown straight to State, so no panel changes and StateChanged is not raised.
		/// It does reopen the guards in TryShowBattle, ShowChooseShip, ShowBank and CanSetMenu,
		/// which compare against the current State.
		/// </summary>
		public void ResetState()
		{
			State = UIState.Unknown;
		}

		public UIMaintenanceWindow MaintenanceWindow { get; private set; }

		public UIRatings Ratings { get; private set; }
		public UIIndicators Indicators { get; private set; }
		public UIZoom Zoom { get; private set; }
		public UISpectator Spectator { get; private set; }
		public UIBattle Battle { get; private set; }
		public UIFragReward FragReward { get; private set; }
		public UIKillIndicator KillIndicator { get; private set; }
		public UIScope Scope { get; private set; }
		public UIMatch Match { get; private set; }
		public UIMiniMap MiniMap { get; private set; }
		public UIHullSails HullSails { get; private set; }
		public UIWaitTutor WaitTutor { get; private set; }
		public UIStatus Status { get; private set; }
		public UITableBattle TableBattle { get; private set; }
		public UISkipDeath SkipDeath { get; private set; }
		public UIDeath Death { get; private set; }
		public UIReward Reward { get; private set; }
		public UITableReward TableReward { get; private set; }
		public UITable Table { get; private set; }
		public UIRateGame RateGame { get; private set; }
		public UIRateStars RateStars { get; private set; }
		public UIWait Wait { get; private set; }
		public UIChestView ChestView { get; private set; }
		public UIDamageDirection DamageDirection { get; private set; }
		public UISelectAccountProgress SelectAccountProgress { get; private set; }
		public UIPlayerHeader PlayerHeader { get; private set; }
		public MessageContoller MessageContoller { get; private set; }
		public UITutorial TutorialWindow { get; private set; }
		public UIFeedback FeedbackWindow { get; private set; }

		public UIAdditionalReward AdditionalReward { get; private set; }
		public UICorsairOffer CorsairOffer { get; private set; }

		public UIPopUpPremium PremiumPopup { get; private set; }
		public CorsairTakeGold CorsairTakeGoldPopup { get; private set; }
		public CorsairBuyPopUp CorsairBuyPopup { get; private set; }

		/// <summary>
		/// Prepares the splash before any panel exists. It enables this root and the rotate helper,
		/// activates both parents, shows the splash at zero progress and hides the login,
		/// disconnect and new-version screens. It then hands callback to Boot.WaitFrames with one
		/// frame.
		/// </summary>
		public void Init(Action callback)
		{
			Enable();

			Rotate.Enable();

			content.gameObject.SetActive(true);
			topContent.gameObject.SetActive(true);

			// Assigned directly instead of through SetState, because UpdateState would call into
			// panels that the load methods have not created yet.
			State = UIState.SplashLoading;

			Splash.SetShow(true);
			Splash.SetLoadingProgress(0f);

			Login.Disable();
			Disconnect.Hide();
			NewVersion.Disable();

			Boot.WaitFrames(1, callback);
		}

		/// <summary>
		/// Creates the battle HUD under content, plus the feedback and maintenance windows under
		/// topContent; these are the panels UpdateState switches in the battle states.
		/// </summary>
		public void LoadBattle()
		{
			Indicators = Boot.Create<UIIndicators>(content);
			Zoom = Boot.Create<UIZoom>(content);
			Spectator = Boot.Create<UISpectator>(content);
			Battle = Boot.Create<UIBattle>(content);
			FragReward = Boot.Create<UIFragReward>(content);
			KillIndicator = Boot.Spawn<UIKillIndicator>(content);
			DamageDirection = Boot.Create<UIDamageDirection>(content);
			Scope = Boot.Create<UIScope>(content);
			Match = Boot.Create<UIMatch>(content);
			MiniMap = Boot.Create<UIMiniMap>(content);
			HullSails = Boot.Create<UIHullSails>(content);
			Status = Boot.Create<UIStatus>(content);
			TableBattle = Boot.Create<UITableBattle>(content);
			TableReward = Boot.Create<UITableReward>(content);
			SkipDeath = Boot.Create<UISkipDeath>(content);
			Death = Boot.Create<UIDeath>(content);
			Table = Boot.Create<UITable>(content);
			SelectAccountProgress = Boot.Create<UISelectAccountProgress>(content);
			// Calls Boot.PreSpawn for UIMiniShip, the type that SpawnMiniShip later spawns.
			Boot.PreSpawn<UIMiniShip>();

			FeedbackWindow = Boot.Spawn<UIFeedback>(topContent);

			MaintenanceWindow = Boot.Create<UIMaintenanceWindow>(topContent);
		}

		public void LateLoadBattle()
		{
			Reward = Boot.Spawn<UIReward>(content);
			TutorialWindow = Boot.Create<UITutorial>(TopContent);
			NewLevel = Boot.Create<UINewLevel>(TopContent);
		}

		/// <summary>
		/// Creates the menu panels. It calls Battle.Initialize, so LoadBattle must already have set
		/// Battle, and it hides MainHeader's cheats button only after MainHeader is created above.
		/// </summary>
		public void LateLoadMenu()
		{
			MainMenu = Boot.Spawn<UIMainMenu>(content);
			PlayerHeader = Boot.Spawn<UIPlayerHeader>(content);
			ShipStats = Boot.Spawn<UIShipStats>(content);
			Workshop = Boot.Spawn<UIWorkshop>(content);
			UIMoney = Boot.Spawn<UIMoney>(content);
			UIMoneyMain = Boot.Spawn<UIMoneyMain>(content);
			MainHeader = Boot.Create<UIMainHeader>(content);
			NewUiShipYard = Boot.Spawn<NewUIShipYard>(content);
			WorkshopShop = Boot.Spawn<UIWorkshopShop>(content);
			ShipYardStats = Boot.Spawn<UIShipYardStats>(content);
			PlayerStats = Boot.Create<UIPlayerStats>(content);
			DailyPanel = Boot.Spawn<UIDailyPanel>(content);
			MoneyExchangePopup = Boot.Spawn<UIMoneyExchangePopup>(content);
			ShipBuyedPopup = Boot.Spawn<UIPopUpBuyShipSuccess>(TopContent);
			Ratings = Boot.Spawn<UIRatings>(content);
			RateGame = Boot.Create<UIRateGame>(content);
			RateStars = Boot.Create<UIRateStars>(content);
			Offer = Boot.Spawn<UIOffer>(content);
			settingsMenu = Boot.Spawn<UISettingsMenu>(content);
			UIChooseShip = Boot.Spawn<UIChooseShip>(content);
			SettingsBattle = Boot.Create<UISettingsBattle>(content);
			Battle.Initialize();
			CorsairOffer = Boot.Spawn<UICorsairOffer>(content);
			SocialPopup = Boot.Create<UISocialPopup>(content);

			PremiumPopup = Boot.Create<UIPopUpPremium>(Content);
			CorsairTakeGoldPopup = Boot.Create<CorsairTakeGold>(Content);
			CorsairBuyPopup = Boot.Create<CorsairBuyPopUp>(Content);
			MainHeader.CheatsButton.gameObject.SetActive(false);
		}

		public void LoadMenu()
		{
			ChestView = Boot.Create<UIChestView>(topContent);
			ShipViewFromShipYard = Boot.Create<UIShipViewFromShipYard>(content);
			ShipStatsShipView =  Boot.Create<UIShipStatsShipView>(content);
			Bank = Boot.Create<UIBank>(content);
			WaitTutor = Boot.Create<UIWaitTutor>(content);
			AdditionalReward = Boot.Create<UIAdditionalReward>(content);

			MessageContoller = new MessageContoller();
			Wait = Boot.Create<UIWait>(topContent);

			Boot.PreSpawn<UIChestContentPrfb>();
			Boot.PreSpawn<UIChestContentPreviewPrfb>();
			Boot.PreSpawn<UIAdditionalSalesItem>();
		}

		public UIMiniShip SpawnMiniShip(Transform parent)
		{
			return Boot.Spawn<UIMiniShip>(parent);
		}

		/// <summary>
		/// True for every state except Main, including Unknown after ResetState and both splash
		/// states.
		/// </summary>
		public bool CanSetMenu()
		{
			return State != UIState.Main;
		}

		/// <summary>
		/// GameModes matches none of the checks in UpdateState, so moving to it hides every
		/// state-driven panel and disables PlayerHeader.
		/// </summary>
		public enum UIState
		{
			Unknown,
			SplashLoading,
			SplashWaitUser,
			Main,
			Workshop,
			ShipYard,
			Harbor,
			Bank,
			WaitTutor,
			Battle,
			ShipSinking,
			Death,
			Spectator,
			Reward,
			TableReward,
			ShipViewFromShipYard,
			ShipStatsShipView,
			GameModes,
			HarborShipViewFromShipYard,
			ChooseShipInBattle,
			AdditionalReward,
			NewShipYard,
			WorkshopShop,
		}

		public UIState State
		{
			get { return _state; }
			// The setter only skips equal assignments and notifies nobody. Only SetState raises
			// StateChanged, so direct writes in ResetState, Init and ShowSplashLoading leave
			// listeners and panels unchanged.
			private set
			{
				if (_state != value)
				{
					_state = value;
				}
			}
		}

		public void ShowAdditionalReward()
		{
			SetState(UIState.AdditionalReward);
		}

		public event EventHandler<EventArgsGeneric<UIState>> StateChanged;
		private UIState _state;

		/// <summary>
		/// Runs UpdateState and raises StateChanged even when newState equals the current state,
		/// since the setter's check guards only the assignment. Calling ShowMainMenu twice
		/// therefore re-hides every popup and raises the event twice.
		/// </summary>
		void SetState(UIState newState)
		{
			Debug.LogFormat("<b>UIRoot SetState: newState = {0}, oldState = {1}</b>", newState,_state);
			State = newState;
			UpdateState();
			StateChanged.SafeRaise(this, new EventArgsGeneric<UIState>(_state));
		}

		/// <summary>
		/// Recomputes every panel from State alone, ignoring the previous state. Indicators, Match
		/// and MiniMap stay visible through Battle, Spectator, Death and ShipSinking, while Battle,
		/// DamageDirection, FragReward, KillIndicator, Scope and HullSails show only in Battle. For
		/// example, ShowDeath keeps the map and indicators, hides the battle controls and shows
		/// Death.
		/// </summary>
		private void UpdateState()
		{
			Splash.SetShow(State == UIState.SplashLoading || State == UIState.SplashWaitUser);
			// Forced hidden on each state change; OpenFeedbackWindow is the path here that shows
			// it between changes.
			FeedbackWindow.SetShow(false);
			UIChooseShip.SetShow(State == UIState.ChooseShipInBattle);
			Indicators.SetShow(State == UIState.Battle ||
				State == UIState.Spectator ||
				State == UIState.Death ||
				State == UIState.ShipSinking);
			Match.SetShow(State == UIState.Battle ||
				State == UIState.Spectator ||
				State == UIState.Death ||
				State == UIState.ShipSinking);
			Spectator.SetShow(State == UIState.Spectator);
			Battle.SetShow(State == UIState.Battle);
			DamageDirection.SetShow(State == UIState.Battle);
			FragReward.SetShow(State == UIState.Battle);
			KillIndicator.SetShow(State == UIState.Battle);
			Scope.SetShow(State == UIState.Battle);
			HullSails.SetShow(State == UIState.Battle);
			MiniMap.SetShow(State == UIState.Battle ||
				State == UIState.Spectator ||
				State == UIState.Death ||
				State == UIState.ShipSinking);
			Death.SetShow(State == UIState.Death);
			Reward.SetShow(State == UIState.Reward);
			AdditionalReward.SetShow(State == UIState.AdditionalReward);
			SkipDeath.SetShow(State == UIState.ShipSinking);
			TableReward.SetShow(State == UIState.TableReward);
			// Table is shared: the TableReward state shows it, and ShowTableBattle and
			// HideTableBattle toggle it together with TableBattle outside the state machine.
			Table.SetShow(State == UIState.TableReward);
			Status.SetShow(false);

			SettingsBattle.SetShow(false);
			Zoom.SetShow(false);
			TableBattle.SetShow(false);
			// PlayerHeader and ShipStatsShipView are switched with SetEnabled rather than SetShow.
			PlayerHeader.SetEnabled(State == UIState.Main
				|| State == UIState.Workshop
				|| State == UIState.Harbor
				|| State == UIState.HarborShipViewFromShipYard
				|| State == UIState.ShipYard
				|| State == UIState.ShipViewFromShipYard);
			ShipViewFromShipYard.SetShow(State == UIState.ShipViewFromShipYard);
			ShipStatsShipView.SetEnabled(State == UIState.ShipViewFromShipYard);
			MainMenu.SetShow(State == UIState.Main);
			MainHeader.SetShow(State == UIState.Main
				|| State == UIState.Workshop
				|| State == UIState.Harbor
				|| State == UIState.HarborShipViewFromShipYard);
			// UIMoneyMain and UIMoney cover disjoint states, Main, Workshop, Harbor and
			// HarborShipViewFromShipYard versus Bank, ShipYard and ShipViewFromShipYard, so at
			// most one money bar is shown.
			UIMoneyMain.SetShow(
				State == UIState.Main
				|| State == UIState.Workshop
				|| State == UIState.Harbor
				|| State == UIState.HarborShipViewFromShipYard);

			UIMoney.SetShow(State == UIState.Bank ||
				State == UIState.ShipYard ||
				State == UIState.ShipViewFromShipYard);
			ShipStats.SetShow(
				State == UIState.Harbor || State == UIState.HarborShipViewFromShipYard);
			Bank.SetShow(State == UIState.Bank);
			Workshop.SetShow(State == UIState.Workshop);
			NewUiShipYard.SetShow(State == UIState.NewShipYard);
			WorkshopShop.SetShow(State == UIState.WorkshopShop);
			ShipYardStats.SetShow(State == UIState.ShipYard);
			WaitTutor.SetShow(State == UIState.WaitTutor);
			// The popups from here on are opened by direct Show methods and closed on every state
			// change, so none of them stays open across a SetState call.
			NewLevel.SetShow(false);
			settingsMenu.SetShow(false);
			DailyPanel.SetShow(false);
			SocialPopup.SetShow(false);
			PlayerStats.SetShow(false);
			MoneyExchangePopup.SetShow(false);
			Ratings.SetShow(false);
			RateGame.SetShow(false);
			RateStars.SetShow(false);
			Wait.SetShow(false);
			Offer.SetShow(false);
			CorsairOffer.SetShow(false);
		}

		public void ShowMainMenu()
		{
			Debug.Log("RootUI: Show Main Menu");
			SetState(UIState.Main);
		}

		public void ShowShipViewFromShipYard(bool fromMainMenu)
		{
			// The flag is written before SetState, so it is already set when UpdateState shows
			// ShipViewFromShipYard.
			App.UI.ShipViewFromShipYard.weCameFromMainMenu = fromMainMenu;
			SetState(UIState.ShipViewFromShipYard);
		}

		/// <summary>
		/// The HarborShipViewFromShipYard state does not show the ShipViewFromShipYard panel in
		/// UpdateState. Instead it shows the harbor set (ShipStats, MainHeader, UIMoneyMain,
		/// PlayerHeader), while still setting the same flag.
		/// </summary>
		public void ShowHarborShipViewFromShipYard(bool fromMainMenu)
		{
			App.UI.ShipViewFromShipYard.weCameFromMainMenu = fromMainMenu;
			SetState(UIState.HarborShipViewFromShipYard);
		}

		public void ShowHarbor()
		{
			SetState(UIState.Harbor);
		}

		public void ShowShipSinking()
		{
			SetState(UIState.ShipSinking);
		}

		public void ShowSpectator()
		{
			SetState(UIState.Spectator);
		}

		public void ShowTableReward(bool firstTime = false)
		{
			// SetFirstTime runs before the state change, so TableReward already has the flag when
			// UpdateState shows it.
			TableReward.SetFirstTime(firstTime);
			SetState(UIState.TableReward);
		}

		#region Wait Tutor
		public void ShowWaitTutor()
		{
			SetState(UIState.WaitTutor);
		}
		#endregion

		/// <summary>
		/// Shows RateGame without changing State, so the next SetState hides it again;
		/// ShowRateStars behaves the same way.
		/// </summary>
		public void ShowRateGame()
		{
			RateGame.SetShow(true);
		}

		public void ShowRateStars()
		{
			RateStars.SetShow(true);
		}

		public void ShowNewShipYard()
		{
			SetState(UIState.NewShipYard);
		}

		public void ShowNewWorkshopShop()
		{
			SetState(UIState.WorkshopShop);
		}

		public void ShowMoneyExchangePopup(int fullTargetValue,
			ExchangePriceType priceSource = ExchangePriceType.Point,
			ExchangePriceType priceTarget = ExchangePriceType.Gold, 
			UnityAction<bool> callback = null)
		{
			// Shows the popup, then initializes it. By default the source is Point and the target
			// is Gold, and callback may stay null.
			MoneyExchangePopup.SetShow(true);
			MoneyExchangePopup.Init(fullTargetValue, priceSource, priceTarget, callback);
		}

		public void ShowReward()
		{
			Debug.LogError("REWARD OK. If you see two same messages - its bug with disappeared ship in bay");
			SetState(UIState.Reward);
		}

		public void ShowGameModes()
		{
			SetState(UIState.GameModes);
		}

		/// <summary>
		/// Guarded so a repeated call while already in Battle does not rerun UpdateState or raise
		/// StateChanged; ShowChooseShip and ShowBank use the same pattern.
		/// </summary>
		public void TryShowBattle()
		{
			if (NotStateBattle)
			{
				SetState(UIState.Battle);
			}
		}

		public void ShowChooseShip()
		{
			if (State != UIState.ChooseShipInBattle)
			{
				SetState(UIState.ChooseShipInBattle);
			}
		}

		private bool NotStateReward { get { return IsStateReward == false; } }
		private bool IsStateReward { get { return State == UIState.Reward; } }

		private bool NotStateBattle { get { return IsStateBattle == false; } }
		private bool IsStateBattle { get { return State == UIState.Battle; } }

		/// <summary>
		/// Shows both tables without a state change, so the next SetState hides them.
		/// </summary>
		public void ShowTableBattle()
		{
			TableBattle.SetShow(true);
			Table.SetShow(true);
		}

		public void HideTableBattle()
		{
			TableBattle.SetShow(false);
			Table.SetShow(false);
		}

		public void OpenFeedbackWindow(string from = "")
		{
			// The null-conditional calls make this a no-op before LoadBattle has created
			// FeedbackWindow.
			FeedbackWindow?.SetSource(from);
			FeedbackWindow?.Show();
		}

		public void ShowNewVersion()
		{
			newVersion.Enable();
		}

		public void ShowWorkshop()
		{
			SetState(UIState.Workshop);
		}

		#region Splash Loading
		/// <summary>
		/// Writes State directly: the splash is shown and set to loading, but other panels keep
		/// their visibility and StateChanged is not raised.
		/// </summary>
		public void ShowSplashLoading(bool toBattle = false)
		{
			State = UIState.SplashLoading;

			Splash.SetShow(true, toBattle);
			Splash.SetLoading();
		}

		/// <summary>
		/// Leaves State unchanged; only the splash is updated.
		/// </summary>
		public void ShowSplashLoadingComplete(bool toBattle = false)
		{
			Splash.SetShow(true, toBattle);
			Splash.SetLoadingComplete();
		}
		#endregion

		public void ShowDeath()
		{
			SetState(UIState.Death);
		}

		private NewLevelData newLevelData;

		/// <summary>
		/// Stores a single pending level-up. A second call before TryShowNewLevel overwrites it, so
		/// reaching level 5 and then 6 shows only level 6's values.
		/// </summary>
		public void OnNewLevel(int level, int gold, int silver, int point)
		{
			newLevelData = new NewLevelData
			{
				level = level,
				gold = gold,
				silver = silver,
				point = point
			};
		}

		public bool IsNewLevel()
		{
			return newLevelData != null;
		}

		/// <summary>
		/// Does nothing without pending data. Otherwise it subscribes a one-shot Closed handler,
		/// reports the player's current money to analytics and copies the pending values into
		/// NewLevel. It clears the pending data before Show, so a repeated call cannot show the
		/// same level twice.
		/// </summary>
		public void TryShowNewLevel()
		{
			if (!IsNewLevel())
				return;

			// tmp is declared before the lambda so the handler can unsubscribe itself; after
			// NewLevel closes once, it raises EventLogic.NewLevel and is removed.
			EventHandler tmp = null;
			tmp = delegate
			{
				App.UI.NewLevel.Closed -= tmp;
				App.EventsManager.Raise(EventLogic.NewLevel);
			};
			App.UI.NewLevel.Closed += tmp;
			Money c = App.Backend.PlayerData.Player.Money;
			AnalyticsData.NewLevel(c.Gold, c.Silver, c.Point);
			NewLevel.SetValues(newLevelData.level, newLevelData.gold, newLevelData.silver, newLevelData.point);
			newLevelData = null;
			NewLevel.Show();
		}

		public void ShowDaily(bool parametr)
		{
			// While the tutorial is active, both showing and hiding the daily panel are ignored.
			if (App.TutorialHandler.IsActive)
				return;
			DailyPanel.SetShow(parametr);
		}

		public void ShowOffer()
		{
			// Ignored until App.purchaserInitSuccess is set; ShowStartingScreens subscribes to
			// PurchaserInitSuccess to try again later.
			if (!App.purchaserInitSuccess)
			{
				return;
			}

			Offer.SetShow(true);
		}

		public void HideOffer()
		{
			Offer.SetShow(false);
		}

		public void ShowMoralePopUp()
		{
		}

		public void HideMoralePopUp()
		{
		}

		public void ShowSocialPopup()
		{
			SocialPopup.SetShow(true);
		}

		public void HideSocialPopup()
		{
			SocialPopup.SetShow(false);
		}

		public void ShowProfile()
		{
			PlayerStats.SetShow(true);
		}

		public void HideProfile()
		{
			PlayerStats.SetShow(false);
		}

		public void ShowRatings()
		{
			Ratings.SetShow(true);
		}
		public void HideRatings()
		{
			Ratings.SetShow(false);
		}

		public void ShowSettingsBattle()
		{
			SettingsBattle.Show();
		}

		public void ShowSettingsMenu()
		{
			settingsMenu.Show();
		}

		public void GoBack()
		{
			ShowMainMenu();
		}

		public void ShowBank(string category)
		{
			// Every ShowBank overload calls ChangeModelBackToCurrentID first. The state change is
			// guarded so an open bank is not reset, but SetCategory still runs, which lets a
			// caller switch category while the bank stays open.
			UIExtensions.ChangeModelBackToCurrentID();
			if (State != UIState.Bank)
			{
				SetState(UIState.Bank);
			}
			Bank.SetCategory(category);
		}

		public void ShowBank(UIBank.BankMode category)
		{
			UIExtensions.ChangeModelBackToCurrentID();
			if (State != UIState.Bank)
			{
				SetState(UIState.Bank);
			}
			Bank.SetCategory(category);
		}

		public void ShowBank()
		{
			UIExtensions.ChangeModelBackToCurrentID();
			if (State != UIState.Bank)
			{
				SetState(UIState.Bank);
			}
		}

		public void SetZoom(bool enabled)
		{
			Zoom.SetShow(enabled);
		}

		#region WAIT
		public void SetWait(bool enabled)
		{
			// Wait is created in LoadMenu; before that, ?. makes both show and hide no-ops.
			Wait?.SetShow(enabled);
		}

		public void ShowWait()
		{
			SetWait(true);
		}

		public void HideWait()
		{
			SetWait(false);
		}
		#endregion

		private void OnSecondTick(int second)
		 {
		 }

		public void ShowDisconnect(bool isShow)
		{
			// In Battle, every call hides the disconnect screen, even with isShow true; outside
			// Battle the screen follows isShow.
			if (isShow && State != UIState.Battle)
			{
				Disconnect.SetShow(isShow);
			}
			else
			{
				disconnect.SetShow(false);
			}
		}

		public void ShowShipBuyedPopup(int shipid, string spareParts = null, string wood = null)
		{
			// The popup is shown before Init passes it the ship id and the optional strings.
			ShipBuyedPopup.Show();
			ShipBuyedPopup.Init(shipid, spareParts, wood);
		}

		private bool startingScreensShowed = false;

		/// <summary>
		/// Runs once per UIRoot; the flag is set before any check, so it is not retried even when
		/// nothing was shown. The daily panel takes priority: with RequirementCounter above zero
		/// and DaysCounter below 28 it opens and offers are skipped. Otherwise offers open only
		/// outside the tutorial, at once if the purchaser is ready or else from a
		/// PurchaserInitSuccess handler.
		/// </summary>
		public void ShowStartingScreens()
		{
			if (startingScreensShowed)
			{
				return;
			}
			startingScreensShowed = true;
			if (App.Backend.DailyGifts.RequirementCounter.GetValue(App.Backend.PlayerData) > 0 
				&& App.Backend.DailyGifts.DaysCounter.GetValue(App.Backend.PlayerData) < 28)
			{
				App.UI.ShowDaily(true);
				return;
			}

			if (BackendEx.CheckOffersAvailability()
				&& !App.TutorialHandler.IsActive)
			{
				if (!App.purchaserInitSuccess)
				{
					App.PurchaserInitSuccess += (a, b) =>
					{
						// The deferred handler may fire later, so it checks again and does not
						// open the offer while a battle map exists or WaitTutor is active.
						if (App.MapBattle != null || App.UI.WaitTutor.gameObject.activeInHierarchy)
						{
							return;
						}

						App.UI.ShowOffer();
					};
				}
				else
				{
					App.UI.ShowOffer();
				}
			}
		}

		public void ShowShipyardLevelUp(int newLevel)
		{
			Debug.LogError("Shipyard levelup! New level = " + newLevel);
		}

		/// <summary>
		/// Holds the pending values between OnNewLevel and TryShowNewLevel; a null reference means
		/// nothing is pending.
		/// </summary>
		private class NewLevelData
		{
			public int level;
			public int gold;
			public int silver;
			public int point;
		}
	}
}
