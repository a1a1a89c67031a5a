/*
 * Keeps serialized references for an upgrades panel: the header, the remaining time, a progress
 * bar and the skip buttons for advertising or gold with their labels; Start is empty.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIMainMenuUpgrades : BaseUI
	{
		[SerializeField] private Text headerText;
		[SerializeField] private Text remainingTimeText;
		[SerializeField] private UIProgressBarMove progressBar;
		[SerializeField] private Button skipForAdvertizingButton;
		[SerializeField] private Text skipTimeText;
		[SerializeField] private Button skipForGoldButton;
		[SerializeField] private Text skipPriceText;

		private void Start()
		{
		}
	}
}
