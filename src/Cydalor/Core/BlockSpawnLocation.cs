/*
 * The two places a block can be spawned: Beginning or End.
 */
namespace Cydalor.Core
{
public enum BlockSpawnLocation
{
	Beginning,
	End
}
}
