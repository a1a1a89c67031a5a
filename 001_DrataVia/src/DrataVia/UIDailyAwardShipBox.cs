/*
 * One day cell of the daily award ship list. InitShipBox stores the zero-based day index and hooks
 * localization changes so the day label re-renders in the current language. It then hides both day
 * markers and fills in the icons and name. SetActiveDay and SetCompleteDay later show the markers,
 * and the complete state also recolors the name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
public class UIDailyAwardShipBox : MonoBehaviour
{
	public Image shipIcon;

	public Image classShip;
	
	public Image activeDay;
	
	public Text dayCount;
	
	public Text nameOfShip;

	public Image completeDay;
	
	private int _day;

	private Localization _localization;
	private string _dayLoc;
	
	
	
	public void SetActiveDay()
	{
		activeDay.gameObject.SetActive(true);
	}
	
	public void InitShipBox(Sprite shipIconSprite, Sprite classShipIcon, string nameOfShiptxt, int dayCountTxt)
	{
		_day = dayCountTxt;
		_localization = Boot.Localization;
		// UpdateLocalization is called right after subscribing so the label is filled now and not
		// only on the next language change.
		_localization.OnChanged += UpdateLocalization;
		UpdateLocalization();
		
		activeDay.gameObject.SetActive(false);
		completeDay.gameObject.SetActive(false);
		shipIcon.sprite  = shipIconSprite;
		classShip.sprite = classShipIcon;
		nameOfShip.text  = nameOfShiptxt;
	}

	public void SetCompleteDay()
	{
		completeDay.gameObject.SetActive(true);
		// The three-argument Color constructor sets alpha to 1.
		nameOfShip.color = new Color(0.9882354f, 0.7686275f, 0.3215686f);
	}

	void UpdateLocalization()
	{
		_dayLoc = _localization.Get("daily_day");

		if (dayCount != null)
		{
			// The "daily_day" text is used as a format string with the day in slot {0}. _day is
			// zero-based, so _day 0 is shown as day 1.
			dayCount.text = string.Format(_dayLoc, (_day + 1));
		}
	}
}
}
