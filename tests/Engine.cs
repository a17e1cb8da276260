using System;
using System.IO;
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

	public virtual void Dispose() => Directory.Delete(Application.persistentDataPath, true);
}
