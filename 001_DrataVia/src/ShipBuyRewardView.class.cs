/*
 * Presents a ship-purchase reward to reward views: the description is the backend name of the ship
 * at index Model, the icon comes from view data, and the value is Model itself.
 */
using DrataVia;
using Warship.Models.Rewards;
using UnityEngine;

public class ShipBuyRewardView : ShipBuyReward, IRewardView
{
	public string GetDescription()
	{
		return App.Backend.Ships[Model].Name;
	}
	string IRewardView.GetType()
	{
		return "ship";
	}
	public string GetKind()
	{
		return "ship";
	}
	public string GetFullType()
	{
		return "ships/" + Model;
	}
	public Sprite GetIcon()
	{
		return App.ViewData.ShipSpecialIcon(Model);
	}
	public bool GetMultiContains()
	{
		return false;
	}
	public int GetValue()
	{
		return Model;
	}
}
