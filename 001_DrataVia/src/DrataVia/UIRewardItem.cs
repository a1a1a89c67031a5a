/*
 * Shows one reward as a text value with one matching icon object. Each public setter enables the
 * item, hides every icon through DisableAll, writes the value and then activates its own icon.
 * SetPremium only changes the text color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIRewardItem : BaseUIBehaviour
	{


		[SerializeField] private GameObject slot;
		[SerializeField] private GameObject ship;
		[SerializeField] private GameObject exp;
		[SerializeField] private GameObject wood;
		[SerializeField] private GameObject sparePart;
		[SerializeField] private GameObject moneySilver;
		[SerializeField] private GameObject moneyGold;
		[SerializeField] private GameObject moneyPoints;
		[SerializeField] private GameObject chestSilver;
		[SerializeField] private Text value;

		[SerializeField] private Color colorNormal = Color.white;
		[SerializeField] private Color colorPrem = Color.yellow;

		private void DisableAll()
		{
			exp.SetActive(false);
			moneySilver.SetActive(false);
			moneyGold.SetActive(false);
			moneyPoints.SetActive(false);
			chestSilver.SetActive(false);

			// When slot is not assigned, the slot, ship, wood and spare-part objects are left
			// unchanged.
			if (slot == null)
			{
				return;
			}

			slot?.SetActive(false);
			ship?.SetActive(false);
			wood?.SetActive(false);
			sparePart?.SetActive(false);
		}

		public void SetPremium(bool premium)
		{
			value.color = premium ? colorPrem : colorNormal;
		}

		/// <summary>
		/// Takes any object so that numbers and the ship name share one path.
		/// </summary>
		private void SetValue(object val)
		{
			value.text = val.ToString();
		}
		
		public void SetWood(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			wood.SetActive(true);
		}

		public void SetSparePart(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			sparePart.SetActive(true);
		}
		
		public void SetExp(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			exp.SetActive(true);
		}

		public void SetMoneySilver(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			moneySilver.SetActive(true);
		}

		public void SetMoneyGold(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			moneyGold.SetActive(true);
		}

		public void SetMoneyPoints(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			moneyPoints.SetActive(true);
		}

		public void SetChestSilver(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			chestSilver.SetActive(true);
		}

		public void SetSlots(int val)
		{
			Enable();
			DisableAll();
			SetValue(val);
			slot.SetActive(true);
		}

		/// <summary>
		/// Shows the ship's name from UIShipInfo instead of a number, along with its icon from
		/// App.ViewData.
		/// </summary>
		public void SetShip(int shipId)
		{
			Enable();
			DisableAll();

			UIShipInfo uiShipInfo = new UIShipInfo();
			uiShipInfo.SetShipForUI(shipId);

			SetValue(uiShipInfo.nameOfShip);
			SetShipSprite(App.ViewData.ShipIcon(shipId));
			ship.SetActive(true);
		}

		private void SetShipSprite(Sprite spr)
		{
			// The ship object needs an Image component for this to work.
			ship.GetComponent<Image>().sprite = spr;
		}
}
}
