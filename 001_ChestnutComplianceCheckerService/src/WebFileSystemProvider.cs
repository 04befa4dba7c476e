/*
 * Checks whether a file exists by requesting it over the network relative to a base URI; an OK
 * response counts as present.
 */
using System;
using System.Net;

namespace Chestnut.ComplianceChecker.Services
{
	public class WebFileSystemProvider: IFileSystemProvider
	{
		private Uri baseUri;

		public WebFileSystemProvider(string basePath)
		{
			this.baseUri = new Uri(basePath);
		}

		/// <summary>
		/// Relative resolution follows standard URI rules, so without a trailing slash on basePath
		/// its last segment is replaced by fileName. GetResponse throws WebException for error
		/// statuses and failed connections, and these map to false.
		/// </summary>
		public bool FileExists(string fileName)
		{
			Uri fullUri = new Uri(baseUri, fileName);
			WebRequest request = WebRequest.Create(fullUri);
			request.Credentials = new NetworkCredential("BUILD_Service", "<password>");
			
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					return response.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (WebException)
			{
				return false;
			}
		}
	}
}
