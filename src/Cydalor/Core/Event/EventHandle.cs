/*
 * Subscription token; Unsubscribe nulls callback so dispatch snapshots skip it.
 */
using System;

namespace Cydalor.Core.Event
{
public class EventHandle<T>
{
	internal Action<T> callback;

	internal EventHandle(Action<T> aCallback)
	{
		callback = aCallback;
	}
}
}
