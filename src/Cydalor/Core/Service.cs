namespace Cydalor.Core
{
// A service registers itself with the Context as T while it lives.
public abstract class Service<T> : BaseService where T : BaseService
{
	protected override void Awake()
	{
		base.Awake();
		GetContext().RegisterService<T>(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (GetContext().GetService<T>() == this)
		{
			GetContext().UnregisterService<T>();
		}
	}
}
}
