/*
 * Serves a temporary folder of written files over HTTP on a free loopback port, answering from a
 * background thread until Dispose removes everything.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Serves a folder over HTTP on 127.0.0.1, as the document store does: 200 for a file, 404 otherwise.
public sealed class FolderServer : IDisposable
{
	private readonly HttpListener listener = new HttpListener();
	public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
	public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

	public FolderServer(params string[] files)
	{
		foreach (string file in files)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, file)));
			File.WriteAllText(Path.Combine(Root, file), file);
		}
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				try
				{
					HttpListenerContext context = listener.GetContext();
					// AbsolutePath starts with a slash, so /a/b.txt maps to Root/a/b.txt; only the
					// status is sent, with no body.
					context.Response.StatusCode = File.Exists(Root + context.Request.Url.AbsolutePath) ? 200 : 404;
					context.Response.Close();
				}
				catch (Exception) { }
			}
		}) { IsBackground = true }.Start();
	}

	public static int FreePort()
	{
		// Port 0 lets the operating system choose an unused port, which is read back and released
		// for the caller.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public void Dispose()
	{
		// Closing the listener makes the blocked GetContext throw, which is swallowed, and the
		// loop then stops.
		listener.Close();
		Directory.Delete(Root, true);
	}
}
