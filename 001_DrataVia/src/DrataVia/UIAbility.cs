/*
 * Drives an ability button. SetAmount shows the count and enables the button only when it is above
 * zero. SetCooldown starts a coroutine that disables the button, counts down to a server
 * timestamp, and then restores the state through SetAmount.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIAbility : BaseObj
	{
		[SerializeField] private Image  fill;
		[SerializeField] private Button button;
		[SerializeField] private Text   text;
		public Button Button => button;

		private int amount;
		private Coroutine cooldownRoutine;

		public void SetAmount(int val)
		{
			amount = val;
			if(amount<=0)
			{
				SetButton(false);
				text.text = "0";
			}
			else
			{
				SetButton(true);
				text.text = amount.ToString();
			}
		}
		
		private StringFast str = new StringFast(32);

		public void ResetCooldown()
		{
			if (cooldownRoutine != null)
				StopCoroutine(cooldownRoutine);
			cooldownRoutine = null;
			SetButton(true);
		}
		
		public void SetCooldown(int endTime)
		{
			cooldownRoutine = StartCoroutine(Cooldown(endTime));
		}

		private IEnumerator Cooldown(int endTime)
		{
			var total = endTime - PhotonNetwork.ServerTimestamp;
			var remainig = total;
			fill.gameObject.SetActive(true);
			
			SetButton(false);
			while(remainig>0)
			{
				var time = System.TimeSpan.FromMilliseconds(remainig);
				text.text = str.S(time.Minutes).A(":").A(time.Seconds).ToString();
				// The fill grows from 0 to 1 as the cooldown elapses: with 10000 ms in total and
				// 2500 ms left it is 0.75.
				fill.fillAmount = (float)(total - remainig)/total;
				
				yield return new WaitForSeconds(0.2f);
				// The remaining time is read again from the server clock every 0.2 seconds, not
				// counted down locally.
				remainig = endTime - PhotonNetwork.ServerTimestamp;
			}
			
			SetAmount(amount);
			yield return null;
		}
		
		private void SetButton(bool enabled)
		{
			button.interactable = enabled;
			if (!enabled)
			{
				fill.fillAmount = 0f;
				return;
			}
			fill.fillAmount = 1f;
		}
	}
}
