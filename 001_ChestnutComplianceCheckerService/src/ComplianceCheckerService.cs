/*
 * Lists the expected process documents that do not exist. It builds each path name through
 * ItemsNamingHelper and asks the injected IFileSystemProvider whether that file exists. DoCheck
 * splits the project span into weeks and runs the weekly check for each one, then runs the
 * development check for the project start. Results therefore come week by week, followed by the
 * development items. Names that resolve to an empty string are dropped before the provider is
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chestnut.ComplianceChecker.Services
{
	public class ComplianceCheckerService : IComplianceCheckerService
	{
		/// <summary>
		/// Only FileExists is used, and each non-empty generated name costs one call.
		/// </summary>
		private IFileSystemProvider provider;

		public ComplianceCheckerService(IFileSystemProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// The date selects which template versions in ItemsNamingHelper.PropertyNames apply;
		/// DoCheck passes the project start. An empty name means no template was in force on that
		/// date, so it is skipped.
		/// </summary>
		public string[] DoDevelopmentCheck(DateTime today)
		{
			List<string> items = new List<string>
			                     	{
			                     		ItemsNamingHelper.GenerateUseCaseDiagramName(today),
			                     		ItemsNamingHelper.GenerateUserStoriesFileName(today),
			                     		ItemsNamingHelper.GenerateDeploymentDiagramFileName(today),
			                     		ItemsNamingHelper.GenerateArchitectureDiagramFileName(today),
			                     		ItemsNamingHelper.GenerateDevelopmentEnvironmentFileName(today),
			                     	};

			List<string> missingFiles = new List<string>();
			foreach (string item in items)
			{
				if (!string.IsNullOrEmpty(item) && !provider.FileExists(item))
				{
					missingFiles.Add(item);
				}
			}

			return missingFiles.ToArray();
		}

		public string[] DoWeeklyCheck(DateTime startOfWeek, DateTime endOfWeek, DateTime today, DateTime[] exclusions)
		{
			// Every name returned here is already non-empty, so each one is checked without a
			// further test.
			string[] weeklyFiles = GenerateWeeklyFiles(startOfWeek, endOfWeek, today, exclusions);

			List<string> missingFiles = new List<string>();
			foreach (string item in weeklyFiles)
			{
				if (!provider.FileExists(item))
				{
					missingFiles.Add(item);
				}
			}

			return missingFiles.ToArray();
		}
		
		/// <summary>
		/// Lists the start-of-week name, then daily names up to the earlier of checkToDate and
		/// weekEnd. For example, a Monday-to-Friday week checked on Wednesday yields the SOI name
		/// plus SOD and EOD names for Monday to Wednesday, with no EOI or review names.
		/// </summary>
		private static string[] GenerateWeeklyFiles(
			DateTime weekStart,
			DateTime weekEnd,
			DateTime checkToDate,
			DateTime[] exclusions)
		{
			DateTime calculateWeekEnd = (checkToDate < weekEnd) ? checkToDate : weekEnd;
			List<string> list = new List<string>();

			string soi = ItemsNamingHelper.GenerateSOIName(weekStart);
			if (!string.IsNullOrEmpty(soi))
			{
				list.Add(soi);
			}

			// The loop variable keeps weekStart's time of day, so the bound compares full DateTime
			// values. date.Date strips the time for the exclusion match, so exclusions must hold
			// midnight values to match.
			for (DateTime date = weekStart; date <= calculateWeekEnd; date = date.AddDays(1))
			{
				if ((exclusions == null) || !exclusions.Contains(date.Date))
				{

					string sod = ItemsNamingHelper.GenerateSODName(date);
					if (!string.IsNullOrEmpty(sod))
					{
						list.Add(sod);
					}
					string eod = ItemsNamingHelper.GenerateEODName(date);
					if (!string.IsNullOrEmpty(eod))
					{
						list.Add(eod);
					}
				}
			}

			// EOI and review names are expected only once the check date reaches the week end.
			// Both are named from weekStart, not from the last day.
			if (checkToDate >= weekEnd)
			{
				string eoi = ItemsNamingHelper.GenerateEOIName(weekStart);
				if (!string.IsNullOrEmpty(eoi))
				{
					list.Add(eoi);
				}
				string review = ItemsNamingHelper.GenerateReviewName(weekStart);
				if (!string.IsNullOrEmpty(review))
				{
					list.Add(review);
				}
			}

			return list.ToArray();
		}

		public string[] DoCheck(DateTime projectStart, DateTime projectEnd, DateTime checkToDate)
		{
			string[] results = DoCheck(projectStart, projectEnd, checkToDate, null);
			return results;
		}

		public string[] DoCheck(DateTime projectStart, DateTime projectEnd, DateTime checkToDate, DateTime[] exclusions)
		{
			List<string> missFiles = new List<string>();

			// Each step adds 8 minus the weekday number, so Monday (1) advances 7 days and
			// Wednesday (3) advances 5, landing on the next Monday.
			for (DateTime startOfWeek = projectStart;
				startOfWeek < projectEnd;
				startOfWeek = startOfWeek.AddDays(7 - ((int)startOfWeek.DayOfWeek - 1)))
			{
				// Distance to Friday, which is 4 from Monday. The resulting end is clipped to
				// projectEnd, so the last week stops at the project end.
				int daysIncrement = DayOfWeek.Friday - startOfWeek.DayOfWeek;

				DateTime endOfWeek = (startOfWeek.AddDays(daysIncrement) < projectEnd) ? startOfWeek.AddDays(daysIncrement) : projectEnd;

				string[] missingFilesInWeek = DoWeeklyCheck(startOfWeek, endOfWeek, checkToDate, exclusions);
				missFiles.AddRange(missingFilesInWeek);
			}

			// Development items are named from projectStart, so the template versions in force
			// then are used. They are appended after all weekly results.
			string[] developmentItems = DoDevelopmentCheck(projectStart);

			missFiles.AddRange(developmentItems);

			return missFiles.ToArray();
		}
	}
}
