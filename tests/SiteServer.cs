/*
 * Runs a site through the repository's serve-site script on a free port and sends it HTTP
 * requests. The constructor may first copy the site to a temporary folder, then starts the script
 * and polls until it answers. Requests share one cookie container, and Dispose stops the process
 * and removes any copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

// Starts a site folder with the README's start command (serve-site) and sends it requests.
public sealed class SiteServer : IDisposable
{
	public sealed class Answer
	{
		public int Status;
		public string Body;
		public string Location;
	}

	public static readonly string RepositoryRoot = FindRoot(Path.GetDirectoryName(typeof(SiteServer).Assembly.Location));
	private readonly Process process;
	private readonly string copied;
	public readonly CookieContainer Cookies = new CookieContainer();
	public readonly string Url;

	/// <summary>Serves a copy of the site folder (less obj/ and its databases) when asked, so that it starts empty.</summary>
	public SiteServer(string siteFolder, bool copy = false)
	{
		if (copy)
		{
			string source = Path.Combine(RepositoryRoot, siteFolder), target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				// For a source of /repo/site, /repo/site/obj/x becomes obj/x, which the next check
				// skips.
				string relative = file.Substring(source.Length + 1);
				if (relative.StartsWith("obj/") || relative.EndsWith(".sqlite"))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(target, relative)));
				File.Copy(file, Path.Combine(target, relative));
			}
			siteFolder = copied = target;
		}
		int port = FolderServer.FreePort();
		Url = "http://127.0.0.1:" + port;
		// exec makes bash replace itself with the script, so process.Id is the process that
		// Dispose signals.
		process = Process.Start(new ProcessStartInfo("bash", "-c 'exec ./serve-site " + siteFolder + " " + port + " >/dev/null 2>&1'")
		{
			WorkingDirectory = RepositoryRoot,
			UseShellExecute = false
		});
		// Polls every half second for up to two minutes; a 502 or a connection failure means the
		// site is not up yet.
		DateTime deadline = DateTime.Now.AddSeconds(120);
		while (true)
		{
			try
			{
				if (Send("/favicon.ico").Status != 502)
					return;
			}
			catch (WebException) { }
			if (DateTime.Now > deadline)
				throw new TimeoutException(siteFolder + " did not start");
			Thread.Sleep(500);
		}
	}

	private static string FindRoot(string folder)
	{
		// TrimEnd('/') stops a trailing slash from making GetDirectoryName return the same folder.
		return File.Exists(Path.Combine(folder, "Backend.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));
	}

	/// <summary>GETs the path, or POSTs the form when one is given; redirects are not followed.</summary>
	public Answer Send(string path, string form = null, string referrer = null)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + path);
		request.AllowAutoRedirect = false;
		request.Referer = referrer;
		request.CookieContainer = Cookies;
		if (form != null)
		{
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			byte[] bytes = Encoding.UTF8.GetBytes(form);
			using (Stream stream = request.GetRequestStream())
				stream.Write(bytes, 0, bytes.Length);
		}
		HttpWebResponse response;
		try
		{
			response = (HttpWebResponse)request.GetResponse();
		}
		catch (WebException e) when (e.Response != null)
		{
			response = (HttpWebResponse)e.Response;
		}
		using (response)
		using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			return new Answer { Status = (int)response.StatusCode, Body = reader.ReadToEnd(), Location = response.Headers["Location"] };
	}

	public void Dispose()
	{
		// SIGTERM asks the script to stop, then up to 20 seconds are allowed for it to exit before
		// the copy is deleted.
		Process.Start("kill", "-TERM " + process.Id).WaitForExit();
		process.WaitForExit(20000);
		if (copied != null)
			Directory.Delete(copied, true);
	}
}
