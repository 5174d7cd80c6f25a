/*
 * Maps each service type T to at most one BaseService instance. Lookups by a type with no
 * registered service return null.
 */
using System;
using System.Collections.Generic;

namespace Cydalor.Core
{
public class ServiceRegistry
{
	private Dictionary<Type, BaseService> mServices = new Dictionary<Type, BaseService>();

	// Null when no service is registered as T.
	public T GetRegisteredService<T>() where T : BaseService
	{
		BaseService service;
		mServices.TryGetValue(typeof(T), out service);
		return service as T;
	}

	public void RegisterService<T>(BaseService service) where T : BaseService
	{
		// Registering under a type that already has a service replaces it without warning.
		mServices[typeof(T)] = service;
	}

	public void UnregisterService<T>() where T : BaseService
	{
		mServices.Remove(typeof(T));
	}
}
}
