/*
 * Acts as one process-wide access point. The constructor creates a single EventDispatcher and
 * VarDictionary that every caller of this singleton shares. Scene and service lookups go straight
 * to the SceneManager and ServiceRegistry singletons. Values set under a key are read back from
 * the same dictionary.
 */
using Cydalor.Core.Event;
using Cydalor.Core.Utility;

namespace Cydalor.Core
{
public class Context : Singleton<Context>
{
	private EventDispatcher mDispatcher;
	private VarDictionary mVarDictionary;

	public Context()
	{
		mDispatcher = new EventDispatcher();
		mVarDictionary = new VarDictionary();
	}

	public Scene GetScene()
	{
		return SingletonBehaviour<SceneManager>.Main.CurrentScene();
	}

	public EventDispatcher GetEventDispatcher()
	{
		return mDispatcher;
	}

	public T GetService<T>() where T : BaseService
	{
		return Singleton<ServiceRegistry>.Instance.GetRegisteredService<T>();
	}

	public void RegisterService<T>(BaseService service) where T : BaseService
	{
		Singleton<ServiceRegistry>.Instance.RegisterService<T>(service);
	}

	public void UnregisterService<T>() where T : BaseService
	{
		Singleton<ServiceRegistry>.Instance.UnregisterService<T>();
	}

	public T GetVar<T>(string key)
	{
		return mVarDictionary.GetVar<T>(key);
	}

	public void SetVar<T>(string key, T value)
	{
		mVarDictionary.SetVar<T>(key, value);
	}
}
}
