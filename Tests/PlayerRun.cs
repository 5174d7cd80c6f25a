using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The built player (stubs/Player) in a process of its own, with typed commands in and its output out, on a fresh save
// data folder: the engine's state is static, so every run needs a new process.
sealed class PlayerRun : IDisposable
{
	// An unknown command: echoed without running a frame, it marks the end of a batch.
	const string Mark = "mark";
	static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

	public readonly string Data = Directory.CreateTempSubdirectory("game-").FullName;
	readonly string setup, proxy, args;
	Process process;
	BlockingCollection<string> lines;

	// prefs: the save data to start from; setup: how StartupHook sets the stand-ins; proxy: HTTP_PROXY.
	public PlayerRun(string prefs = null, string setup = null, string proxy = null, string args = "")
	{
		if (prefs != null) File.WriteAllText(PrefsFile, prefs);
		this.setup = setup;
		this.proxy = proxy;
		this.args = args;
		Start();
	}

	string PrefsFile { get { return Path.Combine(Data, "PlayerPrefs.json"); } }
	public string Prefs { get { return File.ReadAllText(PrefsFile); } }

	void Start()
	{
		var psi = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + args) {
			RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
		psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = Data;
		foreach (string v in new[] { "HTTP_PROXY", "http_proxy", "HTTPS_PROXY", "https_proxy", "ALL_PROXY", "all_proxy" }) psi.Environment.Remove(v);
		if (proxy != null) psi.Environment["HTTP_PROXY"] = proxy;
		if (setup != null)
		{
			psi.Environment["GAME_TEST_SETUP"] = setup;
			psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location;
		}
		var queue = lines = new BlockingCollection<string>();
		process = Process.Start(psi);
		process.OutputDataReceived += (s, e) => { if (e.Data == null) queue.CompleteAdding(); else queue.Add(e.Data); };
		process.BeginOutputReadLine();
	}

	// Runs the commands; returns what the player printed meanwhile (up to its exit, when it quits).
	public string Do(params string[] commands)
	{
		foreach (string c in commands.Append(Mark))
		{
			if (!process.HasExited) process.StandardInput.WriteLine(c);
		}
		var text = new StringBuilder();
		string line;
		while (lines.TryTake(out line, Timeout))
		{
			if (line == "> " + Mark) return text.ToString();
			if (!line.StartsWith("error: unknown command: " + Mark)) text.AppendLine(line);
		}
		if (!lines.IsCompleted) throw new TimeoutException("The player did not answer:\n" + text);
		return text.ToString();
	}

	// Holds the touch just long enough for the straw's tip to reach the middle of the oil ahead of the character
	// (a perfect hit): the character stands on y = 0, and the straw starts 0.5 long and grows 4 a second
	// (Gameplay.StrawSpeed).
	public string Hit()
	{
		string screen = Do("screen");
		float x = Numbers(screen, @"Character: sprite Player\d+ \S+ at \((\S+), \S+\)")[0][0];
		float[] oil = Numbers(screen, @"Oil: sprite Oil \S+ at \((\S+), (\S+)\)").Where(o => o[0] > x).OrderBy(o => o[0]).First();
		return screen + Do(string.Format(CultureInfo.InvariantCulture, "hold {0}", (-oil[1] - 0.5f) / 4), "wait 4");
	}

	public string Miss()
	{
		return Do("hold 0.02", "wait 4");
	}

	public static float[][] Numbers(string text, string pattern)
	{
		return Regex.Matches(text, pattern).Select(m => m.Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray()).ToArray();
	}

	// Ends the player (end of input) and starts it again on the same save data.
	public string Restart()
	{
		string rest = Stop();
		Start();
		return rest;
	}

	string Stop()
	{
		string rest = "";
		if (!process.HasExited)
		{
			process.StandardInput.Close();
			string line;
			while (lines.TryTake(out line, Timeout)) rest += line + "\n";
			if (!process.WaitForExit(10000)) process.Kill(true);
		}
		process.Dispose();
		return rest;
	}

	public void Dispose()
	{
		Stop();
		Directory.Delete(Data, true);
	}
}

// Loaded into the player through DOTNET_STARTUP_HOOKS before it starts: sets the stand-ins as only tests may.
static class StartupHook
{
	public static void Initialize()
	{
		switch (Environment.GetEnvironmentVariable("GAME_TEST_SETUP"))
		{
			case "paid":
				Prime31.GoogleIAB.paid = true;
				break;
			case "boot-ad-fails":
				ChartboostSDK.Chartboost.NextResult = ChartboostSDK.CBResult.Failed;
				break;
		}
	}
}
