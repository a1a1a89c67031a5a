/*
 * Shows one cannon's damage, range, reload and price, and raises BuyPremiumCannonClick when its
 * buy button is pressed. Call Init once to bind the button, then Setup before each Refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Common.Models.Price;
using Warship.Models.Data.Ship;

namespace DrataVia
{
	public class UIBuyPremiumCannonPanel : BaseObj
	{
		public event EventHandler BuyPremiumCannonClick;

		[SerializeField] private Text damageValueText;
		[SerializeField] private Text rangeValueText;
		[SerializeField] private Text reloadValueText;

		[SerializeField] private Button buyPremiumCannonButton;
		[SerializeField] private Text buyPriceText;

		private CannonData cannonData;

		public void Init()
		{
			App.UIManager.Bind(buyPremiumCannonButton, UIEnums.UIWorkshop_BuyPremiumCannon, OnBuyPremiumCannon);
		}

		public void Setup(CannonData data)
		{
			this.cannonData = data;
		}

		/// <summary>
		/// Reads only the first entry of each stat list. The price must be a MoneyPrice, or the
		/// explicit cast throws.
		/// </summary>
		public void Refresh()
		{
			// Refresh values
			damageValueText.text = cannonData?.Damage[0].Value.ToString();
			rangeValueText.text = cannonData?.Range[0].Maximum.ToString();
			reloadValueText.text = cannonData?.Reload[0].Value.ToString();
			buyPriceText.text = ((MoneyPrice) cannonData?.Price).Value.ToString();
		}

		private void OnBuyPremiumCannon() => BuyPremiumCannonClick?.Invoke(this, EventArgs.Empty);
	}
}
