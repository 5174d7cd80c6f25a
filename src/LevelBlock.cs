using Cydalor.Core;
using UnityEngine;

// Scene: a block template with a BoxCollider2D on its root covering the block, pivot at its left edge
// (offset.x = size.x / 2; the panner places the next block at pivot + width), the collider's top is the
// ground the player stands on. Children: Checkpoints, an OilCave, an OilCaveSign.
public class LevelBlock : MonoBehaviour
{
	public Theme theme;

	[HideInInspector]
	public LevelBlock template;
	[HideInInspector]
	public int index;
	[HideInInspector]
	public Checkpoint[] checkpoints;

	internal LevelPanner panner;

	public Bounds GetWorldBounds()
	{
		return GetComponent<BoxCollider2D>().bounds;
	}

	// Bounds around the pivot; works on a template that was never instantiated.
	public Bounds GetBounds()
	{
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		Vector3 scale = transform.localScale;
		return new Bounds(new Vector3(box.offset.x * scale.x, box.offset.y * scale.y, 0),
		                  new Vector3(box.size.x * scale.x, box.size.y * scale.y, 0));
	}
}
