/// <summary>
/// Release hands a DebugDrawElement back to this factory.
/// </summary>
public interface IDebugDrawElementFactory
{
	void Release(DebugDrawElement element);
}
