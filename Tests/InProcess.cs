using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

// Base of the tests that run the game's classes in this process on the engine stand-in: a fresh save data folder
// and the shipped config for each test; the objects a test makes are destroyed after it.
public abstract class InProcess : IDisposable
{
	readonly string data = Directory.CreateTempSubdirectory("prefs-").FullName;
	readonly List<Object> made = new List<Object>();

	// Runs coroutines for the tests.
	protected class Runner : MonoBehaviour { }

	protected InProcess()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		AppConfig.Initialize("Config/Config");
		// Before any download: the engine's HTTP client reads HTTP_PROXY once.
		Remote.Serve(null);
	}

	// A config of just these JSON values in place of the shipped one.
	protected static void Config(string json)
	{
		string path = "Tests/Config" + json.GetHashCode();
		Host.RegisterResource(path, new TextAsset(json));
		AppConfig.Initialize(path);
	}

	protected GameObject Make(string name, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(active);
		made.Add(go);
		return go;
	}

	protected T Make<T>(bool active = true) where T : Component
	{
		return Make(typeof(T).Name, active).AddComponent<T>();
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Host.Frame();
	}

	public virtual void Dispose()
	{
		foreach (Object o in made) Object.Destroy(o);
		Host.Frame();
		Directory.Delete(data, true);
	}
}
