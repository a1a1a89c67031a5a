/*
 * Star-rating popup: on spawn it binds the back and send buttons, gathers the star items under the
 * stars transform and wires each click to SetRate, starting at 0. Sending hides the popup, logs
 * the rate and reports it to analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIRateStars : BaseUICloseable
	{
		[SerializeField] private Transform stars;
		[SerializeField] private Button goBack;
		[SerializeField] private Button send;

		private List<UIRateStarItem> items = new List<UIRateStarItem>(); 
		private int rate;

		protected override void OnSpawn()
		{
			App.UIManager.Bind(goBack, UIEnums.UIRateStars_goBack, Hide);
			App.UIManager.Bind(send, UIEnums.UIRateStars_send, OnSend);


			stars.GetComponentsInChildren(items);
			for (int i = 0; i < items.Count; i++)
			{
				items[i].Init(i).Clicked += index =>
				{
					// Item indices are zero-based, so clicking the third star (index 2) sets the
					// rate to 3.
					SetRate(index + 1);
				};
			}

			SetRate(0);
		}


		private void SetRate(int val)
		{
			rate = val;
			for (int i = 0; i < items.Count; i++)
			{
				// With a rate of 3, items 0 to 2 are lit. A rate of 0 lights none.
				items[i].Set(i <= rate - 1);
			}
		}

		private void OnSend()
		{
			Hide();
			Debug.LogFormat("UIRateStars: Sending {0}", rate);
			// The rate is sent as 0 if no star was clicked.
			App.Analytics.SendStarsRating(rate);
		}
	}
}
