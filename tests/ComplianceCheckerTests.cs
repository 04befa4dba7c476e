/*
 * Checks the list of missing documents that ComplianceCheckerService.DoCheck returns for a
 * project's dates, against a folder served over HTTP and against a provider that stores nothing.
 * The constructor installs one naming pattern per PropertyName value in the static
 * ItemsNamingHelper.PropertyNames table, so every generated path is predictable. Because xUnit
 * creates a new instance for each test, every test starts again from these patterns, which undoes
 * the dated entries one test adds. The assembly attribute turns off parallel runs for every test
 * class in the assembly, so no two tests touch the shared table at once.
 */
using System;
using System.Collections.Generic;
using Chestnut.ComplianceChecker.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComplianceCheckerTests
{
	/// <summary>
	/// Answers false for every name, so DoCheck reports every document it expects.
	/// </summary>
	private class NothingStored : IFileSystemProvider
	{
		public bool FileExists(string fileName) { return false; }
	}

	public ComplianceCheckerTests()
	{
		// Index i is cast to PropertyName, so the order must follow the enum's numeric values. For
		// example, SOD-{0} gives SOD-20261214 for 14 December, and W{1} gives W51 in that week, as
		// the later tests expect.
		string[] patterns =
		{
			"P", "Reviews", "W{1}", "Dev", "{0}/{1}", "{0}/{1}/{2}", "{0}/{1}/{2}", "{0}/{1}",
			"SOI-{1}", "EOI-{1}", "Review-{0}", "EOD-{0}", "SOD-{0}", "UseCases", "Stories", "Deploy", "Design", "Env"
		};
		for (int i = 0; i < patterns.Length; i++)
		{
			HistoryName name = new HistoryName();
			// A single entry keyed at DateTime.MinValue makes the pattern apply to every date.
			name.History[DateTime.MinValue] = patterns[i];
			ItemsNamingHelper.PropertyNames[(PropertyName)i] = name;
		}
	}

	private static DateTime Day(int month, int day)
	{
		return new DateTime(2026, month, day);
	}

	private static string[] Check(DateTime start, DateTime end, DateTime checkTo, params DateTime[] exclusions)
	{
		// A fresh service over the empty provider makes the result depend only on the dates and
		// the patterns.
		return new ComplianceCheckerService(new NothingStored()).DoCheck(start, end, checkTo, exclusions);
	}

	[Fact]
	public void DoCheckThroughTheWebStoreListsOnlyTheMissingDocuments()
	{
		using (FolderServer store = new FolderServer("P/SOI-51", "P/W51/SOD-20261214", "P/W51/EOD-20261214", "Dev/UseCases"))
		{
			string[] missing = new ComplianceCheckerService(new WebFileSystemProvider(store.Url))
				.DoCheck(Day(12, 14), Day(12, 18), Day(12, 18), new[] { Day(12, 16) });

			// SOI-51, 12-14's two documents and Dev/UseCases are stored, and 12-16 is excluded, so
			// daily documents are listed only for the 15th, 17th and 18th.
			Assert.Equal(new[]
			{
				"P/W51/SOD-20261215", "P/W51/EOD-20261215", "P/W51/SOD-20261217", "P/W51/EOD-20261217",
				"P/W51/SOD-20261218", "P/W51/EOD-20261218", "P/EOI-51", "P/Reviews/Review-51", "Dev/Stories", "Dev/Deploy", "Dev/Design", "Dev/Env"
			}, missing);
		}
	}

	[Fact]
	public void WeeksRunFromTheStartDayToFridayThenFromMonday()
	{
		// 2026-12-16 is a Wednesday; the second week starts on Monday 12-21 and ends with the project.
		string[] missing = Check(Day(12, 16), Day(12, 22), Day(12, 31), Day(12, 17));

		// Excluding 12-17 leaves 16 and 18 in week 51. Because checkTo lies past the end, both
		// weeks also list their EOI and Review documents.
		Assert.Equal(new[]
		{
			"P/SOI-51", "P/W51/SOD-20261216", "P/W51/EOD-20261216", "P/W51/SOD-20261218", "P/W51/EOD-20261218",
			"P/EOI-51", "P/Reviews/Review-51",
			"P/SOI-52", "P/W52/SOD-20261221", "P/W52/EOD-20261221", "P/W52/SOD-20261222", "P/W52/EOD-20261222",
			"P/EOI-52", "P/Reviews/Review-52", "Dev/UseCases", "Dev/Stories", "Dev/Deploy", "Dev/Design", "Dev/Env"
		}, missing);
	}

	[Fact]
	public void CheckToInsideAWeekLeavesOutLaterDaysAndTheWeekEnd()
	{
		string[] missing = Check(Day(12, 14), Day(12, 18), Day(12, 15));

		// With checkTo on Tuesday 12-15, days after it, EOI-51 and Review-51 are left out, while
		// the Dev documents are still listed.
		Assert.Equal(new[]
		{
			"P/SOI-51", "P/W51/SOD-20261214", "P/W51/EOD-20261214", "P/W51/SOD-20261215", "P/W51/EOD-20261215",
			"Dev/UseCases", "Dev/Stories", "Dev/Deploy", "Dev/Design", "Dev/Env"
		}, missing);
	}

	[Fact]
	public void APatternChangedFromADateOnNamesTheDaysFromThatDateOn()
	{
		HistoryName sod = ItemsNamingHelper.PropertyNames[PropertyName.SODFileName];
		// These entries change the shared table; the constructor replaces it before the next test.
		sod.History[Day(12, 15)] = "Start-{0}";
		sod.History[Day(12, 17)] = "Begin-{0}";

		Assert.Equal("P/W51/SOD-20261214", ItemsNamingHelper.GenerateSODName(Day(12, 14)));
		Assert.Equal("P/W51/Start-20261216", ItemsNamingHelper.GenerateSODName(Day(12, 16)));
		Assert.Equal("P/W51/Begin-20261218", ItemsNamingHelper.GenerateSODName(Day(12, 18)));
		// A date before the earliest key finds no pattern and gives an empty name.
		Assert.Equal(string.Empty, new HistoryName { History = { { Day(12, 15), "x" } } }.Value(Day(12, 14)));
	}

	[Theory]
	[InlineData(2026, 1, 1, 1)]  // the year starts on a Thursday: its first days are week 1
	[InlineData(2026, 1, 5, 2)]
	[InlineData(2027, 1, 1, 0)]  // the year starts on a Friday: its first days belong to no week of it
	[InlineData(2027, 1, 4, 1)]
	public void WeekOfYearCountsWeeksFromMonday(int year, int month, int day, int week)
	{
		// Counting from Monday 2026-01-05 as the start of week 2, Monday 2026-12-14 is 343 days,
		// or 49 weeks, later, which gives week 51 as in the paths above.
		Assert.Equal(week, ItemsNamingHelper.CalculateWeekOfYear(new DateTime(year, month, day)));
	}

	[Fact]
	public void FileExistsIsTrueOnlyFor200()
	{
		using (FolderServer store = new FolderServer("here.doc"))
		{
			WebFileSystemProvider provider = new WebFileSystemProvider(store.Url);
			Assert.True(provider.FileExists("here.doc"));
			Assert.False(provider.FileExists("gone.doc"));
		}
		// A port from FreePort has no server started on it, so a failed connection also yields
		// false, like the 404 for the absent file.
		Assert.False(new WebFileSystemProvider("http://127.0.0.1:" + FolderServer.FreePort() + "/").FileExists("here.doc"));
	}
}
