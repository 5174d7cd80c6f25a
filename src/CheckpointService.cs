using Cydalor.Core;
using UnityEngine;

// The player stays put while the world pans, so the next checkpoint is the nearest one right of the
// "player" SpawnPoint, read live from the spawned blocks' checkpoints.
public class CheckpointService : Service<CheckpointService>
{
	// Checkpoints closer than this to the player are the one it stands on.
	const float kReachedDistance = 0.01f;

	public void Reset()
	{
		// Nothing is kept between calls: progress is where the checkpoints are now.
	}

	public Vector3 GetNextCheckpointPosition()
	{
		Vector3 playerPos = SpawnPoint.GetSpawnPoint("player").transform.position;
		Vector3 next = playerPos;
		bool found = false;
		foreach (Checkpoint checkpoint in LevelPanner.AllCheckpoints)
		{
			Vector3 pos = checkpoint.transform.position;
			if (pos.x > playerPos.x + kReachedDistance && (!found || pos.x < next.x))
			{
				next = pos;
				found = true;
			}
		}
		return next;
	}
}
