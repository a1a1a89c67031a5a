/*
 * Collects ping samples for one battle and reports them as a single analytics event when the
 * battle ends. BattleStarted clears old samples and starts PingCoroutine through Boot. The
 * coroutine reads DrataVia.App.Net.GetPing and appends each value to _battlePings. BattleFinished
 * stops the coroutine, sends the metrics if any sample exists, and clears the list again.
 * SendMetrics posts the integer average plus one count for each bucket in _pingStatistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Pirates.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Pirates.Scripts.Analytics
{
	public class BattlePingAnalytics
	{
		public const float PING_RATE_TIME = 10f;

		private const string EVENT_NAME = "PhotonNetwork.Ping";
		private const string PARAM_AVERAGE_PING = "average_ping";
		
		/// <summary>
		/// Each bucket includes its lower bound and excludes its upper bound, so a ping of exactly
		/// 50 counts under "50-150", not "0-50".
		/// </summary>
		private readonly PingStatistic[] _pingStatistics = new PingStatistic[]
		{
			new PingStatistic("0-50", 0, 50),
			new PingStatistic("50-150", 50, 150),
			new PingStatistic("150-250", 150, 250),
			new PingStatistic("250-500", 250, 500),
			new PingStatistic("500+", 500, int.MaxValue)
		};
		
		private List<int> _battlePings;
		private Coroutine _pingCoroutine;
		private WaitForSeconds _waitRateTime;

		public BattlePingAnalytics()
		{
			_battlePings = new List<int>(100);
			_waitRateTime = new WaitForSeconds(PING_RATE_TIME);
		}
		
		public void BattleStarted()
		{
			Reset();
			_pingCoroutine = Boot.StartCoRoutine(PingCoroutine());
		}

		public void BattleFinished()
		{
			if(_pingCoroutine != null)
				Boot.StopCoRoutine(_pingCoroutine);

			// With no samples the event is skipped, which also keeps SendMetrics from dividing by
			// a zero count.
			if (_battlePings.Count > 0)
			{
				SendMetrics();
			}
			
			Reset();
		}

		private void SendMetrics()
		{
			Dictionary<string, object> paramsDic = new Dictionary<string, object>();
			
			// Integer division truncates: samples 40, 45 and 60 sum to 145, giving an average of
			// 48.
			int averagePing = _battlePings.Sum(a => a) / _battlePings.Count;
			Debug.Log(string.Format("average ping={0}",averagePing));
			paramsDic.Add(PARAM_AVERAGE_PING, averagePing);

			for (int i = 0; i < _pingStatistics.Length; i++)
			{
				PingStatistic pingStat = _pingStatistics[i];
				int count = _battlePings.Count(a => a >= pingStat.minPing && a < pingStat.maxPing);
				paramsDic.Add(pingStat.paramName, count);
			}
			
			DrataVia.AnalyticsData.Event(EVENT_NAME, paramsDic);
		}
		
		private void Reset()
		{
			_battlePings.Clear();
			
			if (_pingCoroutine != null)
				Boot.StopCoRoutine(_pingCoroutine);
		}

		IEnumerator PingCoroutine()
		{
			// A sample is taken at once, then one every PING_RATE_TIME seconds, reusing the single
			// WaitForSeconds built in the constructor.
			while (true)
			{
				int ping = DrataVia.App.Net.GetPing();
				_battlePings.Add(ping);
				
				yield return _waitRateTime;
			}
		}
	}

	public class PingStatistic
	{
		public readonly string paramName;
		public readonly int minPing;
		public readonly int maxPing;

		public PingStatistic(string name, int minPing, int maxPing)
		{
			this.paramName = name;
			this.minPing = minPing;
			this.maxPing = maxPing;
		}
	}
}
