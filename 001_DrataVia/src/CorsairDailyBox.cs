/*
 * A single day cell of the patent strip. Awake hides the highlight and the dark overlay and caches
 * the CanvasGroup that is later used for dimming.
 */
using UnityEngine;
using UnityEngine.UI;

public class CorsairDailyBox : MonoBehaviour
{
	public Image icon;
	public Image activeIcon;
	public Text dayText;
	public Image dark;
	public CanvasGroup CanvasGroup;
	private void Awake()
	{
		activeIcon.gameObject.SetActive(false);
		dark.gameObject.SetActive(false);
		CanvasGroup = GetComponent<CanvasGroup>();
	}		
}
