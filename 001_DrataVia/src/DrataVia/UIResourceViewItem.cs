/*
 * A single value-and-icon slot that shows itself on Init and clears and hides itself on DeInit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIResourceViewItem : MonoBehaviour
	{
		[SerializeField] private Text _value;
		[SerializeField] private Image _icon;

		public void Init(string value, Sprite icon)
		{
			_value.text = value;
			_icon.sprite = icon;
			gameObject.SetActive(true);
		}

		public void DeInit()
		{
			_value.text = "";
			_icon.sprite = null;
			gameObject.SetActive(false);
		}

	}
}
