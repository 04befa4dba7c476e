/*
 * Builds the path of each expected process document from format templates kept in a static table
 * keyed by PropertyName. Each entry is a HistoryName, so a template can change over time. Each
 * generator reads the templates in force on the given date and fills a file-name template with the
 * year, week number or day. It then places the result into a location template. Every key a
 * generator reads must be registered beforehand, because a missing key makes the dictionary
 * indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Chestnut.ComplianceChecker.Services
{
	/// <summary>
	/// Keys into PropertyNames; folder, location and file-name templates are looked up by these
	/// values.
	/// </summary>
	public enum PropertyName : int
	{
		GenericProcessFolder = 0,
		ReviewsFolderName = 1,
		WeekFolderName = 2,
		DevelopmentFolderName = 3,
		WeeklyProcessLocation = 4,
		DailyProcessLocation = 5,
		ReviewProcessLocation = 6,
		DevelopmentProcessLocation = 7,
		SOIFileName = 8,
		EOIFileName = 9,
		ReviewFileName = 10,
		EODFileName = 11,
		SODFileName = 12,
		UseCaseDiagramFileName = 13,
		UserStoriesFileName = 14,
		DeploymentDiagramFileName = 15,
		ArchitectureDiagramFileName = 16,
		DevelopmentEnvironmentFileName = 17
	}

	public static class ItemsNamingHelper
	{
		/// <summary>
		/// Static, so every caller shares it. Nothing in this class adds entries, so setup code
		/// must supply a HistoryName for each key the generators read.
		/// </summary>
		private static Dictionary<PropertyName, HistoryName> propertyNames =
			new Dictionary<PropertyName, HistoryName>();

		public static Dictionary<PropertyName, HistoryName> PropertyNames
		{
			get { return ItemsNamingHelper.propertyNames; }
			private set { }
		}

		/// <summary>
		/// Counts Monday-started weeks, with the leading partial week counted as week 1 only when
		/// it is long enough.
		/// </summary>
		public static int CalculateWeekOfYear(DateTime date)
		{
			int dayInYear = date.DayOfYear;
			int weekInYear;

			int weekStartDay = (int)new DateTime(date.Year, 1, 1).DayOfWeek;
			// Day of the year that closes the leading partial week, which is 8 minus the weekday
			// number of January 1; later days fall into 7-day blocks.
			int weekStartFromJanuary = 8 - weekStartDay;
			weekInYear = (int)Math.Ceiling((dayInYear - weekStartFromJanuary)/7D);
			
			// If January 1 is a Monday, this value is 7. Day 1 gives ceiling(-6/7) = 0, raised to
			// 1, and day 8 gives ceiling(1/7) = 1, raised to 2.
			if (weekStartFromJanuary >= 4)
			{
				weekInYear++;
			}

			return weekInYear;
		}

		/// <summary>
		/// The SOI template takes {0} the year and {1} the week number. The weekly location
		/// template takes {0} the generic folder and {1} the file. An empty template yields an
		/// empty string, which callers skip.
		/// </summary>
		public static string GenerateSOIName(DateTime today)
		{
			string soiFileName = PropertyNames[PropertyName.SOIFileName].Value(today);
			string weeklyPath = PropertyNames[PropertyName.WeeklyProcessLocation].Value(today);
			string genericPath = PropertyNames[PropertyName.GenericProcessFolder].Value(today);

			// Held as a double but always whole, so it formats with no decimals.
			double weekInYear = CalculateWeekOfYear(today);

			string soiFile = string.Format(CultureInfo.InvariantCulture, 
				soiFileName, today.Year, weekInYear);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				weeklyPath, genericPath, soiFile);
			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateSOIName, using the EOI template.
		/// </summary>
		public static string GenerateEOIName(DateTime today)
		{
			string eoiFileName = PropertyNames[PropertyName.EOIFileName].Value(today);
			string weeklyPath = PropertyNames[PropertyName.WeeklyProcessLocation].Value(today);
			string genericPath = PropertyNames[PropertyName.GenericProcessFolder].Value(today);

			double weekInYear = CalculateWeekOfYear(today);

			string eoiFile = string.Format(CultureInfo.InvariantCulture, 
				eoiFileName, today.Year, weekInYear);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				weeklyPath, genericPath, eoiFile);
			return fileName;
		}

		/// <summary>
		/// The review file template takes only {0}, the week number. The review location template
		/// takes {0} the generic folder, {1} the reviews folder and {2} the file.
		/// </summary>
		public static string GenerateReviewName(DateTime today)
		{
			string reviewsFolder = PropertyNames[PropertyName.ReviewsFolderName].Value(today);
			string reviewFileName = PropertyNames[PropertyName.ReviewFileName].Value(today);
			string reviewPath = PropertyNames[PropertyName.ReviewProcessLocation].Value(today);
			string genericPath = PropertyNames[PropertyName.GenericProcessFolder].Value(today);

			double weekInYear = CalculateWeekOfYear(today);
			string reviewFile = string.Format(CultureInfo.InvariantCulture, 
				reviewFileName, weekInYear);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				reviewPath, genericPath, reviewsFolder, reviewFile);
			return fileName;
		}

		/// <summary>
		/// The week folder template takes {0} the year and {1} the week number; daily names use it
		/// as their middle path part.
		/// </summary>
		public static string GenerateWeekFolderName(DateTime today)
		{
			string weekFolderName = PropertyNames[PropertyName.WeekFolderName].Value(today);
			double weekInYear = CalculateWeekOfYear(today);
			string weekFolder = string.Format(CultureInfo.InvariantCulture, 
				weekFolderName, today.Year, weekInYear);
			return weekFolder;
		}

		/// <summary>
		/// The EOD template takes {0}, the date text produced by the "yyyMMdd" pattern. The daily
		/// location template takes {0} the generic folder, {1} the week folder and {2} the file.
		/// </summary>
		public static string GenerateEODName(DateTime today)
		{
			string eodFileName = PropertyNames[PropertyName.EODFileName].Value(today);
			string processLocation = PropertyNames[PropertyName.DailyProcessLocation].Value(today);
			string genericPath = PropertyNames[PropertyName.GenericProcessFolder].Value(today);

			string dayFileName = string.Format(CultureInfo.InvariantCulture,
				eodFileName, today.ToString("yyyMMdd", CultureInfo.InvariantCulture));
			string weekFolderName = GenerateWeekFolderName(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, genericPath, weekFolderName, dayFileName);

			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateEODName, using the SOD template.
		/// </summary>
		public static string GenerateSODName(DateTime today)
		{
			string sodFileName = PropertyNames[PropertyName.SODFileName].Value(today);
			string processLocation = PropertyNames[PropertyName.DailyProcessLocation].Value(today);
			string genericPath = PropertyNames[PropertyName.GenericProcessFolder].Value(today);

			string dayFileName = string.Format(CultureInfo.InvariantCulture,
				sodFileName, today.ToString("yyyMMdd", CultureInfo.InvariantCulture));
			string weekFolderName = GenerateWeekFolderName(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, genericPath, weekFolderName, dayFileName);

			 return fileName;
		}

		/// <summary>
		/// Development locations take {0} the development folder and {1} the file, with no generic
		/// folder. The date only selects template versions.
		/// </summary>
		public static string GenerateUseCaseDiagramName(DateTime today)
		{
			string processLocation = PropertyNames[PropertyName.DevelopmentProcessLocation].Value(today);
			string developmentFolder = PropertyNames[PropertyName.DevelopmentFolderName].Value(today);
			string useCaseDiagramFileName = PropertyNames[PropertyName.UseCaseDiagramFileName].Value(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, developmentFolder, useCaseDiagramFileName);

			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateUseCaseDiagramName, using the user stories template.
		/// </summary>
		public static string GenerateUserStoriesFileName(DateTime today)
		{
			string processLocation = PropertyNames[PropertyName.DevelopmentProcessLocation].Value(today);
			string developmentFolder = PropertyNames[PropertyName.DevelopmentFolderName].Value(today);
			string userStoriesFileName = PropertyNames[PropertyName.UserStoriesFileName].Value(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, developmentFolder, userStoriesFileName);

			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateUseCaseDiagramName, using the deployment diagram template.
		/// </summary>
		public static string GenerateDeploymentDiagramFileName(DateTime today)
		{
			string processLocation = PropertyNames[PropertyName.DevelopmentProcessLocation].Value(today);
			string developmentFolder = PropertyNames[PropertyName.DevelopmentFolderName].Value(today);
			string deploymentDiagramFileName = PropertyNames[PropertyName.DeploymentDiagramFileName].Value(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, developmentFolder, deploymentDiagramFileName);

			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateUseCaseDiagramName, using the architecture diagram template.
		/// </summary>
		public static string GenerateArchitectureDiagramFileName(DateTime today)
		{
			string processLocation = PropertyNames[PropertyName.DevelopmentProcessLocation].Value(today);
			string developmentFolder = PropertyNames[PropertyName.DevelopmentFolderName].Value(today);
			string architectureDiagramFileName = PropertyNames[PropertyName.ArchitectureDiagramFileName].Value(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, developmentFolder, architectureDiagramFileName);

			return fileName;
		}

		/// <summary>
		/// Same layout as GenerateUseCaseDiagramName, using the development environment template.
		/// </summary>
		public static string GenerateDevelopmentEnvironmentFileName(DateTime today)
		{
			string processLocation = PropertyNames[PropertyName.DevelopmentProcessLocation].Value(today);
			string developmentFolder = PropertyNames[PropertyName.DevelopmentFolderName].Value(today);
			string developmentEnvironmentFileName = PropertyNames[PropertyName.DevelopmentEnvironmentFileName].Value(today);
			string fileName = string.Format(CultureInfo.InvariantCulture, 
				processLocation, developmentFolder, developmentEnvironmentFileName);
			return fileName;
		}
	}
}
