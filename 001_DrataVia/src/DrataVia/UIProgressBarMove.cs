/*
 * Progress bar that slides a filler image sideways under a mask. It runs in the editor as well,
 * and repositions the filler only when Progress moves by more than 0.001.
 */
using UnityEngine;
using UnityEngine.UI;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace DrataVia
{
	[ExecuteAlways]
	public class UIProgressBarMove : MonoBehaviour
	{
		[Range(0f, 1f)] public float Progress;
		[SerializeField] private Mask BarBack;
		[SerializeField] private Image BarFiller;
	
	
		private float lastProgress;
		private Vector2 initBarPosition;
		private void Awake() 
		{
		}
		
		private void Start()
		{
			if (BarFiller == null || BarBack == null)
				return;
			
			BarFiller.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			BarFiller.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);

			var size = BarBack.rectTransform.sizeDelta;
			BarFiller.rectTransform.sizeDelta = size;
			initBarPosition = BarFiller.rectTransform.anchoredPosition;

			Refresh(true);
		}

		private void Update()
		{
			Refresh();
		}

		private void Refresh(bool force = false)
		{
			if (BarFiller == null || BarBack == null)
				return;

			if (Mathf.Abs(Progress - lastProgress) > 0.001f || force)
			{
				lastProgress = Progress;

				var pos = BarFiller.rectTransform.anchoredPosition;
				// The filler is as wide as the back and is shifted left by the unfilled share:
				// with width 200 and Progress 0.25, x is -150.
				pos.x = -(1.0f - Progress) * BarFiller.rectTransform.sizeDelta.x;
				BarFiller.rectTransform.anchoredPosition = pos;
			}
		}
	}
} 
