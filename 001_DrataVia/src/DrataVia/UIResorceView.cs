/*
 * Fills a fixed list of slots in order; _cnt is the next free slot, View ignores calls once every
 * slot is used, and DeInit starts over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIResorceView : BaseObj
	{
		[SerializeField] private List<UIResourceViewItem> _items;

		int _cnt;

		public void View(string value, Sprite icon)
		{
			if (_cnt >= _items.Count)
			{
				return;
			}

			gameObject.SetActive(true);
			_items[_cnt].Init(value, icon);
			_cnt++;

			// Rebuilds the layout at once so the container resizes in the same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
		}

		public void DeInit()
		{
			_cnt = 0;
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].DeInit();
			}
		}
	}
}
