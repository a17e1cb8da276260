using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine world for each test: no objects, prefs in a new folder.
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineLoop.Reset();
		EngineLoop.Echo = false;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		Scenes.Register();
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Step(1f / 30f);
	}

	// Runs frames until the condition holds (replies come over real HTTP); false after the time limit.
	protected static bool RunUntil(Func<bool> condition, double seconds = 20)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			Frames(1);
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	public virtual void Dispose() => Directory.Delete(Application.persistentDataPath, true);
}

// A test against the backend stand-in, in-process on a free port: the client posts to it, and so does the
// realtime room's web RPC.
public abstract class ServerTest : EngineTest
{
	protected readonly BackendServer server;

	// New clubs are made from seed.json with the overlay's game data, if any, laid over it.
	protected ServerTest(JObject overlay = null)
	{
		server = new BackendServer(overlay == null ? "seed.json" : SeedFile(overlay));
		server.Start(0);
		AjaxRequest.serverUrl = server.BaseUrl;
		Photon.Realtime.LoadBalancingClient.WebServiceUrl = server.BaseUrl;
	}

	// A seed file of the overlay's game data, in the test's own folder.
	internal static string SeedFile(JObject overlay)
	{
		string file = Path.Combine(Application.persistentDataPath, "overlay.json");
		File.WriteAllText(file, new JObject { ["gameData"] = overlay }.ToString());
		return file;
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}
}
