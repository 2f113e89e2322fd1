using System;
using System.Collections.Generic;

namespace PFExtensions
{
	/// <summary>
	/// Time helpers in seconds since the Unix epoch, and the small list and number extensions the
	/// game uses.
	/// </summary>
	public static class PFExtension
	{
		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static int GetTimestamp()
		{
			return (int)(DateTime.UtcNow - epoch).TotalSeconds;
		}

		public static DateTime TimestampToDateTime(this double timestamp)
		{
			return epoch.AddSeconds(timestamp);
		}

		/// <summary>
		/// Formats as a clock, "hh:mm:ss" with the parts asked for; hours wrap at a day, so a timestamp
		/// gives the time of day.
		/// </summary>
		public static string SecondsToTime(int seconds, bool showHours, bool showMinutes, bool showSeconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(seconds);
			List<string> parts = new List<string>();
			if (showHours)
				parts.Add(time.Hours.ToString("00"));
			if (showMinutes)
				parts.Add(time.Minutes.ToString("00"));
			if (showSeconds)
				parts.Add(time.Seconds.ToString("00"));
			return string.Join(":", parts.ToArray());
		}

		/// <summary>
		/// A random element, or the default (null) for an empty list.
		/// </summary>
		public static T GetRandomElement<T>(this IList<T> list)
		{
			if (list.Count == 0)
				return default(T);
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Removes and returns the last element.
		/// </summary>
		public static T Pop<T>(this List<T> list)
		{
			T last = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return last;
		}

		public static float ToLimited(this float value, float min, float max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
	}
}
