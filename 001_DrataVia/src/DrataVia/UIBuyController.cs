/*
 * Starts purchases either through the app's real-money purchaser or through the backend market.
 * For real-money buys the product is kept in a field, and the internal success or failure handler
 * runs before the caller's callback. On success, the reward type decides what is synced or
 * reported to analytics.
 */
using Common.Models.Price;
using System;
using Common.Models.Reward;
using Common.Models.Results;


namespace DrataVia
{
	public class UIBuyController : BaseObj
	{
		private ProductData	productData;

		/// <summary>
		/// productData is overwritten on each call, and OnSuccesfulPurchase reads whatever was
		/// stored last.
		/// </summary>
		public void BuyProductForReal(ProductData product, Action success = null, Action fail = null)
		{
			productData = product;
			App.Purchaser.Buy(product, () => { HandleBuyForRealSuccess(); success?.Invoke(); }, () => { HandleBuyForRealFailure(); fail?.Invoke(); });
		}

		public void BuyProductForVirtual(string codeName, System.Action<ITransactionResult> result)
		{
			App.Backend.Actions.Market.BuyItem(App.Backend.PlayerData, "orders", codeName, result);
		}


		protected virtual void HandleBuyForRealSuccess()
		{
			OnSuccesfulPurchase();
		}

		/// <summary>
		/// Вызыватеся, когда возникает ошибка при покупке ресурсов за реальные деньги после оплаты.
		/// </summary>
		protected virtual void HandleBuyForRealFailure()
		{
		}

		protected virtual void OnSuccesfulPurchase()
		{

			FacebookSDK.Purchased(productData, false);

			var reward = productData.GetReward();
			string transaction = "inapp/" + productData.id;
			string source = "inapp";

			// Reward types other than the four listed cases get no follow-up beyond the purchase
			// report above.
			switch (reward.Type)
			{
				case "shippart":
                    App.UI.NewUiShipYard.Sync(() => App.UI.ShipViewFromShipYard.SetUI(-1));
					break;
				case "money":
					var moneyReward = (MoneyReward)reward;
					// The reward amount is reported with its Value negated; for example, a reward
					// of 100 becomes a MoneyPrice Value of -100.
					var priceMoney = new MoneyPrice { Kind = moneyReward.Kind, Value = -moneyReward.Value, Type = moneyReward.Type };
					AnalyticsData.ChangeMoney(transaction, source, priceMoney, name);
					break;

				case "premium":
					AnalyticsData.PremiumAdd(((Warship.Models.Rewards.PremiumReward) reward).Value / 60);
					break;

				case "and":
					var rewards = (reward as Common.Models.Reward.AndReward)?.Rewards;
					int amount = rewards.Count;
					// Within a combined reward, only money and premium parts are reported; other
					// part types are skipped.
					for (int i = 0; i < amount; i++)
					{
						if (rewards[i].Type == "money")
						{
							var moneyReward1 = (MoneyReward)rewards[i];
							var priceMoney1 = new MoneyPrice { Kind = moneyReward1.Kind, Value = -moneyReward1.Value, Type = moneyReward1.Type };
							AnalyticsData.ChangeMoney(transaction, source, priceMoney1, name);
						}
						else if(rewards[i].Type == "premium")
						{
							AnalyticsData.PremiumAdd(((Warship.Models.Rewards.PremiumReward) rewards[i]).Value / 60);
						}
					}

					break;
			}
		}
	}
}
