/*
 * Main money widget whose button opens the bank; binding and unbinding use the same key,
 * UIMoney_btn with id 2.
 */
using UnityEngine;

namespace DrataVia
{
	public class UIMoneyMain : UIMoney
	{
		protected override void ButtonBinding()
		{
			App.UIManager.Bind(_btn, UIEnums.UIMoney_btn, App.UI.ShowBank, 2);
		}
		
		protected override void ButtonUnBinding()
		{
			App.UIManager.UnBind(UIEnums.UIMoney_btn, 2);
		}
	}
}
