/*
 * Base MonoBehaviour that ties each component to per-GameObject data in GameObjectDataRegistry,
 * keyed by the GameObject's instance ID.
 */
using Cydalor.Core.Event;
using UnityEngine;

namespace Cydalor.Core
{
public class CoreBehaviour : MonoBehaviour
{
	private EventDispatcher mEventDispatcher;

	/// <summary>
	/// Reuses a dispatcher already stored under "EventDispatcher" for this GameObject and creates
	/// and stores one only when none exists, so every CoreBehaviour on one GameObject shares a
	/// dispatcher. Subclasses that override Awake must call base.Awake, or GetEventDispatcher
	/// returns null.
	/// </summary>
	protected virtual void Awake()
	{
		Singleton<GameObjectDataRegistry>.Instance.AddGameObjectReference(gameObject.GetInstanceID());
		mEventDispatcher = Singleton<GameObjectDataRegistry>.Instance.GetGameObjectData<EventDispatcher>(gameObject.GetInstanceID(), "EventDispatcher");

		if (mEventDispatcher == null)
		{
			mEventDispatcher = new EventDispatcher();
			Singleton<GameObjectDataRegistry>.Instance.SetGameObjectData<EventDispatcher>(gameObject.GetInstanceID(), "EventDispatcher", mEventDispatcher);
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	/// <summary>
	/// Undoes the reference added in Awake, so overrides must call base.OnDestroy.
	/// </summary>
	protected virtual void OnDestroy()
	{
		Singleton<GameObjectDataRegistry>.Instance.RemoveGameObjectReference(gameObject.GetInstanceID());
	}

	protected virtual void Update()
	{

	}

	public EventDispatcher GetEventDispatcher()
	{
		return mEventDispatcher;
	}

	public Context GetContext()
	{
		return Singleton<Context>.Instance;
	}
}
}
