/*
 * One rating row. DeInit resets the row to placeholders and clears its rewards. SetData fills in
 * name, score, a numeric place label and the reward icons. SetUserData fills the player's own row
 * with a place string that is already formatted.
 */
using System;
using Common.Models.Reward;
using Common.Models.Top;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIRatingsItem : BaseUI
	{
		[SerializeField] private GameObject selected;
		[SerializeField] private Image iconPlace;
		[SerializeField] private Text textPlace;
		[SerializeField] private Text player;
		[SerializeField] private UIResorceView resorces;
		[SerializeField] private Text points;

		public void DeInit()
		{
			if (textPlace != null)
			{
				textPlace.text = string.Empty;
			}
			
			player.text = "---";

			points.text = "---";

			resorces.DeInit();
		}

		public void SetData(int place, PlayerTopState state, Reward reward)
		{
			Enable();

			player.text = state.Name;
			points.text = state.Score.ToString();

			// place is zero-based, so place 10 shows "11"; for the first ten places the place icon
			// is left as it is.
			if (place > 9)
			{
				if (textPlace != null)
				{
					textPlace.text = (place + 1).ToString();
					textPlace.gameObject.SetActive(true);
				}

				iconPlace.gameObject.SetActive(false);
			}

			if (reward == null)
			{
				resorces.DeInit();
				return;
			}
			
			// An "and" reward shows each of its sub-rewards, up to the number of slots in
			// resorces.
			if (reward.Type == "and")
			{
				AndReward andReward = reward as AndReward;

				for (int i = 0; i < andReward.Rewards.Count; i++)
				{
					IRewardView irw = andReward.Rewards[i] as IRewardView;
					resorces.View(irw.GetValue().ToString(), irw.GetIcon());
				}
			}
			else
			{
				// Any other reward is shown only if it implements IRewardView; otherwise the slots
				// are cleared.
				IRewardView irw = reward as IRewardView;

				if (irw == null)
				{
					resorces.DeInit();
					return;
				}

				resorces.View(irw.GetValue().ToString(), irw.GetIcon());
			}
		}

		public void SetUserData(string place, string name, int score)
		{
			Enable();

			textPlace.text = place;

			player.text = name;

			points.text = score.ToString();
		}
	}
}
