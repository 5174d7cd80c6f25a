/*
 * Exercises the framework's other parts as a library on the in-process engine: crash reports,
 * analytics, the cross-thread action queue, debug drawing, scene changes, singletons and spawn
 * points, engine extension methods, cameras used for captures and masks, and per-platform
 * components. Nested test classes supply an analytics provider, a scene flow and a render counter
 * that record what the framework calls on them. Each test advances the engine with Frames and
 * checks the objects, logs and files that result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cydalor.Core.Async;
using UnityEngine;
using Xunit;
using Analytics = Cydalor.Core.Analytics.Analytics;
using Object = UnityEngine.Object;

// The framework as a library, each part through its own code (the scheduler and tasks: CoreTests).
public class FrameworkTests : InProcess
{
	/// <summary>
	/// Its Init reports failure at once through initFailedCallback, so the framework's failure path
	/// is the one tested. Events are recorded as "name key=value,…".
	/// </summary>
	class Provider : AnalyticsProvider
	{
		public List<string> log = new List<string>();

		public override void Init() { initFailedCallback(this); }
		public override void LogEvent(string name, Dictionary<string, string> p) { log.Add(name + " " + string.Join(",", p.Select(x => x.Key + "=" + x.Value))); }
		public override void StartTimedEvent(string name, Dictionary<string, string> p) { }
		public override void EndTimedEvent(string name, Dictionary<string, string> p) { }
		public override void LogError(string text, Exception e) { log.Add("error " + text); }
	}

	/// <summary>
	/// Records each scene entry as "previous &gt; loaded", followed by the level argument when data
	/// is passed. The list is static, so it outlives each scene's fresh Flow instance.
	/// </summary>
	class Flow : AppFlow
	{
		public static List<string> entered = new List<string>();

		public override void OnEnteredScene(string comingFrom, Dictionary<string, object> data)
		{
			entered.Add(comingFrom + " > " + Application.loadedLevelName + (data == null ? "" : " " + data["level"]));
		}
	}

	/// <summary>
	/// Counts OnPreRender calls, i.e. how often the camera on its object renders.
	/// </summary>
	class Rendered : MonoBehaviour
	{
		public int count;

		void OnPreRender() { count++; }
	}

	class Single : SingletonBehaviour<Single> { }

	[Fact]
	public void LoggerSendsReportsToTheServer()
	{
		// Reports are only sent with a release profile and reporting turned on.
		BuildConfig.SetBuildProfile(BuildProfile.Release);
		BuildConfig.ReportingEnabled = true;
		Platform.Init();
		try
		{
			Logger.RegisterUnhandledExceptionHandler();
			Logger.Log("in the report");
			Make<Runner>().StartCoroutine(Logger.SendReport());
			Frames(1);
		}
		finally
		{
			// Turned off again in finally, so a failing test does not leave reporting enabled for
			// later tests.
			BuildConfig.ReportingEnabled = false;
		}
		// A successful send ends with an alert that has an Ok button, and the test answers it.
		Assert.Equal("Report Sent: Successfully sent report. [Ok]", Prime31.EtceteraAndroid.currentAlert);
		Prime31.EtceteraAndroid.answerAlert("Ok");
		// The newest file among the received reports is the one just sent. It starts with the
		// system info section and includes the logged line.
		string report = File.ReadAllText(Directory.GetFiles(Remote.Reports).Last());
		Assert.StartsWith("SystemInfo:", report);
		Assert.Contains("in the report", report);
	}

	[Fact]
	public void AnalyticsPassesEventsAndErrorsToItsProviders()
	{
		var provider = new Provider();
		Analytics.Main.RegisterProvider(provider);
		// The provider is registered twice, yet "Played" is logged once, so a duplicate
		// registration adds nothing.
		Analytics.Main.RegisterProvider(provider);
		string result = null;
		// The provider fails its Init, so the failure action runs and result becomes "failed".
		Analytics.Main.InitProviders(() => result = "ok", () => result = "failed");
		// MakeParams pairs its arguments as key and value. The unpaired trailing "Flag" gets an
		// empty value, giving "Flag=".
		Analytics.Main.LogEvent("Played", Analytics.MakeParams("Score", "3", "Flag"));
		Analytics.Main.LogError("bad");
		Assert.Equal("failed", result);
		Assert.Single(provider.log, l => l.StartsWith("Played"));
		Assert.Equal(new[] { "Played Score=3,Flag=", "error bad" }, provider.log.TakeLast(2));
	}

	[Fact]
	public void ActionQueueRunsQueuedActionsInOrderOnTheFlushingThread()
	{
		var queue = new ActionQueue();
		var log = new List<string>();
		// Actions queued from another thread do not run there; they only wait in the queue.
		var thread = new Thread(() => { queue.QueueAction(() => log.Add("1 " + Thread.CurrentThread.ManagedThreadId)); queue.QueueAction(() => log.Add("2")); });
		thread.Start();
		thread.Join();
		queue.QueueAction(() => queue.QueueAction(() => log.Add("next flush")));
		Assert.Empty(log);
		queue.Flush();
		// Flush runs the queued actions in order on the calling thread, so the recorded thread id
		// is the test thread's.
		Assert.Equal(new[] { "1 " + Thread.CurrentThread.ManagedThreadId, "2" }, log);
		queue.Flush();
		// The action queued while the first Flush was running waits for the next Flush.
		Assert.Equal("next flush", log.Last());
	}

	[Fact]
	public void DebugDrawElementsLiveForTheirLifespan()
	{
		DebugDraw.Create();
		DebugDraw.DrawBox(Vector3.zero, Vector3.one, Quaternion.identity, Color.red, 1, 0.5f);
		DebugDraw.DrawCircle(Vector3.zero, 2);
		Frames(2);
		// After two frames the box exists and no object named Line3D does; thirty frames later the
		// box is gone.
		Assert.NotNull(GameObject.Find("Box"));
		Assert.Null(GameObject.Find("Line3D"));
		Frames(30);
		Assert.Null(GameObject.Find("Box"));
	}

	[Fact]
	public void SceneManagerPassesArgumentsAndThePreviousScene()
	{
		// Root objects made by the test are kept across scene loads so they survive the scene
		// switches.
		foreach (GameObject go in Host.SceneObjects.Where(g => g.transform.parent == null)) Object.DontDestroyOnLoad(go);
		AppFlow.initializedApp = true;
		// Loading either registered scene creates a fresh Flow object.
		Host.RegisterScene("SceneA", () => new GameObject("Flow").AddComponent<Flow>());
		Host.RegisterScene("SceneB", () => new GameObject("Flow").AddComponent<Flow>());
		SceneManager.Main.GoToScene("SceneA");
		Frames(1);
		SceneManager.Main.GoToScene("SceneB", new Dictionary<string, object> { { "level", 2 } });
		Frames(1);
		SceneManager.Main.GoToScene("SceneA");
		Frames(1);
		// The first entry has an empty previous scene, the argument passed to GoToScene reaches
		// OnEnteredScene, and each entry names the scene left.
		Assert.Equal(new[] { " > SceneA", "SceneA > SceneB 2", "SceneB > SceneA" }, Flow.entered);
		Assert.Equal("SceneA", SceneManager.Main.CurrentScene().Name);
		// Only one Flow object remains, so the scenes that were left have been torn down.
		Assert.Single(Host.SceneObjects, g => g.name == "Flow");
		// Destroyed by hand because the scene created it, so it is not among the objects the base
		// cleans up.
		Object.Destroy(GameObject.Find("Flow"));
	}

	[Fact]
	public void SingletonsAndSpawnPointsAreFoundOnce()
	{
		// A plain type's Singleton instance is the same object on each read.
		Assert.Same(Singleton<List<int>>.Instance, Singleton<List<int>>.Instance);
		Single single = Single.Main;
		Assert.Same(single, Single.Main);
		// The component singleton is made on demand on a GameObject named after the nested type's
		// full name.
		Assert.Equal("FrameworkTests+Single", single.name);
		Object.Destroy(single.gameObject);

		GameObject prefab = Host.NewPrefab("Thing");
		prefab.AddComponent<BoxCollider>();
		GameObject point = Make("Point", false);
		point.transform.position = new Vector3(3, 4, 0);
		point.AddComponent<SpawnPoint>().id = "here";
		// The id is set while the object is inactive, so it is in place when the object is
		// activated.
		point.SetActive(true);
		// Spawning makes a copy of the prefab at the point's position, parented to the point.
		BoxCollider spawned = SpawnPoint.GetSpawnPoint("here").Spawn<BoxCollider>(prefab);
		Assert.Equal(new Vector3(3, 4, 0), spawned.transform.position);
		Assert.Same(point.transform, spawned.transform.parent);
		Assert.NotSame(prefab, spawned.gameObject);
		// An unknown id gives null.
		Assert.Null(SpawnPoint.GetSpawnPoint("elsewhere"));
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares vectors within a distance of 1e-4 so float rounding does not fail the test.
		Assert.True((expected - actual).magnitude < 1e-4, expected + " != " + actual);
	}

	[Fact]
	public void ExtensionsWorkOnTheEngine()
	{
		GameObject cam = Make("Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		GameObject button = Make("Button");
		button.transform.position = new Vector3(2, 1, 0);
		button.layer = LayerMask.NameToLayer("UI");
		BoxCollider box = button.AddComponent<BoxCollider>();
		// The screen centre is (640, 360), and the test's values imply 72 pixels per world unit:
		// the button at (2, 1) falls at 640 + 2·72, 360 + 72.
		Vector2 over = new Vector2(640 + 2 * 72, 360 + 72);
		Near(new Vector3(2, 1, -0.5f), camera.ConvertScreenPointToSceneCoordinate(over));
		Near(new Vector3(0, 0, -0.5f), camera.ConvertScreenPointToSceneCoordinate(over, box, 100, button.transform));
		Assert.False(box.HitTest(new Vector2(640, 360)));
		Assert.True(box.HitTest(over));
		// With 72 pixels per unit, 1280 × 720 pixels show 160/9 (about 17.8) by 10 world units.
		Near(new Vector3(160f / 9, 10, 0), camera.GetWorldBounds().size);
		// The mask for the UI layer is 32, i.e. bit 5.
		Assert.Equal(32, button.GetLayerMask().value);
		Assert.True(new LayerMask().Set("UI", "Water").IsSet("Water"));
		Assert.False(new LayerMask().Set("UI").Invert().IsSet("UI"));
		// Output writes the 32 bits with layer 0 first, so mask 1 is "1" followed by 31 zeros.
		Assert.Equal("100000" + new string('0', 26), ((LayerMask)1).Output());
		new GameObject("Child").transform.parent = button.transform;
		Assert.Same(button, button.FindChildNamed("Child").transform.parent.gameObject);
		// From the camera at (0, 0, −10), the point (0, 5, −10) lies straight up.
		Near(Vector3.up, cam.transform.DirectionPointingTo(new Vector3(0, 5, -10)));
		Assert.Equal(270f, new Vector2(-1, 0).Angle());
		Assert.False(EventModifiers.CapsLock.AnyDown());
		// Passing true changes the CapsLock answer from false to true.
		Assert.True(EventModifiers.CapsLock.AnyDown(true));
		var list = new List<int> { 1, 2, 3, 4 };
		list.Truncate(3);
		list.TruncateFromBeginning(2);
		// Truncate(3) keeps the first three, [1, 2, 3]; TruncateFromBeginning(2) keeps the last
		// two, [2, 3].
		Assert.Equal(new[] { 2, 3 }, list);
		Assert.Equal(new[] { 5 }, new[] { 5 }.ToHashSet().ToArray());
		// Single on an empty set returns null instead of throwing.
		Assert.Null(new HashSet<string>().Single());
	}

	[Fact]
	public void CapturesAndTheOilMaskRenderOnTheRendererStandIn()
	{
		GameObject cam = Make("Camera", false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<OilCaveMaskRender>();
		// The camera is activated only after both components are on it.
		cam.SetActive(true);
		var capture = Make<ScreenCapture>();
		Frames(1);
		// The mask component adds a child camera named OilMaskRender, and the capture component
		// adds its own ScreenshotCapture camera.
		Camera maskCamera = GameObject.Find("Camera/OilMaskRender").GetComponent<Camera>();
		var maskRendered = maskCamera.gameObject.AddComponent<Rendered>();
		Camera captureCamera = GameObject.Find("ScreenshotCapture").GetComponent<Camera>();
		var captured = captureCamera.gameObject.AddComponent<Rendered>();
		Frames(3);
		Assert.Equal(3, maskRendered.count);
		// The mask camera rendered once in each of the three frames while it stays disabled.
		Assert.False(maskCamera.enabled);
		capture.GenerateScreenshot();
		// GenerateScreenshot renders the capture camera once, before it returns.
		Assert.Equal(1, captured.count);
		// The capture camera is not among the objects the base cleans up, so the test removes it.
		Object.Destroy(captureCamera.gameObject);
	}

	[Fact]
	public void PlatformLoadAndLookComponentsActOnTheirObject()
	{
		GameObject off = Make("Off", false), on = Make("On", false), elsewhere = Make("Elsewhere", false), look = Make("Look", false);
		off.AddComponent<DisableOnPlatforms>().disableOnPlatforms = AppPlatform.Android;
		on.AddComponent<DisableOnPlatforms>().enableOnPlatforms = AppPlatform.Android;
		elsewhere.AddComponent<DisableOnPlatforms>().enableOnPlatforms = ~AppPlatform.Android;
		Renderer renderer = look.AddComponent<Renderer>();
		var texture = new Texture();
		look.AddComponent<RandomTexture>().textures.Add(texture);
		var layer = look.AddComponent<SortingLayer>();
		layer.sortingLayerName = "UI";
		layer.sortingLayerOrder = 3;
		foreach (GameObject go in new[] { off, on, elsewhere, look }) go.SetActive(true);
		GameObject once = Make("Once");
		once.AddComponent<DestroyOnLoad>();
		Frames(1);
		// "Off" is disabled on Android, "On" is enabled only on Android, and "Elsewhere" is
		// enabled everywhere but Android; the expected results therefore show the run counts as
		// Android. "Once" is gone after one frame.
		Assert.Equal(new[] { false, true, false, false }, new[] { (bool)off, (bool)on, (bool)elsewhere, (bool)once });
		// With one texture in its list, RandomTexture sets that texture on the renderer's
		// material, and SortingLayer copies its name and order to the renderer.
		Assert.Same(texture, renderer.material.mainTexture);
		Assert.Equal("UI 3", renderer.sortingLayerName + " " + renderer.sortingOrder);
	}
}
