/*
 * Holds two workshop helpers. The mode toggle group clears its toggles and binds each one through
 * the UIManager, using the integer of its UIWorkshop.Mode as key. A press is turned back into a
 * ModeChanged event carrying that mode. Setup finds a toggle by that same key, so Init must run
 * first. The animation helper keeps a toggle's Animator in a "Pressed" or "Normal" state that
 * matches the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Models;
using System;
using Common.Models.Price;

namespace DrataVia
{
	public class UIWorkshopModeToggleGroup : BaseUI
	{
		[Space(10)]
		[SerializeField]
		private ToggleGroup modeButtonsToggleGroup;
		[Space(10)]
		[SerializeField]
		private Toggle hullToggle;
		[SerializeField]
		private Toggle sailToggle;
		[SerializeField]
		private Toggle wheelToggle;
		[SerializeField]
		private Toggle cannonToggle;
		[SerializeField]
		private Toggle falconetToggle;
		[SerializeField]
		private Toggle customizationToggle;
		
		public event EventHandler<UIWorkshop.Mode> ModeChanged;

		public void Init()
		{
			// The ToggleGroup reference may be unassigned; the toggles are still bound either way.
			modeButtonsToggleGroup?.SetAllTogglesOff();
			
			App.UIManager.Bind(hullToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Hull);
			App.UIManager.Bind(sailToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Sail);
			App.UIManager.Bind(wheelToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Wheel);
			App.UIManager.Bind(cannonToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Cannon);
			App.UIManager.Bind(falconetToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Falconet);
			App.UIManager.Bind(customizationToggle, UIEnums.UIWorkshop_ModeChange, OnModeChange, (int)UIWorkshop.Mode.Customization);
		}
		
		public void Setup(UIWorkshop.Mode defaultMode = UIWorkshop.Mode.Hull)
		{
			// Looks up the toggle bound in Init under the same mode integer and turns it on. With
			// no argument Hull is selected.
			App.UIManager.GetButtonTransform(UIEnums.UIWorkshop_ModeChange, (int)defaultMode).GetComponent<Toggle>().isOn = true;
		}
		
		private void OnModeChange(ComplexKey<UIEnums, int> pressedToggle)
		{
			// Reverses the int cast made in Init. For example, a toggle bound with
			// (int)Mode.Cannon, which is 3, raises Mode.Cannon.
			ModeChanged?.Invoke(this, (UIWorkshop.Mode)pressedToggle.val);
		}
	}
	
	public class UIWorkshopSideButtonsAnimationHelper : MonoBehaviour
	{
		[SerializeField]
		private Toggle targetToggle;
		[SerializeField]
		private Animator targetAnimator;

		private void Start()
		{
			// The animator follows every later change of the toggle.
			targetToggle.onValueChanged.AddListener(value => { targetAnimator.Play(value ? "Pressed" : "Normal"); });
		}

		private void OnEnable()
		{
			// Resyncs the animator each time the object is enabled, matching the toggle's current
			// state.
			targetAnimator.Play(targetToggle.isOn ? "Pressed" : "Normal");
		}
	}
}
