/*
 * Main menu widget with sale, chest and shard-shop buttons, each carrying a notifier badge. Start
 * binds each button through the UI manager to open the bank in sales or chest mode, or the
 * workshop shop. While the widget is enabled, a coroutine refreshes the badges every five seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIMainMenuSomeButtonsWidget : BaseObj
	{
		[SerializeField] private Button saleButton;
		[SerializeField] private Image saleNotifier;
		[SerializeField] private Text saleNotifierText;

		[SerializeField] private Button chestButton;
		[SerializeField] private Image chestNotifier;
		[SerializeField] private Text chestNotifierText;
		
		[SerializeField] private Button shardButton;
		[SerializeField] private Image shardNotifier;
		[SerializeField] private Text shardNotifierText;
		[SerializeField, HideInInspector] private DateTime lastShardButtonClick = DateTime.MinValue;

		private bool stopCheck = false;
		
		private void Start()
		{
			App.UIManager.Bind(saleButton, UIEnums.UIMainMenu_SaleButton, () => { App.UI.ShowBank(UIBank.BankMode.Sales); }, id: 0);
			App.UIManager.Bind(chestButton, UIEnums.UIMainMenu_Chests, () => { App.UI.ShowBank(UIBank.BankMode.Chest); }, id: 1);
			App.UIManager.Bind(shardButton, UIEnums.UIMainMenu_ShardsShopButton, () => { lastShardButtonClick = App.Backend.PlayerData.Now; App.UI.ShowNewWorkshopShop(); }, id: 0);
		}

		private void OnEnable() {
			StartCoroutine(CheckNotifiersRoutine());
		}

		private IEnumerator CheckNotifiersRoutine() {
			while (!stopCheck) {
				saleNotifier.gameObject.SetActive(false);
				saleNotifierText.text = "0";
				// Until backend player data and its chests exist, the loop only waits and tries
				// again.
				if (App.Backend == null || App.Backend.PlayerData == null || App.Backend.PlayerData.Player == null || App.Backend.PlayerData.Player.Chests == null) {
					yield return new WaitForSeconds(5f);
				} else {
					var chests = App.Backend.PlayerData.Player.Chests;
					var bronzeChestCommercialTimeLeft = BackendEx.GetBronzeChestCommercialTimeLeft();
					// The bronze chest adds one to the badge once its commercial timer reaches
					// zero, so Bronze 1, Gold 0, Silver 2 with an expired timer shows 4.
					var bronzeChestTimeLeftCount = bronzeChestCommercialTimeLeft.TotalSeconds > 0 ? 0 : 1;
					chestNotifier.gameObject.SetActive(chests.Bronze + chests.Gold + chests.Silver + bronzeChestTimeLeftCount > 0 );
					chestNotifierText.text = $"{chests.Bronze + chests.Gold + chests.Silver + bronzeChestTimeLeftCount}";

					// lastShardButtonClick starts at DateTime.MinValue, so this badge shows until
					// the first click and again once a day has passed since the latest one.
					shardNotifier.gameObject.SetActive((App.Backend.PlayerData.Now - lastShardButtonClick) > TimeSpan.FromDays(1));
					shardNotifierText.text = "!";
					yield return new WaitForSeconds(5f);
				}
			}
		}
	}
}
