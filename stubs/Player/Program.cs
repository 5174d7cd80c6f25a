// Stands in for the Unity player on the phone: registers the scenes and prefabs, starts the game, runs frames,
// turns typed commands (one per line on stdin) into touches, keys and taps, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cydalor.Core.UI;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		BuildConfig.SetBuildProfile(BuildProfile.Release);
		Logger.RegisterUnhandledExceptionHandler();
		Prefabs.Create();
		Scenes.Register();
		int scene = Array.IndexOf(args, "--scene");
		Host.LoadFirstScene(scene >= 0 && scene + 1 < args.Length ? args[scene + 1] : "Boot");
		Host.Frame();

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = w.Length > 1 ? w[1].Trim() : "";
			if (w[0] == "quit") break;
			if (w[0] == "screen") { PrintScreen(); continue; }
			if (!Run(w[0], arg)) continue;
			if (!Host.QuitRequested) Host.Frame();
		}
	}

	static Vector3 Centre { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); } }
	static Vector3 touch;
	static tk2dUIItem pressed;

	// False (with an error line) when the command can't be done.
	static bool Run(string cmd, string arg)
	{
		float f;
		bool number = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
		switch (cmd)
		{
			case "wait" when number:
				Host.RunSeconds(f);
				return true;
			case "frames" when number:
				for (int i = 0; i < (int)f && !Host.QuitRequested; i++) Host.Frame();
				return true;
			case "press":
				// Over a button: the touch lands on its collider's centre (its position) and lifting it taps the button.
				pressed = null;
				if (arg.Length > 0 && (pressed = FindButton(arg)) == null) return false;
				touch = pressed != null ? ScreenPoint(pressed.transform.position) : Centre;
				Host.SetMouse(true, touch);
				return true;
			case "release":
				Host.SetMouse(false, touch);
				if (pressed != null) pressed.SimulateClick();
				pressed = null;
				return true;
			case "hold" when number:
				Host.SetMouse(true, Centre);
				Host.RunSeconds(f);
				Host.SetMouse(false, Centre);
				return true;
			case "swipe" when arg == "left" || arg == "right":
				// A drag across 30% of the screen: left brings the next page.
				Vector3 end = Centre + Vector3.right * (arg == "left" ? -0.3f : 0.3f) * Screen.width;
				Host.SetMouse(true, Centre);
				Host.Frame();
				Host.SetMouse(true, end);
				Host.Frame();
				Host.SetMouse(false, end);
				return true;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(arg, out key)) break;
				Host.PressKey(key);
				return true;
			case "alert":
				if (Prime31.EtceteraAndroid.answerAlert(arg)) return true;
				Console.WriteLine("error: no open alert with a button " + arg);
				return false;
			case "tap":
				tk2dUIItem item = FindButton(arg);
				if (item == null) return false;
				item.SimulateClick();
				return true;
		}
		Console.WriteLine("error: unknown command: " + (cmd + " " + arg).Trim() +
			" (wait S, frames N, tap NAME|Menu/NAME, press [NAME], release, hold S, swipe left|right, key Escape, alert BUTTON, screen, quit)");
		return false;
	}

	// An active button on the screen named NAME, or Menu/NAME: under the menu of that name; none: null, with an error line.
	static tk2dUIItem FindButton(string path)
	{
		int slash = path.LastIndexOf('/');
		string name = path.Substring(slash + 1), menu = slash < 0 ? null : path.Substring(0, slash);
		foreach (GameObject go in Host.SceneObjects)
		{
			tk2dUIItem item = go.GetComponent<tk2dUIItem>();
			if (item == null || go.name != name || !go.activeInHierarchy || !OnScreen(go.transform)) continue;
			UIMenu m = go.GetComponentInParent<UIMenu>();
			if (m != null && !m.IsVisible()) continue;
			if (menu == null || (m != null && m.name == menu)) return item;
		}
		Console.WriteLine("error: no button " + path + " on the screen");
		return null;
	}

	// Where a world point shows on the screen, through the main camera.
	static Vector3 ScreenPoint(Vector3 p)
	{
		Camera cam = Camera.main;
		Vector3 d = p - cam.transform.position;
		float h = cam.orthographicSize, w = h * Screen.width / Screen.height;
		return new Vector3((d.x / w + 1) / 2 * Screen.width, (d.y / h + 1) / 2 * Screen.height, 0);
	}

	static bool OnScreen(Transform t)
	{
		Vector3 s = ScreenPoint(t.position);
		return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
	}

	// Every visible menu with its texts, sprites and buttons; then the rest of the scene on screen; then the system UI.
	static void PrintScreen()
	{
		var shown = new HashSet<GameObject>();
		foreach (GameObject go in Host.SceneObjects)
		{
			UIMenu m = go.GetComponent<UIMenu>();
			if (m == null || !go.activeInHierarchy) continue;
			Console.WriteLine("[" + go.name + "]");
			var buttons = new List<string>();
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				shown.Add(t.gameObject);
				if (!t.gameObject.activeInHierarchy || !OnScreen(t)) continue;
				if (t.GetComponent<tk2dUIItem>() != null) buttons.Add(t.name);
				Print(t, false);
			}
			if (buttons.Count > 0) Console.WriteLine("  buttons: " + string.Join(" ", buttons));
		}
		// The world, left to right.
		var world = Host.SceneObjects.Where(go => !shown.Contains(go) && go.activeInHierarchy && OnScreen(go.transform) &&
			(go.GetComponent<tk2dTextMesh>() != null || go.GetComponent<tk2dSprite>() != null)).OrderBy(go => go.transform.position.x).ToList();
		if (world.Count > 0) Console.WriteLine("[Scene]");
		foreach (GameObject go in world) Print(go.transform, true);
		if (Prime31.EtceteraAndroid.currentAlert != null) Console.WriteLine("[Alert] " + Prime31.EtceteraAndroid.currentAlert);
		if (Prime31.EtceteraAndroid.progressDialog != null) Console.WriteLine("[Spinner] " + Prime31.EtceteraAndroid.progressDialog);
	}

	static void Print(Transform t, bool where)
	{
		string at = where ? string.Format(CultureInfo.InvariantCulture, " at ({0:0.0}, {1:0.0})", t.position.x, t.position.y) : "";
		tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
		if (text != null)
		{
			string font = text.font != null ? " (" + text.font.name + (text.scale.x != 1 ? ", scale " + text.scale.x.ToString(CultureInfo.InvariantCulture) : "") + ")" : "";
			Console.WriteLine("  " + t.name + ": \"" + text.text.Replace("\n", "\\n") + "\"" + font + at);
		}
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		if (sprite != null) Console.WriteLine("  " + t.name + ": sprite " + sprite.Collection.spriteNames[sprite.spriteId] +
			(where ? string.Format(CultureInfo.InvariantCulture, " {0:0.0}x{1:0.0}", sprite.size.x * t.lossyScale.x, sprite.size.y * t.lossyScale.y) : "") + at);
	}
}
