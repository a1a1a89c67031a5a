/*
 * Collects frame-rate and ping statistics one sample at a time: minimum, maximum, last value and a
 * running mean, plus a 62-bucket FPS histogram whose fullest bucket is reported as the mode.
 */
#region Импорты

using System;
using System.Linq;
using UnityEngine;

#endregion

namespace DrataVia
{
	public class BattlePerfomanceStatistics
	{
		public string roomName = string.Empty;

		public int modeFPS { get { return ModeFps(); } }

		public float maxFPS;
		/// <summary>
		/// Minimums start at 1000 so the first realistic sample replaces them.
		/// </summary>
		public float minFPS = 1000;
		public float avgFPS;
		public float lastFrameFPS;

		public int maxPhotonPing;
		public int minPhotonPing = 1000;
		public float avgPhotonPing;
		public int lastPhotonPing;

		private int totalFrames;
		private int[] histogramAccumulator = new int[62];
		private int totalPings;
		private int medianFps;

		public BattlePerfomanceStatistics(string room)
		{
			roomName = room;
		}

		public override string ToString()
		{
			string str = String.Format("Battle Statistics: FPS: min = {0}, max = {1}, average = {2}, moda = {3}\n", minFPS, maxFPS, avgFPS, modeFPS)
						 + String.Format("Photon ping: min = {0}, max = {1}, avg = {2}\n", minPhotonPing, maxPhotonPing, avgPhotonPing)
						+ "Room name = " + roomName;
			return str;
		}

		public void UpdateFPS(float deltaTime)
		{
			totalFrames++;

			lastFrameFPS = 1f / deltaTime;
			// FPS is rounded and clamped into buckets 0 to 61, so 75 FPS counts as 61 and the mode
			// never exceeds 61.
			var bucket = Mathf.Clamp(Mathf.RoundToInt(lastFrameFPS), 0, this.histogramAccumulator.Length - 1);
			this.histogramAccumulator[bucket]++;
			// Incremental mean without storing samples: an average of 30 over two frames plus a
			// new 60 gives 30 + 30 / 3 = 40.
			avgFPS += (lastFrameFPS - avgFPS) / totalFrames;

			if (minFPS > lastFrameFPS)
			{
				minFPS = lastFrameFPS;
			}
			if (maxFPS < lastFrameFPS)
			{
				maxFPS = lastFrameFPS;
			}
		}

		public void UpdatePing(int ping)
		{
			totalPings++;

			lastPhotonPing = ping;
			// Same running mean for ping; the int difference is divided as float.
			avgPhotonPing += (lastPhotonPing - avgPhotonPing) / totalPings;

			if (minPhotonPing > lastPhotonPing)
			{
				minPhotonPing = lastPhotonPing;
			}
			if (maxPhotonPing < lastPhotonPing)
			{
				maxPhotonPing = lastPhotonPing;
			}
		}

		int ModeFps()
		{
			lock (this.histogramAccumulator)
			{
				var max = this.histogramAccumulator.Max();
				// Ties go to the lowest bucket, and with no frames recorded every bucket is 0, so
				// the mode is 0.
				var bin = Array.IndexOf(this.histogramAccumulator, max);
				return bin;
			}
		}
	}
}
