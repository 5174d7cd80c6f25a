/*
 * Checks the core framework's rules through its public calls: event dispatch, task chains and
 * their combinators, the frame-driven scheduler, the dotted-key config with its remote merge, and
 * the save data. Each test builds its own objects on the InProcess base, which gives it a fresh
 * save folder and config, and calls Frames to advance the engine so that scheduled actions and
 * coroutines get to run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.Async;
using Cydalor.Core.Event;
using UnityEngine;
using Xunit;

// The rules of the framework the game rests on: events, tasks, the scheduler, the config and the save data.
public class CoreTests : InProcess
{
	/// <summary>
	/// Empty types used only as event keys, so that a subscription to one never receives dispatches
	/// of the other.
	/// </summary>
	class A { }
	class B { }

	[Fact]
	public void EventsAreDispatchedAtOnceNestedAndOverASnapshot()
	{
		var events = new EventDispatcher();
		var log = new List<string>();
		// Declared before the handler that unsubscribes it, because the lambda captures the
		// variable and only reads it during the dispatch, after it has been assigned.
		EventHandle<A> removed = null;
		events.Subscribe<B>(b => log.Add("B"));
		events.Subscribe<A>(a => {
			log.Add("A");
			events.DispatchEvent(new B());
			events.Subscribe<A>(x => log.Add("late"));
			events.Unsubscribe(removed);
		});
		removed = events.Subscribe<A>(a => log.Add("removed"));
		events.DispatchEvent(new A());
		// The nested dispatch of B runs at once inside A's handler. The handler added during the
		// dispatch waits for a later one. The handler removed during the dispatch does not run,
		// even though it was subscribed when the dispatch began.
		Assert.Equal(new[] { "A", "B" }, log);
		// Unsubscribing null is expected not to throw and to leave the existing handlers in place.
		events.Unsubscribe<A>(null);
		events.DispatchEvent(new A());
		// Only one "late" appears, because this dispatch adds one more late handler from inside
		// A's handler, and that handler is not run yet.
		Assert.Equal(new[] { "A", "B", "A", "B", "late" }, log);
	}

	[Fact]
	public void TaskContinuationsRunOnSuccessAndPassResultsOn()
	{
		var task = new Task<int>();
		var log = new List<string>();
		int finals = 0;
		task.Finally(() => finals++);
		Task<string> doubled = task.Then(x => (x * 2).ToString());
		task.Then(x => log.Add("then " + x));
		// Continuations attached to a pending task wait: the derived task stays pending and
		// nothing is logged.
		Assert.Equal(TaskState.Pending, doubled.State);
		Assert.Empty(log);
		// Succeed(21) runs the queued continuations: doubled becomes "42" (21 × 2) and the Finally
		// counter reaches 1.
		task.Succeed(21);
		Assert.Equal("42", doubled.Result);
		Assert.Equal(1, finals);
		// Then on a task that has already succeeded runs its callback at once.
		task.Then(() => log.Add("late"));
		Assert.Equal(new[] { "then 21", "late" }, log);
		// A task completes only once, so a second Succeed throws.
		Assert.Throws<InvalidOperationException>(() => task.Succeed(1));
		// An exception thrown inside a Then callback fails the task that Then returns instead of
		// escaping to the caller.
		Assert.Equal(TaskState.Failed, Task.FromResult().Then(() => throw new Exception("in then")).State);
	}

	[Fact]
	public void TaskFailureSkipsTheChainToOnFailedAndRunsFinally()
	{
		var task = new Task();
		bool ran = false;
		int finals = 0;
		string error = null;
		task.Finally(() => finals++);
		// On failure both Thens are skipped, and the OnFailed at the end of the chain gets the
		// original exception.
		task.Then(() => { ran = true; }).Then(() => { ran = true; }).OnFailed(e => error = e.Message);
		Task<string> text = task.Then(() => 1).Then(x => x.ToString());
		task.Fail(new Exception("boom"));
		Assert.False(ran);
		Assert.Equal(1, finals);
		Assert.Equal("boom", error);
		// The error travels through the typed Then chain as well, so the string task fails with
		// "boom".
		Assert.Equal("boom", text.Error.Message);
		bool late = false;
		// Finally on a task that has already failed runs at once.
		task.Finally(() => late = true);
		Assert.True(late);
	}

	[Fact]
	public void TaskThenWithATaskWaitsForIt()
	{
		var first = new Task();
		var inner = new Task();
		bool finished = false;
		first.Finally(() => finished = true);
		Task chained = first.Then(() => inner);
		first.Succeed();
		Assert.True(finished);
		// A Then whose callback returns a Task completes with that inner task, so finishing first
		// alone leaves chained pending.
		Assert.Equal(TaskState.Pending, chained.State);
		inner.Succeed();
		Assert.Equal(TaskState.Succeeded, chained.State);
	}

	[Fact]
	public void WhenAllWaitsForEveryTaskAndWhenAnyForTheFirst()
	{
		Task a = new Task(), b = new Task(), c = new Task(), d = new Task();
		Task<IEnumerable<Task>> all = Task.WhenAll(new[] { a, b }), any = Task.WhenAny(new[] { a, b });
		Task<IEnumerable<Task>> allFail = Task.WhenAll(new[] { c, d }), anyFail = Task.WhenAny(new[] { c, d });
		a.Succeed();
		Assert.Equal(TaskState.Succeeded, any.State);
		Assert.Equal(TaskState.Pending, all.State);
		b.Succeed();
		// WhenAll's result holds every task it was given, here two.
		Assert.Equal(2, all.Result.Count());
		c.Fail(new Exception("c"));
		// After one failure WhenAll still waits for the rest, and WhenAny waits for a possible
		// success.
		Assert.Equal(TaskState.Pending, allFail.State);
		Assert.Equal(TaskState.Pending, anyFail.State);
		d.Fail(new Exception("d"));
		// Once d also fails, WhenAll fails with the first error, "c", and WhenAny fails only
		// because every task has failed.
		Assert.Equal("c", allFail.Error.Message);
		Assert.Equal(TaskState.Failed, anyFail.State);
	}

	[Fact]
	public void SchedulerRunsOnceRepeatsAndReplacesByKey()
	{
		var scheduler = Make<Scheduler>();
		int once = 0, repeated = 0, later = 0, keyed = 0, twice = 0;
		scheduler.ScheduleAction(() => once++, TimeSpan.Zero);
		scheduler.ScheduleAction(() => repeated++, TimeSpan.Zero, new ScheduleSettings { repeating = true, repeatCount = 3 });
		scheduler.ScheduleAction(() => later++, TimeSpan.FromHours(1));
		scheduler.ScheduleAction(() => twice += 1, TimeSpan.Zero, new ScheduleSettings { key = "j" });
		// Both actions under key "j" are scheduled before any frame, so the second replaces the
		// first: twice ends at 10, not 11.
		scheduler.ScheduleAction(() => twice += 10, TimeSpan.Zero, new ScheduleSettings { key = "j" });
		ScheduleHandle handle = scheduler.ScheduleAction(() => keyed += 1, TimeSpan.FromHours(1), new ScheduleSettings { key = "k" });
		Frames(1);
		// Key "k" was scheduled an hour out and went in during the first frame. Rescheduling it
		// returns the same handle, which takes the new action and the zero delay, so keyed ends at
		// 10.
		Assert.Same(handle, scheduler.ScheduleAction(() => keyed += 10, TimeSpan.Zero, new ScheduleSettings { key = "k" }));
		Frames(5);
		// After six frames the single action has run once, the repeating one has stopped at its
		// repeatCount of 3, and the hour-out one has not run.
		Assert.Equal(new[] { 1, 3, 0 }, new[] { once, repeated, later });
		// Only the replacement runs, once, whether the first was inserted yet or not.
		Assert.Equal(new[] { 10, 10 }, new[] { keyed, twice });
		// Asking for a repeating action with a DateTime start is expected to return null.
		Assert.Null(scheduler.ScheduleAction(() => { }, DateTime.Now, new ScheduleSettings { repeating = true }));
	}

	[Fact]
	public void ConfigReadsDottedKeysTypesArraysAndDefaults()
	{
		Config("{\"A\":{\"B\":{\"Int\":3,\"Float\":2.5,\"Long\":639331941347370925,\"On\":true,\"Text\":\"t\",\"None\":null,\"Names\":[\"x\",\"y\"]," +
			"\"Items\":[{\"ID\":\"p\"},{\"ID\":\"q\"}]}},\"Leaf\":1}");
		// Dotted keys walk the nested objects: "A.B.Int" reads 3 under A, then B.
		Assert.Equal(3, AppConfig.Get("A.B.Int", 0));
		Assert.Equal(2.5f, AppConfig.Get("A.B.Float", 0f));
		Assert.Equal(639331941347370925L, AppConfig.Get("A.B.Long", 0L));
		Assert.True(AppConfig.Get("A.B.On", false));
		Assert.Equal("t", AppConfig.Get<string>("A.B.Text", null));
		Assert.Equal(new[] { "x", "y" }, AppConfig.Get<string[]>("A.B.Names", null));
		// A subtree read as a Config answers keys relative to itself.
		Assert.Equal(3, AppConfig.Get<Config>("A.B", null).Get("Int", 0));
		Assert.Equal("q", AppConfig.Get<Config[]>("A.B.Items", null)[1].Get<string>("ID", null));
		// A JSON null counts as missing and gives the default.
		Assert.Equal("d", AppConfig.Get("A.B.None", "d"));
		Assert.Equal(7, AppConfig.Get("A.X.Int", 7));
		// Defaults also cover a missing branch ("A.X") and a path that continues through a number
		// ("Leaf" is 1).
		Assert.Equal(7, AppConfig.Get("Leaf.Int", 7));
	}

	[Fact]
	public void TheRemoteConfigIsMergedOverTheLocalOneWhenItLoads()
	{
		Config("{\"App\":{\"RemoteConfigURL\":\"http://services.reports.example:3000/Config.json\"},\"A\":{\"Int\":3,\"Text\":\"t\"}}");
		var runner = Make<Runner>();
		// With no remote config served, the download leaves the local values in place.
		Remote.Serve(null);
		runner.StartCoroutine(AppConfig.DownloadConfig());
		Frames(2);
		Assert.Equal(3, AppConfig.Get("A.Int", 0));
		Remote.Serve("{\"A\":{\"Int\":4},\"New\":\"n\"}");
		runner.StartCoroutine(AppConfig.DownloadConfig());
		Frames(2);
		// The second download merges the remote config in depth: A.Int is overwritten with 4, the
		// local A.Text stays, and the new key appears.
		Assert.Equal(4, AppConfig.Get("A.Int", 0));
		Assert.Equal("t", AppConfig.Get<string>("A.Text", null));
		Assert.Equal("n", AppConfig.Get<string>("New", null));
	}

	[Fact]
	public void SaveDataKeepsValuesExactlyAcrossAReload()
	{
		string data = Application.persistentDataPath;
		// The four values cover long, int, bool and float, so the reload checks each stored type.
		PlayerConfig.Set("Ticks", 639331941347370925L);
		PlayerConfig.Set("Count", 3);
		PlayerConfig.Set("On", true);
		PlayerConfig.Set("Oil", 2.5f);
		// Another folder, then back: the prefs are read again from the file.
		string other = Directory.CreateTempSubdirectory("prefs-").FullName;
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", other);
		// Under the empty folder the prefs are read from that folder, so Count is unset.
		Assert.False(PlayerConfig.IsSet("Count"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		Directory.Delete(other, true);
		// Switching back reads the file again. The long keeps every digit and the float stays
		// exactly 2.5.
		Assert.Equal(639331941347370925L, PlayerConfig.Get("Ticks", 0L));
		Assert.Equal(3, PlayerConfig.Get("Count", 0));
		Assert.True(PlayerConfig.Get("On", false));
		Assert.Equal(2.5f, PlayerConfig.Get("Oil", 0f));
		Assert.True(PlayerConfig.IsSet("Count"));
		// A key that was never set gives the default.
		Assert.Equal(9, PlayerConfig.Get("Missing", 9));
	}
}
