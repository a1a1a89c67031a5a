/*
 * Shows the player's gold, silver and ruby (the Point balance) and opens the bank from its button.
 * Balances are read from backend player data at spawn and on each update event. A drop is shown at
 * once, while a rise counts up in a coroutine on Bootstrapper.Coroutine, or jumps straight there
 * if the object is inactive. Displayed values are floats, floored for the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIMoney : BaseUI
	{
		[SerializeField]
		private Text _rubyCount;

		[SerializeField]
		private Text _silverCount;
		
		[SerializeField]
		private Text _goldCount;

		[SerializeField] protected Button _btn;

		/// <summary>
		/// Step sizes assume the count-up spans _animTimeSec, ticking every _animFreqSec seconds.
		/// </summary>
		private float _animTimeSec = 1.8f;
		private float _animFreqSec = 0.02f;

		/// <summary>
		/// Lowest step per tick, so small rises still advance: a rise of 30 gives 30 / 1.8 * 0.02 ≈
		/// 0.33, which is raised to 0.5.
		/// </summary>
		private float _minIncStep = 0.5f;

		private float _goldUpdateStep;
		private float _silverUpdateStep;
		private float _rubyUpdateStep;

		/// <summary>
		/// Values currently shown; during a rise they lag the targets below, which hold the latest
		/// backend values.
		/// </summary>
		private float _goldDisplayValue;
		private float _silverDisplayValue;
		private float _rubyDisplayValue;

		private float _goldMaxValue;
		private float _silverMaxValue;
		private float _rubyMaxValue;

		protected override void OnSpawn()
		{
			if (_btn == null)
			{
				// Falls back to a Button on this object when none is assigned.
				_btn = GetComponent<Button>();
			}
			ButtonBinding();
			App.Backend.PlayerData.OnUpdate += OnPlayerDataUpdate;
			InitValues();
		}

		protected virtual void ButtonBinding()
		{
			App.UIManager.Bind(_btn,UIEnums.UIMoney_btn, App.UI.ShowBank);
		}
		
		protected virtual void ButtonUnBinding()
		{
			App.UIManager.UnBind(UIEnums.UIMoney_btn);
		}
		protected override void OnDespawn()
		{
			App.Backend.PlayerData.OnUpdate -= OnPlayerDataUpdate;
			ButtonUnBinding();
		}

		/// <summary>
		/// A zero override means keep the backend value, so an override can't show zero. Example:
		/// InitValues(overrideSilver: 500) shows backend gold and ruby with 500 silver.
		/// </summary>
		protected void InitValues(int overrideGold = 0, int overrideSilver = 0, int overrideRuby = 0)
		{
			var goldValue = App.Backend.PlayerData.Player.Money.Gold;
			var silverValue = App.Backend.PlayerData.Player.Money.Silver;
			var rubyValue = App.Backend.PlayerData.Player.Money.Point;

			if (overrideGold != 0)
				goldValue = overrideGold;
			
			if (overrideSilver != 0)
				silverValue = overrideSilver;
			
			if (overrideRuby != 0)
				rubyValue = overrideRuby;
			
			// Display and target start equal, so the initial values don't animate.
			_goldDisplayValue = _goldMaxValue = goldValue;
			UpdateGoldView();

			_silverDisplayValue = _silverMaxValue = silverValue;
			UpdateSilverView();

			_rubyDisplayValue = _rubyMaxValue = rubyValue;
			UpdateRubyView();
		}

		private void OnPlayerDataUpdate(string path)
		{
			var currentValue = App.Backend.PlayerData.Player.Money.Gold;

			if (currentValue < _goldMaxValue)
			{
				_goldDisplayValue = currentValue;
				_goldMaxValue = currentValue;
				UpdateGoldView();
				StopCoroutine(UpdateGoldDisplayValue());
			}
			else if (currentValue > _goldMaxValue)
			{
				_goldMaxValue = currentValue;
				// Spreads the gap over the animation: from 1000 to 1900 the step is 900 / 1.8 *
				// 0.02 = 10.
				_goldUpdateStep = Mathf.Max((_goldMaxValue - _goldDisplayValue) / _animTimeSec * _animFreqSec, _minIncStep);
			
				if (gameObject.activeSelf)
				{
					Bootstrapper.Coroutine.StopCoroutine(nameof(UpdateGoldDisplayValue));
					Bootstrapper.Coroutine.StartCoroutine(UpdateGoldDisplayValue());
				}
				else
				{
					_goldDisplayValue = currentValue;
					UpdateGoldView();
				}
			}
			
			var currentValue2 = App.Backend.PlayerData.Player.Money.Silver;

			if (currentValue2 < _silverMaxValue)
			{
				_silverDisplayValue = currentValue2;
				_silverMaxValue = currentValue2;
				UpdateSilverView();
				Bootstrapper.Coroutine.StopCoroutine(nameof(UpdateSilverDisplayValue));
			}
			else if (currentValue2 > _silverMaxValue)
			{
				_silverMaxValue = currentValue2;
				_silverUpdateStep = Mathf.Max((_silverMaxValue - _silverDisplayValue) / _animTimeSec * _animFreqSec, _minIncStep);
			
				if (gameObject.activeSelf)
				{
					Bootstrapper.Coroutine.StopCoroutine(nameof(UpdateSilverDisplayValue));
					Bootstrapper.Coroutine.StartCoroutine(UpdateSilverDisplayValue());
				}
				else
				{
					_silverDisplayValue = currentValue2;
					UpdateSilverView();
				}
			}
			
			var currentValue3 = App.Backend.PlayerData.Player.Money.Point;

			if (currentValue3 < _rubyMaxValue)
			{
				_rubyDisplayValue = currentValue3;
				_rubyMaxValue = currentValue3;
				UpdateRubyView();
				Bootstrapper.Coroutine.StopCoroutine(nameof(UpdateRubyDisplayValue));
			}
			else if (currentValue3 > _rubyMaxValue)
			{
				_rubyMaxValue = currentValue3;
				_rubyUpdateStep = Mathf.Max((_rubyMaxValue - _rubyDisplayValue) / _animTimeSec * _animFreqSec, _minIncStep);
			
				if (gameObject.activeSelf)
				{
					Bootstrapper.Coroutine.StopCoroutine(nameof(UpdateRubyDisplayValue));
					Bootstrapper.Coroutine.StartCoroutine(UpdateRubyDisplayValue());
				}
				else
				{
					_rubyDisplayValue = currentValue3;
					UpdateRubyView();
				}
			}
		}
		
		private void UpdateGoldView()
		{
			_goldCount.text = Mathf.FloorToInt(_goldDisplayValue).ToString();
		}
		private void UpdateSilverView()
		{
			_silverCount.text = Mathf.FloorToInt(_silverDisplayValue).ToString();
		}
		private void UpdateRubyView()
		{
			_rubyCount.text = Mathf.FloorToInt(_rubyDisplayValue).ToString();
		}
		

		private IEnumerator UpdateGoldDisplayValue()
		{
			var waitForSeconds = new WaitForSeconds(_animFreqSec);
			// Ends once the display reaches the target; a lowered target also ends it, because the
			// loop runs only while the display is below.
			while (_goldDisplayValue < _goldMaxValue)
			{
				if (!App.UI.PauseMoneyUpdate)
				{
					// The step is scaled by 60 * deltaTime, so at 60 frames per second each tick
					// moves about one step, 10 in the example above. While PauseMoneyUpdate is
					// set, ticks move nothing but keep looping.
					_goldDisplayValue = Mathf.MoveTowards(_goldDisplayValue, _goldMaxValue, _goldUpdateStep * 60 * Time.deltaTime);
					UpdateGoldView();
				}

				yield return waitForSeconds;
			}
		}
		
		private IEnumerator UpdateSilverDisplayValue()
		{
			var waitForSeconds = new WaitForSeconds(_animFreqSec);
			while (_silverDisplayValue < _silverMaxValue)
			{
				if (!App.UI.PauseMoneyUpdate)
				{
					_silverDisplayValue = Mathf.MoveTowards(_silverDisplayValue, _silverMaxValue, _silverUpdateStep * 60 * Time.deltaTime);
					UpdateSilverView();
				}

				yield return waitForSeconds;
			}
		}
		
		private IEnumerator UpdateRubyDisplayValue()
		{
			var waitForSeconds = new WaitForSeconds(_animFreqSec);
			while (_rubyDisplayValue < _rubyMaxValue)
			{
				if (!App.UI.PauseMoneyUpdate)
				{
					_rubyDisplayValue = Mathf.MoveTowards(_rubyDisplayValue, _rubyMaxValue, _rubyUpdateStep * 60 * Time.deltaTime);
					UpdateRubyView();
				}

				yield return waitForSeconds;
			}
		}
	}
}
