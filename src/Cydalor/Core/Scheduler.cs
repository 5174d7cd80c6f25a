/*
 * Runs delayed and repeating actions from Update, timed by the wall clock (DateTime.Now) rather
 * than Unity's frame time. ScheduleAction either creates a ScheduleHandle or rewrites the existing
 * one with the same Settings.key, and new handles wait in a deferred list. Each Update moves that
 * list into the active one, fires every handle whose interval has elapsed, and removes those whose
 * Trigger returns true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Cydalor.Core
{
public class ScheduleSettings
{
	public string key;
	public bool repeating = false;
	/// <summary>
	/// With repeating set, zero or less fires forever, and a positive N fires N times and then
	/// stops.
	/// </summary>
	public int repeatCount = 0; // sentinel for infinite
}

public class ScheduleHandle
{
	public Action TriggerAction;
	public DateTime ScheduledTime;
	public DateTime ModifiedTime;
	public TimeSpan TriggerTimeSpan;
	public ScheduleSettings Settings;
	public int FireCount = 0;
	private DateTime mLastFiredTime;
	private bool mModified = false; // True after the referenced event has been modified

	public ScheduleHandle(Action aAction, DateTime aScheduledTime, TimeSpan aTriggerTimeSpan, ScheduleSettings aSettings)
	{
		TriggerAction = aAction;
		TriggerTimeSpan = aTriggerTimeSpan;
		ScheduledTime = aScheduledTime;
		ModifiedTime = aScheduledTime;
		mLastFiredTime = aScheduledTime;
		Settings = aSettings;
		FireCount = 0;
	}

	public void Modify(Action aAction, DateTime aModifiedTime, TimeSpan aTriggerTimeSpan, ScheduleSettings aSettings)
	{
		TriggerAction = aAction;
		TriggerTimeSpan = aTriggerTimeSpan;
		Settings = aSettings;
		ModifiedTime = aModifiedTime;
		FireCount = 0;
		mLastFiredTime = aModifiedTime;
		mModified = true;
	}

	public bool ShouldTrigger()
	{
		DateTime now = DateTime.Now;
		// The interval runs from the last fire, or before the first fire from the creation or
		// modify time: a 2 s span set at 10:00:00 fires on the first Update at or after 10:00:02.
		DateTime toTrigger = mLastFiredTime + TriggerTimeSpan;
		
		if (now.CompareTo(toTrigger) >= 0)
			return true;
		
		return false;
	}

	public bool Trigger()
	{
		mLastFiredTime = DateTime.Now;
		FireCount++;
		// Reset before the action runs so that a Modify made from inside the action is seen below.
		mModified = false;

		TriggerAction();

		if (mModified)
		{
			// If this event was modified during our 'action', don't cull it...
			mModified = false;
			return false;
		}

		if (Settings.repeating)
		{
			// Returning true culls the handle; repeatCount 3 keeps it after fires 1 and 2 and
			// culls it when FireCount reaches 3.
			if (Settings.repeatCount <= 0 || FireCount < Settings.repeatCount)
			{
				return false;
			}
		}
		
		return true;
	}
}

public class Scheduler : MonoBehaviour
{
	public static Scheduler Main;
	
	private List<ScheduleHandle> mScheduleHandles = new List<ScheduleHandle>();
	private List<ScheduleHandle> mDeferredScheduleHandleInsertions = new List<ScheduleHandle>();
	
	public void Awake()
	{
		Main = this;
	}
	
	public ScheduleHandle GetHandleWithKey(string key)
	{
		if (key == null) return null;

		// Pending handles are searched too, so a key rescheduled twice before the next Update
		// reuses one handle; a null key never matches.
		return mScheduleHandles.Concat(mDeferredScheduleHandleInsertions).FirstOrDefault(delegate(ScheduleHandle x)
		{
			return x.Settings.key != null && x.Settings.key.Equals(key);
		});
	}

	public ScheduleHandle ScheduleAction(Action action, TimeSpan time)
	{
		return ScheduleAction(action, time, null);
	}
	
	public ScheduleHandle ScheduleAction(Action action, TimeSpan time, ScheduleSettings settings)
	{
		return _ScheduleAction(action, DateTime.Now, time, settings);
	}

	public ScheduleHandle ScheduleAction(Action action, DateTime time)
	{
		return ScheduleAction(action, time, null);
	}
	
	public ScheduleHandle ScheduleAction(Action action, DateTime time, ScheduleSettings settings)
	{
		if (settings != null && settings.repeating)
		{
			Debug.LogError("Cannot schedule repeating action with DateTime. Use TimeSpan overload");
			return null;
		}

		// A time already in the past gives a negative span, which fires on the next Update.
		return ScheduleAction(action, time - DateTime.Now, settings);
	}

	private ScheduleHandle _ScheduleAction(Action action, DateTime scheduledTime, TimeSpan triggerTimespan, ScheduleSettings settings)
	{
		if (settings == null)
		{
			settings = new ScheduleSettings();
		}

		ScheduleHandle handle = GetHandleWithKey(settings.key);

		if (handle == null)
		{
			handle = new ScheduleHandle(action, scheduledTime, triggerTimespan, settings);
			mDeferredScheduleHandleInsertions.Add(handle);
		}
		else
		{
			handle.Modify(action, scheduledTime, triggerTimespan, settings);
		}
		
		return handle;
	}

	void Update()
    {
		// Merged before the loop because actions that schedule work add only to the deferred list,
		// since changing mScheduleHandles during the foreach would throw; such handles first run
		// on the next Update.
		if (mDeferredScheduleHandleInsertions.Count > 0)
		{
			mScheduleHandles.AddRange(mDeferredScheduleHandleInsertions);
			mDeferredScheduleHandleInsertions.Clear();
		}

		List<ScheduleHandle> cullList = new List<ScheduleHandle>();

		foreach (var handle in mScheduleHandles)
		{
           if (handle.ShouldTrigger())
		   {
			   bool cull = handle.Trigger();
			   
			   if (cull)
				{
					cullList.Add(handle);
				}
		   }
		}

		mScheduleHandles = mScheduleHandles.Except(cullList).ToList();
	}
}

}
