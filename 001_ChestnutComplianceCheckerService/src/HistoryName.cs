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

		public string Value(DateTime date)
		{
			DateTime[] orderedDates = History.Keys.Where(p => date >= p).ToArray();
			if (orderedDates.Count() > 0)
			{
				DateTime maxDate = orderedDates.Max();
				return History[maxDate];
			}

			return string.Empty;
		}
	}
}
