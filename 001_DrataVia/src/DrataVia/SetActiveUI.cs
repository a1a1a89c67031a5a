/*
 * Shows or hides the one assigned GameObject on each activateUI call.
 */
using UnityEngine;

namespace DrataVia
{
	public class SetActiveUI : MonoBehaviour
	{
		public GameObject activateUIElement;
	
		public void activateUI(bool active)
		{
			activateUIElement.SetActive(active);
		}
	}
}
