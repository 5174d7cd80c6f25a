/*
 * Base for items held by DebugDraw, which sets createdTime and lifespan, calls OnCreated once,
 * calls OnGUI on each GUI pass, and calls Release on expiry.
 */
using UnityEngine;

public abstract class DebugDrawElement {

	public float createdTime;
	public float lifespan;
	public int framesActive = 0;
	public IDebugDrawElementFactory factory;

	public virtual void OnCreated()
	{
	}

	public virtual void OnDestroyed()
	{
	}

	public virtual void OnRender()
	{
	}

	public virtual void OnGUI()
	{
	}

	public void Release()
	{
		OnDestroyed();
		factory.Release(this);
	}

}
