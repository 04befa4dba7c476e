/*
 * Fills the static ItemsNamingHelper.PropertyNames with a pattern for every PropertyName, then
 * adds the dated patterns given on the command line and collects the excluded days. Only after
 * that does it run ComplianceCheckerService over the base URL and print what DoCheck returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Chestnut.ComplianceChecker.Services;

namespace ComplianceCheck
{
	/// <summary>
	/// Usage: ComplianceCheck BASE_URL PROJECT_START PROJECT_END CHECK_TO [EXCLUDED_DAY | NAME@FROM=PATTERN]...
	/// Dates are yyyy-MM-dd. NAME@FROM=PATTERN puts a PropertyName's pattern in force from FROM on.
	/// Prints each missing document, one a line.
	/// </summary>
	public static class Program
	{
		// One pattern for every PropertyName, in the order of that enum.
		private static readonly string[] Patterns =
		{
			"Process", "Reviews", "{0}-W{1:00}", "Development",
			"{0}/Weekly/{1}", "{0}/Daily/{1}/{2}", "{0}/{1}/{2}", "{0}/{1}",
			"SOI-{0}-W{1:00}.doc", "EOI-{0}-W{1:00}.doc", "Review-W{0:00}.doc", "EOD-{0}.doc", "SOD-{0}.doc",
			"UseCases.vsd", "UserStories.doc", "Deployment.vsd", "Architecture.vsd", "DevelopmentEnvironment.doc"
		};

		public static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("usage: ComplianceCheck BASE_URL PROJECT_START PROJECT_END CHECK_TO [EXCLUDED_DAY | NAME@FROM=PATTERN]...");
				return 2;
			}

			// The cast ties an index in Patterns to the enum's value, so Patterns[0] serves the
			// member whose value is 0, and reordering either one breaks the match.
			for (int i = 0; i < Patterns.Length; i++)
			{
				HistoryName name = new HistoryName();
				name.History[DateTime.MinValue] = Patterns[i];
				ItemsNamingHelper.PropertyNames[(PropertyName)i] = name;
			}

			List<DateTime> exclusions = new List<DateTime>();
			for (int i = 4; i < args.Length; i++)
			{
				// An argument is a pattern only when it has an '@' and its first '=' comes after
				// it. Otherwise it must parse as an excluded day; a missing '=' gives -1, which is
				// less than any found '@'.
				int at = args[i].IndexOf('@'), equals = args[i].IndexOf('=');
				if (at < 0 || equals < at)
				{
					exclusions.Add(ParseDate(args[i]));
					continue;
				}
				// Enum.Parse is case-sensitive and throws on an unknown name. FROM is the text
				// between '@' and '=', and if the same property and date are given twice, the last
				// pattern wins.
				PropertyName property = (PropertyName)Enum.Parse(typeof(PropertyName), args[i].Substring(0, at));
				ItemsNamingHelper.PropertyNames[property].History[ParseDate(args[i].Substring(at + 1, equals - at - 1))] = args[i].Substring(equals + 1);
			}

			ComplianceCheckerService service = new ComplianceCheckerService(new WebFileSystemProvider(args[0]));
			foreach (string missing in service.DoCheck(ParseDate(args[1]), ParseDate(args[2]), ParseDate(args[3]), exclusions.ToArray()))
			{
				Console.WriteLine(missing);
			}
			return 0;
		}

		private static DateTime ParseDate(string text)
		{
			return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
	}
}
