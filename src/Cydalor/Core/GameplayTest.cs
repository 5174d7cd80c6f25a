/*
 * Stops the player's straw automatically at the oil in the first spawned block of each new cave,
 * and logs the result. When a cave starts, it records the vertical distance from the player down
 * to the oil and keeps a reference to the straw. Each frame it compares the straw's height to that
 * distance, and once the straw is tall enough it counts down the delay, then stops the straw and
 * ends the test.
 */
using DarkTonic.MasterAudio;
using Cydalor.Core.Event;
using UnityEngine;

namespace Cydalor.Core {
	public class GameplayTest : CoreBehaviour {
		bool isTesting = false;
		float monitorHeight = 0.0f;
		Straw monitorStraw = null;
		[SerializeField] float delay = 0.01f;
		float countdown = 0.0f;
		Player targetPlayer = null;

		protected override void Start() {
			GameplayService.OnNewCave += HandleNewCave;
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			GameplayService.OnNewCave -= HandleNewCave;
		}

		void HandleNewCave(Player player, int caveIndex) {
			// Only the leftmost spawned block of the main panner is checked; if it has no block or
			// no OilCave, no test starts.
			var block = LevelPanner.MainPanner.GetBlock(0);

			if (block == null) {
				return;
			}

			var cave = block.GetComponentInChildren<OilCave>();

			if (cave == null) {
				return;
			}

			targetPlayer = player;

			// Example: with the player at y 5 and oil height 2, the straw must reach a height of
			// 3.
			monitorHeight = player.transform.position.y - cave.OilHeight();
			monitorStraw = player.GetStraw();

			Debug.Log(string.Format("{0}-{1}", cave.name, monitorHeight), cave.gameObject);

			isTesting = true;
			countdown = delay;
		}

		protected override void Update() {
			base.Update();

			if (!isTesting) {
				return;
			}

			var strawHeight = monitorStraw.GetBounds().size.y;

			// The countdown only runs while the straw is at least the target height. With the
			// default delay of 0.01, the straw usually stops within a frame or two of reaching it.
			if (strawHeight >= monitorHeight) {
				countdown -= Time.deltaTime;
			}

			if (countdown <= 0) {
				targetPlayer.StopExpandingStraw();
				isTesting = false;

				Debug.Log("Hit height");
			}
		}
	}
}
