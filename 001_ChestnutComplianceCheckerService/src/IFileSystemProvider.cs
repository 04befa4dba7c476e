/*
 * Abstraction the compliance checker uses to ask whether a named file exists.
 */
namespace Chestnut.ComplianceChecker.Services
{
	public interface IFileSystemProvider
	{
		bool FileExists(string fileName);
	}
}
