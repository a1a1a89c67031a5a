/*
 * Builds the ratings screen. On spawn it shows one header toggle for each top whose condition the
 * player meets, connects each toggle to switch the shown top, and gathers the row items with the
 * three podium rows first. On show it asks the tops controller for the current kind, which
 * defaults to "damage". SetData then fills the rows with names, scores and rewards, followed by
 * the player's own row and the localized description. The fields kind, _awarded, _locDescription
 * and items are shared between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Reward;
using Common.Models.Top;
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Tops;

namespace DrataVia
{
	public class UIRatings : BaseUICloseable
	{
		[SerializeField] private UnityEngine.UI.Button back;
		[SerializeField] private UnityEngine.UI.Button close;

		[SerializeField] private List<Toggle> topsHeaders;

		[SerializeField] private Toggle topDamage;
		[SerializeField] private Toggle topKills;
		[SerializeField] private Toggle topWins;

		[SerializeField] private UIRatingsItem place1;
		[SerializeField] private UIRatingsItem place2;
		[SerializeField] private UIRatingsItem place3;
		[SerializeField] private Transform tableItems;
		[SerializeField] private UIRatingsItem placePlayer;
		[SerializeField] private Text description;

		Localization _localization;

		/// <summary>
		/// Count of rewarded places from the last SetData; OnUpdateLocalization formats it into the
		/// description.
		/// </summary>
		int _awarded;

		protected override void OnSpawn()
		{
			_localization = Boot.Localization;
			_localization.OnChanged += OnUpdateLocalization;

			App.UIManager.Bind(back, UIEnums.UIRatings_back, Hide);
			App.UIManager.Bind(close, UIEnums.UIRatings_close, Hide);


			TopsData top = App.Backend.TopsData;

			int counter = 0;

			// Hide every header first so that slots without a qualifying top stay hidden.
			for(int i = 0; i < topsHeaders.Count; i++)
			{
				topsHeaders[i].gameObject.SetActive(false);
			}

			foreach (var topData in top)
			{
				if (topData.Value.Condition.Check(App.Backend.PlayerData))
				{
					// counter still advances for qualifying tops beyond the header count, but
					// those tops get no toggle.
					if (counter < topsHeaders.Count && topsHeaders[counter] != null)
					{
						// Each listener captures its own topData, so selecting a toggle switches
						// to that toggle's key.
						topsHeaders[counter].onValueChanged.AddListener(sel =>
						{
							if (sel)
							{
								SetTop(topData.Key);
							}
							
						});

						if (topData.Value.HasDescription)
						{
							_locDescription.Add(topData.Key, topData.Value.Description);
						}

						// The header's third child is expected to hold the label; if it has no
						// LocText, the label is left as it is.
						LocText t = topsHeaders[counter].transform.GetChild(2).GetComponent<LocText>();

						if(t != null)
						{
							t.SetKey(topData.Value.Name);
						}

						topsHeaders[counter].gameObject.SetActive(true);
					}

					counter++;
				}
			}

			tableItems.GetComponentsInChildren(items);

			// Inserting in reverse order gives [place1, place2, place3, table rows...], so
			// items[i] matches data[i].
			items.Insert(0, place3);
			items.Insert(0, place2);
			items.Insert(0, place1);
		}

		protected override void OnShow()
		{
			// An empty kind means nothing has been shown yet.
			if (kind == "")
			{
				SetTop("damage");
			}
			else
			{
				// Calls Refresh directly because SetTop would skip a kind that has not changed.
				Refresh(kind);
			}
		}

		void SetTop(string newKind)
		{
			// Reselecting the current top sends no new request.
			if (kind == newKind)
			{
				return;
			}

			kind = newKind;
			Refresh(kind);
		}

		private List<UIRatingsItem> items = new List<UIRatingsItem>();

		private string kind = string.Empty;

		Dictionary<string, string> _locDescription = new Dictionary<string, string>();

		private void Refresh(string topName)
		{
			// SetData runs as the success callback; errors are only logged and the rows are left
			// unchanged.
			App.Backend.TopsController.Refresh(topName, SetData, error =>
			{
				Debug.Log("Rating error : " + error);
			});
		}

		void SetData(List<PlayerTopState> data)
		{
			// Hidden until SetUserData enables it again below.
			placePlayer.Disable();

			for (int j = 0; j < items.Count; j++)
			{
				items[j].DeInit();
			}

			TopData topData = App.Backend.GetTopData(kind);
			_awarded = topData.Awarded;

			// Example with 3 rewards and Awarded 10: rows 0–2 get their own rewards, rows 3–9
			// reuse the last reward, and rows from 10 on get none.
			for (int i = 0 ; i < data.Count; i++)
			{
				if (i < topData.Rewards.Count)
				{
					items[i].SetData(i, data[i], topData.Rewards[i]);
				}
				else if(i < topData.Awarded)
				{
					items[i].SetData(i, data[i], topData.Rewards[topData.Rewards.Count - 1]);
				}
				else
				{
					items[i].SetData(i, data[i], null);
				}
			}

			// Matches when the entry's PlayerId contains the local player's id.
			var finded = data.Find((x) => {
				return x.PlayerId.Contains(App.Backend.PlayerData.Player.Id);
            });

			string place;

			if (finded != null)
            {
				// The index is zero-based, so the first entry shows as "1".
				place =  (data.IndexOf(finded) + 1).ToString();
            }
			else
            {
				// When the player is not in the list, a value of zero shows "---" and any other
				// value shows ">1000".
				if(topData.GetValue(App.Backend.PlayerData) == 0)
                {
					place = "---";
				}
                else
                {
					place = ">1000";
                }
				
            }

			placePlayer.SetUserData(place, App.Backend.PlayerData.Player.Name, topData.GetValue(App.Backend.PlayerData));

			// Rebuilds the description because _awarded and kind may have changed.
			OnUpdateLocalization();
		}

		void OnUpdateLocalization()
		{
			string withDescription = string.Empty;
			
			// The extra description is skipped when its key contains
			// "rating_teamwins_description".
			if(_locDescription.ContainsKey(kind) && !_locDescription[kind].Contains("rating_teamwins_description"))
			{
				withDescription = '\n' + _localization.Get(_locDescription[kind]);
			}

			description.text = string.Format(_localization.Get("ratings_get_to_top"), _awarded) + withDescription;
		}
	}
}
