/*
 * Abstract contract for an analytics backend. Init reports its outcome by invoking one of the two
 * public callbacks with the provider itself. The Analytics dispatcher forwards events, timed
 * events and errors to it.
 */
using System.Collections.Generic;

public abstract class AnalyticsProvider {
	
	public delegate void AnalyticsProviderInitComplete (AnalyticsProvider provider);
	public delegate void AnalyticsProviderInitFailed (AnalyticsProvider provider);

	public AnalyticsProviderInitComplete initSucceededCallback;
	public AnalyticsProviderInitFailed initFailedCallback;

	public abstract void Init();
	public abstract void LogEvent (string eventName, Dictionary<string,string> parameters);
	public abstract void StartTimedEvent (string eventName, Dictionary<string,string> parameters);
	public abstract void EndTimedEvent (string eventName, Dictionary<string,string> parameters);
	public abstract void LogError (string errorText, System.Exception e);

}
