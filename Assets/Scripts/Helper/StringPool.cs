/*
 * Caches formatted strings for integers so UI code that shows the same score, time or FPS value
 * again gets the stored string instead of a new one. Each kind has its own dictionary that grows
 * by one entry per distinct value and only shrinks on Reset.
 */
using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public static class StringPool
    {
        private static readonly Dictionary<int, string> scoreNumberPool = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> timeNumberPool = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> simpleNumberPool = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> fpsNumberPool = new Dictionary<int, string>();

        public static string GetScoreNumber(this int i)
        {
            string s;
            if (scoreNumberPool.TryGetValue(i, out s))
            {
                return s;
            }

            // Literal spaces group digits in threes, e.g. 1234567 becomes 1 234 567; short numbers
            // can keep leading blanks from the pattern, which Trim removes.
            scoreNumberPool.Add(i, s = string.Format("{0:### ### ##0}", i).Trim());

			return s;
        }

		public static string FormatScoreNumber(int i)
		{
			// Not cached and not trimmed, so leading blanks stay.
			return string.Format("{0:### ### ##0}", i);
		}

        public static string GetTimeNumber(int seconds)
        {
            string s;
            if (timeNumberPool.TryGetValue(seconds, out s))
            {
                return s;
            }
            
            // Minutes and seconds padded to two digits: 125 gives 02:05, and 6000 gives 100:00.
            timeNumberPool.Add(seconds, s = string.Format("{0,2:d2}:{1,2:d2}", seconds / 60, seconds % 60));

			return s;
        }

		public static string GetSimpleNumber(int i)
		{
			string s;
			if (simpleNumberPool.TryGetValue(i, out s))
			{
				return s;
			}

			simpleNumberPool.Add(i, s = string.Format("{0}", i));

			return s;
		}

        public static string GetFpsNumber(int i)
        {
            string s;
            if (fpsNumberPool.TryGetValue(i, out s))
            {
                return s;
            }
            
            fpsNumberPool.Add(i, s = string.Format("FPS: {0}", i));

            return s;
        }

        public static void Reset()
        {
            scoreNumberPool.Clear();
            timeNumberPool.Clear();
            simpleNumberPool.Clear();
            fpsNumberPool.Clear();
        }
    }
}
