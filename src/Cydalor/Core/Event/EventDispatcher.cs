using System;
using System.Collections.Generic;

namespace Cydalor.Core.Event
{
public class EventDispatcher
{
	private Dictionary<Type, List<object>> mHandlers = new Dictionary<Type, List<object>>();

	public EventHandle<T> Subscribe<T>(Action<T> callback)
	{
		List<object> handles;
		if (!mHandlers.TryGetValue(typeof(T), out handles))
		{
			handles = new List<object>();
			mHandlers[typeof(T)] = handles;
		}

		EventHandle<T> handle = new EventHandle<T>(callback);
		handles.Add(handle);
		return handle;
	}

	// A null or already removed handle is ignored.
	public void Unsubscribe<T>(EventHandle<T> handle)
	{
		List<object> handles;
		if (handle != null && mHandlers.TryGetValue(typeof(T), out handles))
		{
			handles.Remove(handle);
			handle.callback = null;
		}
	}

	// Synchronous. Handlers run over a snapshot, so they may subscribe, unsubscribe and dispatch; a handler
	// removed during the dispatch is not called.
	public void DispatchEvent<T>(T evt)
	{
		List<object> handles;
		if (!mHandlers.TryGetValue(typeof(T), out handles))
		{
			return;
		}

		foreach (EventHandle<T> handle in handles.ToArray())
		{
			Action<T> callback = handle.callback;
			if (callback != null)
			{
				callback(evt);
			}
		}
	}
}
}
