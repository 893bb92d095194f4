/*
 * Checks that WebLoader prefers the remote text, then a cached copy, then the shipped resource.
 * Each instance gets its own resource name and data folder through PERSISTENT_DATA_PATH, so cache
 * files are not shared between tests. Load drives the loader's coroutine by stepping Player.Frame
 * until it signals completion, and LoadAnswering first points WWW_BASE_URL at a one-request local
 * server.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Host;
using UnityEngine;
using Xunit;

public class WebLoaderTests : IDisposable
{
	class Runner : MonoBehaviour { }

	const string Url = "https://config.example/endpoint?version=1.0";
	readonly string name = "webloader_" + Guid.NewGuid().ToString("N");
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "webloader_" + Guid.NewGuid().ToString("N"));
	readonly string resource;

	public WebLoaderTests()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
		// The shipped copy is written under Resources beside the test binary, holding "shipped".
		resource = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt");
		Directory.CreateDirectory(Path.GetDirectoryName(resource));
		File.WriteAllText(resource, "shipped");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
		File.Delete(resource);
		Directory.Delete(dataPath, true);
	}

	string Load()
	{
		var loader = new WebLoader(name, Url);
		bool done = false;
		Player.Reset();
		new GameObject("runner").AddComponent<Runner>().StartCoroutine(Run(loader.LoadText(true, true), () => done = true));
		var clock = Stopwatch.StartNew();
		// Frames are stepped for at most 15 s; if the coroutine has not finished, the assert
		// fails.
		while (!done && clock.Elapsed.TotalSeconds < 15) {
			Player.Frame();
		}
		Assert.True(done);
		return loader.text;
	}

	/// <summary>
	/// Wraps the loader's routine so onDone runs only after it has fully finished.
	/// </summary>
	static IEnumerator Run(IEnumerator routine, Action onDone)
	{
		yield return routine;
		onDone();
	}

	string LoadAnswering(string answer)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using (var http = new HttpListener()) {
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			Task.Run(() => {
				var context = http.GetContext();
				byte[] body = Encoding.UTF8.GetBytes(answer);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});
			Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:" + port);
			try {
				return Load();
			} finally {
				Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
			}
		}
	}

	[Fact]
	public void TakesTheRemoteTextFirst()
	{
		Assert.Equal("remote", LoadAnswering("remote"));
	}

	[Fact]
	public void FallsBackToTheLastCachedCopy()
	{
		// With no server, Load returns the last remote text, and a newer one replaces it.
		LoadAnswering("remote 1");
		Assert.Equal("remote 1", Load());
		LoadAnswering("remote 2");
		Assert.Equal("remote 2", Load());
	}

	[Fact]
	public void FallsBackToResourcesWithoutCache()
	{
		Assert.Equal("shipped", Load());
	}
}
