/*
 * Per-battle performance sampler. Init stores the room name, creates fresh statistics and leaves
 * sampling stopped. StartWatch enables the component, so Update feeds frame time and network ping
 * into Current every frame until StopWatch. SendStatistics passes the result to analytics.
 */
#region Импорты

using UnityEngine;

#endregion

namespace DrataVia
{
	public class BattlePerfomance : BaseObj
	{
		public BattlePerfomanceStatistics Current { get; private set; }

		private string roomName;
		private bool inited = false;

		public void Init(string battleId)
		{
			inited = true;
			roomName = battleId;
			ResetWatch();
			StopWatch();
		}

		public void StartWatch()
		{
			if (Current == null)
			{
				Current = new BattlePerfomanceStatistics(roomName);
			}
			if (inited)
			{
				// Sampling starts only after Init; otherwise the error is logged and the component
				// stays disabled.
				base.enabled = true;
			}
			else
			{
				UnityEngine.Debug.LogError(name + " is not inited! Call Init before use");
			}
		}

		public void StopWatch()
		{
			// Disabling the component stops Unity calling Update, which pauses sampling without
			// losing collected data.
			base.enabled = false;
		}

		public void ResetWatch()
		{
			Current = new BattlePerfomanceStatistics(roomName);
		}

		public void SendStatistics()
		{
			if (App.Analytics != null && Current != null)
			{
				AnalyticsData.BattlePerfomance(Current);
			}
		}

		private void Update()
		{
			if (Current != null)
			{
				Current.UpdateFPS(Time.deltaTime);
				Current.UpdatePing(App.Net.GetPing());
			}
		}
	}
}
