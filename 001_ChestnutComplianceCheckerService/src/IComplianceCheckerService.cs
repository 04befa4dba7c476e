/*
 * Contract for listing the expected documents missing over a project span, optionally skipping
 * excluded days.
 */
using System;

namespace Chestnut.ComplianceChecker.Services
{
	public interface IComplianceCheckerService
	{
		string[] DoCheck(DateTime projectStart, DateTime projectEnd, DateTime today);
		string[] DoCheck(DateTime projectStart, DateTime projectEnd, DateTime today, DateTime[] exclusions);
	}
}
