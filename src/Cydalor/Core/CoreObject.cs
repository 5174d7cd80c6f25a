/*
 * Lets plain non-component classes reach the shared Context singleton.
 */
namespace Cydalor.Core
{
public class CoreObject
{
	public Context GetContext()
	{
		return Singleton<Context>.Instance;
	}
}
}
