/*
 * Keeps dated versions of one string so that the value in force at a given moment can be looked
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chestnut.ComplianceChecker.Services
{
	public class HistoryName
	{
		public HistoryName()
		{
			this.History = new Dictionary<DateTime, string>();
		}

		public Dictionary<DateTime, string> History { get; private set; }

		/// <summary>
		/// Returns the entry whose key is the latest one not after date: with keys on day 1 and day
		/// 10, a date on day 5 gets the day-1 value. Returns an empty string when no key qualifies.
		/// </summary>
		public string Value(DateTime date)
		{
			DateTime[] startedDates = History.Keys.Where(p => date >= p).ToArray();
			if (startedDates.Count() > 0)
			{
				DateTime maxDate = startedDates.Max();
				return History[maxDate];
			}

			return string.Empty;
		}
	}
}
