/*
 * Builds elements of T and stamps each with this factory so DebugDrawElement.Release can hand it
 * back.
 */
using System;

public class DebugDrawElementFactory<T> : IDebugDrawElementFactory where T : DebugDrawElement, new()
{
	public T Create()
	{
		T element = Activator.CreateInstance<T>();
		element.factory = this;
		return element;
	}

	public void Release(DebugDrawElement element)
	{
	}
}
