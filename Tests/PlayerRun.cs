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

	readonly string data = Directory.CreateTempSubdirectory("game-").FullName;
	readonly string setup, proxy, args;
	Process process;
	BlockingCollection<string> lines;

	// prefs: the save data to start from; setup: how the stand-ins start (StartupHook); proxy: HTTP_PROXY.
	public PlayerRun(string prefs = null, string setup = null, string proxy = null, string args = "")
	{
		if (prefs != null) File.WriteAllText(PrefsFile, prefs);
		this.setup = setup;
		this.proxy = proxy;
		this.args = args;
		Start();
	}

	string PrefsFile { get { return Path.Combine(data, "PlayerPrefs.json"); } }
	public string Prefs { get { return File.ReadAllText(PrefsFile); } }

	void Start()
	{
		var psi = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + args) {
			RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
		psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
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
	// (a perfect hit), or that much deeper: the character stands on y = 0, and the straw starts 0.5 long and grows
	// 4 a second (Gameplay.StrawSpeed).
	public string Hit(float deeper = 0)
	{
		string screen = Do("screen");
		float x = Numbers(screen, @"Character: sprite Player\d+ \S+ at \((\S+), \S+\)")[0][0];
		float[] oil = Numbers(screen, @"Oil: sprite Oil \S+ at \((\S+), (\S+)\)").Where(o => o[0] > x).OrderBy(o => o[0]).First();
		return Do(string.Format(CultureInfo.InvariantCulture, "hold {0}", (deeper - oil[1] - 0.5f) / 4), "wait 4", "screen");
	}

	public string Miss()
	{
		return Do("hold 0.02", "wait 4", "screen");
	}

	public static string Match(string text, string pattern)
	{
		return Regex.Match(text, pattern).Groups[1].Value;
	}

	public static float[][] Numbers(string text, string pattern)
	{
		return Regex.Matches(text, pattern).Select(m => m.Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray()).ToArray();
	}

	public bool Ended { get { return process.WaitForExit(10000); } }

	// Ends the player (end of input) and starts it again on the same save data.
	public void Restart()
	{
		Stop();
		Start();
	}

	void Stop()
	{
		if (!process.HasExited) process.StandardInput.Close();
		if (!process.WaitForExit(10000)) process.Kill(true);
		process.Dispose();
	}

	public void Dispose()
	{
		Stop();
		Directory.Delete(data, true);
	}
}

// The report and remote config server (stubs/ReportServer) for the whole test run; this process and the players
// reach it as the game does, through HTTP_PROXY.
static class Remote
{
	static readonly string folder = Directory.CreateTempSubdirectory("remote-").FullName;
	static readonly ReportServer server = new ReportServer(0, Reports, Path.Combine(folder, "Config.json")).Start();
	public static readonly string Proxy = "http://127.0.0.1:" + server.Port;

	static Remote()
	{
		Environment.SetEnvironmentVariable("HTTP_PROXY", Proxy);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(folder, true);
	}

	public static string Reports { get { return Path.Combine(folder, "reports"); } }

	// The remote config to answer with from now on (none: 404).
	public static string Serve(string config)
	{
		File.Delete(Path.Combine(folder, "Config.json"));
		if (config != null) File.WriteAllText(Path.Combine(folder, "Config.json"), config);
		return Proxy;
	}
}

// Loaded into the player through DOTNET_STARTUP_HOOKS before it starts: sets the stand-ins as only tests may.
// "paid": the billing stand-in takes payments; "nocache": the first ad Chartboost caches fails to load.
static class StartupHook
{
	public static void Initialize()
	{
		string setup = Environment.GetEnvironmentVariable("GAME_TEST_SETUP");
		if (setup == "paid") Prime31.GoogleIAB.paid = true;
		if (setup == "nocache") ChartboostSDK.Chartboost.NextResult = ChartboostSDK.CBResult.NotCached;
		if (setup == "nostore") Prime31.GoogleIAB.unreachable = true;
		if (setup == "nosignin") GooglePlayGames.PlayGamesPlatform.declineNextSignIn = true;
		if (setup == "noreward") UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Failed;
	}
}
