/*
 * Bank screen with six tabs, where each toggle shows or hides one panel of the same name. OnSpawn
 * binds the back button and first matches every panel to its toggle's current state. It then
 * subscribes the change handlers, so only later toggle changes reach them. SetCategory selects a
 * tab from outside, by string or by BankMode, by turning that tab's toggle on. The handler then
 * activates the matching panel. Both overloads map the "point" category to the ruby tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DrataVia;

namespace DrataVia
{
public class UIBank : BaseUICloseable
{  
	[SerializeField]
	private Button backButton;
	
	[Header("Toggle Group")]
	public Toggle salesButton;
	public Toggle silverButton;
	public Toggle goldButton;
	public Toggle rubyButton;
	public Toggle itemsButton;
	public Toggle chestsButton;
	[Header("Panels")]
	public GameObject panelSales;
	public GameObject panelSilver;
	public GameObject panelGold;
	public GameObject panelRuby;
	public GameObject panelItems;
	public GameObject panelChests;
	
	public enum BankMode
	{
		Sales,
		Gold,
		Silver,
		Chest,
		Point,
		Items
	}

	protected override void OnSpawn()
	{
		App.UIManager.Bind(backButton, UIEnums.UIBank_BackButton, App.UI.GoBack);
		// This runs before the listeners are added, so a toggle that is already on at spawn still
		// gets its panel shown even though no change event fires for it.
		CheckPanelStatusFunc();
		
		salesButton.onValueChanged.AddListener(ChangeToSales);
		silverButton.onValueChanged.AddListener(ChangeToSilver);
		goldButton.onValueChanged.AddListener(ChangeToGold);
		rubyButton.onValueChanged.AddListener(ChangeToRuby);
		itemsButton.onValueChanged.AddListener(ChangeToItems);
		chestsButton.onValueChanged.AddListener(ChangeToChests);
	}

	/// <summary>
	/// A back press that another handler has already flagged is ignored; otherwise the flag is set
	/// so later handlers skip it, and the screen navigates back.
	/// </summary>
	protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
	{
		if (!e.flag)
		{
			e.flag = true;
			App.UI.GoBack();
		}
	}

	void ChangeToSales(bool yes) { panelSales.SetActive(yes); }
	void ChangeToSilver(bool yes) { panelSilver.SetActive(yes); }
	void ChangeToGold(bool yes)
	{
		// The gold check runs on every change of the gold toggle, both when it turns on and when
		// it turns off, because it comes before and apart from the SetActive call.
		FreeGoldInBank.instance.CheckGold();
		panelGold.SetActive(yes);
	}
	void ChangeToRuby(bool yes) { panelRuby.SetActive(yes); }
	void ChangeToItems(bool yes) { panelItems.SetActive(yes); }
	void ChangeToChests(bool yes) { panelChests.SetActive(yes); }

	void CheckPanelStatusFunc()
	{
		panelSales.SetActive(salesButton.isOn);
		panelSilver.SetActive(silverButton.isOn);
		panelGold.SetActive(goldButton.isOn);
		panelRuby.SetActive(rubyButton.isOn);
		panelItems.SetActive(itemsButton.isOn);
		panelChests.SetActive(chestsButton.isOn);
	}
	
	public void SetCategory(string category)
	{
		// The comparisons are exact and case-sensitive, so "Gold" or an unknown string changes
		// nothing. The checks are separate ifs, but at most one can match a given string.
		if (category == "sales") { salesButton.isOn = true; }
		if (category == "gold") { goldButton.isOn = true; }
		if (category == "silver") { silverButton.isOn = true; }
		if (category == "chest") { chestsButton.isOn = true; }
		if (category == "point") { rubyButton.isOn = true; }
		if (category == "items") { itemsButton.isOn = true; }
	}
	
	public void SetCategory(UIBank.BankMode category)
	{
		switch (category)
		{
			case BankMode.Sales:
				salesButton.isOn = true;
				break;
			case BankMode.Gold:
				goldButton.isOn = true;
				break;
			case BankMode.Silver:
				silverButton.isOn = true;
				break;
			case BankMode.Chest:
				chestsButton.isOn = true;
				break;
			case BankMode.Point:
				rubyButton.isOn = true;
				break;
			case BankMode.Items:
				itemsButton.isOn = true;
				break;
			default:
				// Only values outside the six named BankMode members reach this branch, for
				// example a value cast from an int.
				throw new ArgumentOutOfRangeException("category", category, null);
		}
	}
}
}
