namespace Cydalor.Core
{
// Common base of the services, so Context can hold them in one registry.
public abstract class BaseService : CoreBehaviour
{
}
}
