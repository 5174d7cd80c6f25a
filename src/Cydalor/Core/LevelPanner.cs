/*
 * Scrolls a horizontal chain of spawned level blocks. It spawns blocks at whichever edge comes
 * into view and destroys blocks that leave it. visitedBlocks records each newly chosen template in
 * order, and every spawned block's index points into that list, so panning back over earlier
 * ground respawns the same templates instead of picking new ones. New templates come from the
 * debug list, the tutorial group or the active level group, and the active group advances as the
 * count of new blocks grows. The static lists AllPanners and AllCheckpoints and the static
 * MainPanner are shared by every panner. Each spawned block's checkpoints are added to
 * AllCheckpoints when it spawns and removed when it goes. Reset must run before panning, because
 * it sets activeGroup and fills the screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cydalor.Core {
	class VisitedTemplate {
		public LevelBlock blockTemplate;
		public VisitedTemplate next;
		public VisitedTemplate previous;

		public VisitedTemplate(LevelBlock template) {
			blockTemplate = template;
		}
	}

	class LevelPanner : CoreBehaviour {
		/// <summary>
		/// Each panner adds itself in Awake and removes itself in OnDestroy.
		/// </summary>
		public static List<LevelPanner> AllPanners = new List<LevelPanner>();
		public static List<Checkpoint> AllCheckpoints = new List<Checkpoint>();
		public static LevelPanner MainPanner = null;

		/// <summary>
		/// Pan breaks a move into steps no larger than this, and each step can spawn or remove at
		/// most one block at each end.
		/// </summary>
		const float maxPanAmount = 10.0f;
		/// <summary>
		/// Extra world distance past the right edge of the screen that is kept filled with blocks.
		/// A last block whose left edge lies beyond this distance is removed.
		/// </summary>
		const float kEdgeBuffer = 100.0f;

		public List<LevelBlock> debugBlocks = new List<LevelBlock>();

		public List<LevelGroup> levelGroups = new List<LevelGroup>();
		
		public LevelGroup tutorialGroup = new LevelGroup();
		public bool IsTutorialMode = false;

		public bool isMainPanner = false;
		public bool repeatFirstBlock = false;

		/// <summary>
		/// Scales how far blocks move per pan. For example, with 0.5, Pan(10) moves the blocks 5
		/// left, and VerticalPan(10) moves them 10 × (1 − 0.5) = 5 up.
		/// </summary>
		public float speedMutliplier = 1.0f;

		public bool shouldResetOnRestart = true;

		public LevelGroup ActiveGroup {
			get {
				return activeGroup;
			}
		}

		LevelGroup activeGroup = null;

		LinkedList<LevelBlock> spawnedBlocks = new LinkedList<LevelBlock>();
		List<LevelBlock> visitedBlocks = new List<LevelBlock>();

		/// <summary>
		/// Counts the new templates chosen at the edge of the chain and is passed back to
		/// SetNumBlocksVisited to drive group progression.
		/// </summary>
		int NumBlocksSpawned = 0;

		/// <summary>
		/// The most recently picked new template. When repeatFirstBlock is set, the first pick
		/// after Reset is returned for every later new block.
		/// </summary>
		LevelBlock _firstSelectedTemplate = null;

		int debugBlockIndex = 0;

		protected override void Awake() {
			base.Awake();

			if (isMainPanner) {
				MainPanner = this;

				// This is only logged; the value is not corrected.
				if (speedMutliplier != 1.0f) {
					Logger.Err("The main panner must have a speed multiplier of 1.0");
				}
			}

			AllPanners.Add(this);
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			AllPanners.Remove(this);
			foreach (var block in spawnedBlocks) {
				// This removes from the shared list every checkpoint that belongs to any block
				// this panner still has spawned.
				AllCheckpoints.RemoveAll(block.checkpoints.Contains);
			}

			if (MainPanner == this) {
				MainPanner = null;
			}
		}

		protected override void Start() {
			base.Start();
			Init();
		}

		public void Init() {
			foreach (var group in levelGroups) {
				group.Init();
			}

			if (levelGroups.Count >= 2) {
				//Go through our level groups and link them for linear progression
				for (var i = 1; i < levelGroups.Count; i++) {
					var prev = levelGroups[i - 1];
					var cur = levelGroups[i];

					prev.nextGroup = cur;
					cur.previousGroup = prev;
				}
			}
		}
		
		public void AddChild(Transform t) {
			// The transform is parented to the leftmost spawned block, so at least one block must
			// exist.
			t.parent = spawnedBlocks.First.Value.transform;
		}
		
		public string GetCurrentBlockID() {
			return spawnedBlocks.First.Value.template.name;
		}

		public void Reset() {
			// The blocks are copied to an array because RemoveLevelBlock removes them from
			// spawnedBlocks while this loop runs.
			var blocks = new LevelBlock[spawnedBlocks.Count];
			spawnedBlocks.CopyTo(blocks, 0);

			foreach (var block in blocks) {
				RemoveLevelBlock(block);
			}
			spawnedBlocks.Clear();
			visitedBlocks.Clear();

			foreach (var group in levelGroups) {
				group.Reset();
			}

			// levelGroups must contain at least one group.
			activeGroup = levelGroups[0];
			debugBlockIndex = 0;

			SetNumBlocksVisited(0);
			_firstSelectedTemplate = null;

			// With no blocks spawned, GetLevelBounds returns empty bounds at the origin. Blocks
			// are appended until the level reaches the right edge of the screen, and the loop
			// stops early if no template can be found.
			while(GetLevelBounds().max.x < GetScreenBounds().max.x) {
				if (!SpawnNewLevelBlock(BlockSpawnLocation.End)) {
					break;
				}
			}
		}

		public void VerticalPan(float distance) {
			if (spawnedBlocks == null) {
				return;
			}
			
			foreach (var block in spawnedBlocks) {
				block.transform.position += Vector3.up * distance * (1 - speedMutliplier);
			}
		}

		/*
			We sometimes need to travel insanely far in one frame, this can cause
			massive amounts of blocks to instantiate in one frame, which is bad. To
			fix this I've created maxPanAmount because we need the game to handle
			large values without instantiating a ton of blocks at once. 
		*/
		public void Pan(float distance) {
			// Example: Pan(-25) runs _Pan(-10), _Pan(-10) and then _Pan(-5). Pan(0) does nothing.
			float panAmount = Mathf.Abs(distance);

			while (panAmount > 0) {
				var pan = maxPanAmount;

				if (pan > panAmount) {
					pan = panAmount;
				}

				panAmount -= pan;

				if (distance < 0) {
					_Pan(-pan);
				} else {
					_Pan(pan);
				}
			}
		}

		void _Pan(float distance) {
			if (spawnedBlocks == null || spawnedBlocks.First == null) {
				return;
			}

			foreach (var block in spawnedBlocks) {
				// A positive distance moves every block left by distance × speedMutliplier.
				block.transform.position += Vector3.left * distance * speedMutliplier;
			}

			// Level bounds are taken once, before any removal, and are used for the right-edge
			// spawn check below.
			var screenBounds = GetScreenBounds();
			var levelBounds = GetLevelBounds();

			// The leftmost block is dropped once its right edge has passed the left edge of the
			// screen.
			if (spawnedBlocks.First.Value.GetWorldBounds().max.x < screenBounds.min.x) {
				RemoveFirstLevelBlock();
			}

			if (spawnedBlocks.Last.Value.GetWorldBounds().min.x > screenBounds.max.x + kEdgeBuffer) {
				RemoveLastLevelBlock();
			}

			if (levelBounds.max.x < screenBounds.max.x + kEdgeBuffer) {
				SpawnNewLevelBlock(BlockSpawnLocation.End);
			}

			// A gap at the left edge is filled with a block spawned at the beginning of the chain.
			if (spawnedBlocks.First.Value.GetWorldBounds().min.x > screenBounds.min.x) {
				SpawnNewLevelBlock(BlockSpawnLocation.Beginning);
			}
		}

		public void SetNumBlocksVisited(int numBlocksVisited) {
			if (isMainPanner) {
				if (activeGroup != null) {
					Debug.Log("Active Group: " + activeGroup.requireBlocksVisited);

					if (activeGroup.nextGroup != null) {
						Debug.Log("Next Group: " + activeGroup.nextGroup.requireBlocksVisited);
					}
				}

				Debug.Log("Num Blocks Visited: " + numBlocksVisited);
			}

			// Groups are checked after the count is stored. The active group advances at most one
			// step per call, and only when the next group's requirement is strictly below the
			// count. For example, if the next group requires 5, the switch happens at a count of
			// 6.
			NumBlocksSpawned = numBlocksVisited;
			
			if (activeGroup.nextGroup != null
				&& activeGroup.nextGroup.requireBlocksVisited < numBlocksVisited) {

				activeGroup = activeGroup.nextGroup;
			}
		}
		
		public Bounds GetScreenBounds() {
			// The size comes from the viewport corners of the main camera. The center is the
			// camera position offset by this panner's position, so a camera at x 0 and a panner at
			// x 3 give a center at x 3.
			var max = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
			var min = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0));

			var size = max - min;

			var camPos = Camera.main.transform.position;

			return new Bounds(new Vector3(camPos.x + transform.position.x,
				camPos.y + transform.position.y, transform.position.z), size);
		}
		
		public Bounds GetLevelBounds() {
			if (spawnedBlocks.Count <= 0) {
				return new Bounds();
			}

			// The union of the leftmost and rightmost blocks' world bounds covers the whole chain.
			var firstBounds = spawnedBlocks.First.Value.GetWorldBounds();
			firstBounds.Encapsulate(spawnedBlocks.Last.Value.GetWorldBounds());

			return firstBounds;
		}

		bool SpawnNewLevelBlock(BlockSpawnLocation location) {
			// If no template is available this returns false and nothing is spawned; Reset uses
			// that result to stop filling.
			var template = GetNextTemplateInDirection(location);

			//This will happen if there are no templates available to spawn
			if (template == null) {
				Logger.Warn(string.Format("[LevelPanner] LevelPanner '{0}' has no block templates available for spawning in direction {1} or an empty block was found in the template list. Please check the block template list for any issues.", gameObject.name, location));
				return false;
			}

			DebugSpam("[LevelPanner] Spawning template [" + template.name + "] Direction - " + location);

			//If we're at the edge of our list then we're spawning a new block and storing it
			if (AtEndOfSpawnedBlocks() && location == BlockSpawnLocation.End) {
				DebugSpam("[LevelPanner] At end of block chain. Adding template [" + template.name + "] to visited blocks.");
				visitedBlocks.Add(template);
			}

			LevelBlock spawnedBlock = null;

			if (location == BlockSpawnLocation.End) {
				spawnedBlock = SpawnBlock(template, GetNextBlockPosition(location, template));
				
				//Set our index before adding to the list
				if (spawnedBlocks.Last != null) {
					spawnedBlock.index = spawnedBlocks.Last.Value.index + 1;
				} else {
					spawnedBlock.index = 0;
				}
				
				spawnedBlocks.AddLast(spawnedBlock);
			} else {
				spawnedBlock = SpawnBlock(template, GetNextBlockPosition(location, template));
				
				//Set our index before adding to the list
				if (spawnedBlocks.First != null && spawnedBlocks.First.Value.index > 0) {
					// At the beginning, the index counts down from the first block and never goes
					// below 0.
					spawnedBlock.index = spawnedBlocks.First.Value.index - 1;
				} else {
					spawnedBlock.index = 0;
				}
				
				spawnedBlocks.AddFirst(spawnedBlock);
			}

			// The new block's checkpoints join the shared list so that RemoveLevelBlock can take
			// them out again.
			AllCheckpoints.AddRange(spawnedBlock.checkpoints);

			return true;
		}
		
		void RemoveFirstLevelBlock() {
			RemoveLevelBlock(spawnedBlocks.First.Value);
		}

		void RemoveLastLevelBlock() {
			RemoveLevelBlock(spawnedBlocks.Last.Value);
		}

		void RemoveLevelBlock(LevelBlock block) {
			// Checkpoints are removed from the shared list before the block is destroyed.
			foreach (var checkpoint in block.checkpoints) {
				AllCheckpoints.Remove(checkpoint);
			}

			ReleaseBlock(block);

			spawnedBlocks.Remove(block);
		}

		/// <summary>
		/// The template is chosen in this order: the debug list, then the next template from
		/// history going right, then the previous template from history going left, and otherwise a
		/// new pick.
		/// </summary>
		LevelBlock GetNextTemplateInDirection(BlockSpawnLocation location) {
			/*
				We're overriding the level spawner if there are debug blocks running
			*/
			if (debugBlocks.Count > 0) {
				DebugSpam("[LevelPanner] Returning a debug block");
				return GetNextDebugBlockTemplate();
			}
			
			/*
				We spawn blocks in order from left to right so if we're not at the end
				of our block chain we can just grab the next one in the queue.
			*/
			if (location == BlockSpawnLocation.End && AtEndOfSpawnedBlocks() == false) {
				DebugSpam("[LevelPanner] Not at end of block chain. Spawning next visited block");
				return GetNextBlockTemplate();
			}
			
			if (location == BlockSpawnLocation.Beginning && AtBeginningOfSpawnedBlocks() == false) {
				DebugSpam("[LevelPanner] Not at beginning of block chain. Spawning previous visited block");
				return GetPreviousBlockTemplate();
			}
			
			/*
				If we're at the edge of our level chain then we're spawning a
				new block and updating our progression accordingly.
			*/
			SetNumBlocksVisited(NumBlocksSpawned + 1);
			
			if (repeatFirstBlock && _firstSelectedTemplate != null) {
				return _firstSelectedTemplate;
			}
			
			/*
				Pick our template
			*/
			if (IsTutorialMode && tutorialGroup.blockTemplates.Count > 0) {
				_firstSelectedTemplate = tutorialGroup.GetRandomBlockTemplate();
			} else {
				_firstSelectedTemplate = activeGroup.GetRandomBlockTemplate();
			}

			return _firstSelectedTemplate;
		}

		LevelBlock GetNextDebugBlockTemplate() {
			// Debug templates cycle in list order. With three entries the returned indices are 0,
			// 1, 2, 0, and so on.
			var ret = debugBlocks[debugBlockIndex];

			debugBlockIndex++;

			if (debugBlockIndex == debugBlocks.Count) {
				debugBlockIndex = 0;
			}

			return ret;
		}

		/*
			Right is positive
			|[0][1][2] D : count = 3
						I : 2 == 2
						
			|[0] D : count = 1
				I : 0 == 0
		*/
		bool AtEndOfSpawnedBlocks() { 
			if (spawnedBlocks.Last == null) {
				return true;
			}

			// Example: when visitedBlocks holds 3 templates, a last index of 2 means the end has
			// been reached and a new template is needed. A last index of 1 means visitedBlocks[2]
			// is spawned again instead.
			return spawnedBlocks.Last.Value.index >= visitedBlocks.Count - 1;
		}

		LevelBlock GetNextBlockTemplate() {
			if (AtEndOfSpawnedBlocks() == false && spawnedBlocks.Last != null) {
				var spawnIndex = spawnedBlocks.Last.Value.index + 1;
				DebugSpam("[LevelPanner] Spawning next block index: " + spawnIndex);

				if (visitedBlocks.Count - 1 >= spawnIndex) {
					return visitedBlocks[spawnIndex];
				}
			}

			return null;
		}
		
		/*
			Left is negative
			
			[0][1] I: 0 <= -1
				   D: indexToSpawn(-1) >= 0
		*/
		bool AtBeginningOfSpawnedBlocks() {
			if (spawnedBlocks.First == null) {
				return true;
			}

			// A first index of 0 means there is no earlier history to the left, so the next spawn
			// at the beginning picks a new template.
			return spawnedBlocks.First.Value.index <= 0;
		}
		
		LevelBlock GetPreviousBlockTemplate() {
			if (AtBeginningOfSpawnedBlocks() == false && spawnedBlocks.First != null) {
				var spawnIndex = spawnedBlocks.First.Value.index - 1;
				DebugSpam("[LevelPanner] Spawning previous block index: " + spawnIndex + " (" + visitedBlocks[spawnIndex].name + ")");

				if (spawnIndex >= 0) {
					return visitedBlocks[spawnIndex];
				}
			}

			return null;
		}

		Vector3 GetNextBlockPosition(BlockSpawnLocation location, LevelBlock block) {
			// The first block of an empty chain is placed at the bottom-left corner of the screen
			// bounds.
			if (spawnedBlocks.Count <= 0) {
				return GetBasePosition();
			}

			if (location == BlockSpawnLocation.End) {
				var lastBlock = spawnedBlocks.Last.Value;
				var bounds = lastBlock.GetWorldBounds();
				var pos = lastBlock.transform.position;
				// Example: a last block at x 20 with a world width of 12 places the next block at
				// x 32. The new block is placed using the last block's width, not its own.
				return pos + Vector3.right * bounds.size.x;
			} else {
				var firstBlock = spawnedBlocks.First.Value;
				var bounds = block.GetBounds();
				var pos = firstBlock.transform.position;
				// Going left, the new template's own local width sets the offset, so its right
				// side meets the current first block.
				return pos + Vector3.left * bounds.size.x;
			}
		}
		
		/// <summary>
		/// Replaces every spawned block with a fresh copy of its visited template at the same
		/// position and index. New copies are created and their checkpoints added before the old
		/// blocks are removed, so only the old blocks' checkpoints leave the shared list.
		/// </summary>
		public void ResetCurrentBlocks() {
			var newSpawnedBlocks = new LinkedList<LevelBlock>();

			foreach (var block in spawnedBlocks) {
				var spawnedBlock = SpawnBlock(visitedBlocks[block.index], block.transform.position);
				spawnedBlock.index = block.index;
				newSpawnedBlocks.AddLast(spawnedBlock);

				AllCheckpoints.AddRange(spawnedBlock.checkpoints);
			}

			var blocks = spawnedBlocks.ToArray();
			foreach (var block in blocks) {
				RemoveLevelBlock(block);
			}

			spawnedBlocks = newSpawnedBlocks;
		}

		public LevelBlock SpawnBlock(LevelBlock template, Vector3 position) {
			var go = Instantiate(template.gameObject, position, Quaternion.identity) as GameObject;

			// The instance is parented to this panner. The caller is expected to set the block's
			// index.
			go.transform.parent = transform;

			if (go == null) {
				return null;
			}

			var block = go.GetComponent<LevelBlock>();
			block.template = template;
			block.checkpoints = go.GetComponentsInChildren<Checkpoint>();
			block.panner = this;

			return block;
		}
		
		public LevelBlock GetBlock(int spawnIndex) {
			if (spawnedBlocks == null || spawnIndex < 0 || spawnIndex >= spawnedBlocks.Count) {
				return null;
			}
			
			// The position counts from the leftmost spawned block, not by block.index.
			return spawnedBlocks.ElementAt(spawnIndex);
		}
		
		public LevelBlock GetBlockFirst() {
			if (spawnedBlocks == null) {
				return null;
			}

			// Enumerable.First throws on an empty sequence instead of returning null.
			return Enumerable.First(spawnedBlocks);
		}
		
		public void ReleaseBlock(LevelBlock block) {
			Destroy(block.gameObject);
		}
		
		public Vector3 GetBasePosition() {
			return GetScreenBounds().min;
		}

		void OnDrawGizmos() {
			var screenBounds = GetScreenBounds();

			Gizmos.color = Color.red;
			// The screen bounds are drawn in red at all times, and the level bounds in yellow only
			// while the game is playing.
			Gizmos.DrawWireCube(screenBounds.center, screenBounds.size);

			if (Application.isPlaying) {
				Gizmos.color = Color.yellow;
				var levelBounds = GetLevelBounds();
				Gizmos.DrawWireCube(levelBounds.center, levelBounds.size);
			}
		}

		void DebugSpam(string msg) {
		}

		/// <summary>
		/// This draws the names of the visited templates down the screen, 14 pixels apart, with the
		/// name of the spawned block whose index matches each row shown beside it in blue.
		/// </summary>
		void DrawDebugBlockOrdering() {
			if (!isMainPanner) {
				return;
			}

			float heightOffset = 0.0f;
			int index = 0;

			foreach (var visitedBlock in visitedBlocks) {
				var label = visitedBlock.name;
				string spawnedBlockName = null;
				
				foreach (var spawnedBlock in spawnedBlocks) {
					if (index == spawnedBlock.index) {
						spawnedBlockName = spawnedBlock.template.name;
					}
				}
				
				DebugDraw.DrawText (label, new Vector2 (5, Screen.height / 2f + 40 - heightOffset), Vector2.zero, 
					Color.red, 9, TextAnchor.MiddleLeft, 1, 0);
				
				if (spawnedBlockName != null) {
					DebugDraw.DrawText(spawnedBlockName, new Vector2 (75, Screen.height / 2f + 40 - heightOffset), Vector2.zero, 
						Color.blue, 9, TextAnchor.MiddleLeft, 1, 0);
				}

				index++;
				heightOffset += 14;
			}
		}
	}
}
