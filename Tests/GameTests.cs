/*
 * Checks the gameplay rules by building the game's components directly: the straw against an oil
 * pocket, the choice of the next checkpoint, blocks streaming as the level pans, unlocks that are
 * saved, and oil turning into levels and rewards. Helpers make a cave, a straw, block templates
 * and a panner with its camera. Events are observed through the shared context's dispatcher, and
 * the GameplayService that Panner registers is removed in Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.Event;
using UnityEngine;
using Xunit;

// The rules of the round: the straw and the oil, checkpoints, the level's blocks, unlocks and rewards.
public class GameTests : InProcess
{
	static EventDispatcher Events { get { return Singleton<Context>.Instance.GetEventDispatcher(); } }

	// An oil pocket 1.6 wide and 1 high around (0, -3), holding 10 oil (Gameplay.CaveOil).
	OilCave Cave()
	{
		GameObject go = Make("OilCave");
		go.transform.position = new Vector3(0, -3, 0);
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1);
		return go.AddComponent<OilCave>();
	}

	Straw StrawAt(float x, float y)
	{
		var straw = Make<Straw>();
		straw.transform.position = new Vector3(x, y, 0);
		return straw;
	}

	/// <summary>
	/// Steps the coroutine and advances one engine frame per step, so time passes between its
	/// yields.
	/// </summary>
	static void Run(IEnumerator routine)
	{
		while (routine.MoveNext()) Host.Frame();
	}

	[Fact]
	public void TheTipHitsTheOilPerfectlyNearItsMiddleOrMisses()
	{
		OilCave cave = Cave();
		// The tip at y −3.15 is 0.15 below the pocket's centre at −3, which counts as perfect.
		Assert.True(StrawAt(0, -3.15f).IsPerfect());
		Straw near = StrawAt(0.7f, -3.3f);
		// x 0.7 is within the half width of 0.8, and y −3.3 lies inside −3.5…−2.5: in the oil, but
		// off the middle.
		Assert.True(near.IsInOil());
		Assert.False(near.IsPerfect());
		// y −3.6 is below the pocket's bottom edge at −3.5.
		Assert.False(StrawAt(0, -3.6f).IsInOil());
		float drunk = 0;
		Run(near.DrinkOil(d => drunk += d));
		// Drinking sums to the pocket's 10 oil, checked to three decimals, and empties it.
		Assert.Equal(10f, drunk, 3);
		Assert.Equal(0f, cave.GetOilLevel());
	}

	[Fact]
	public void TheNextCheckpointIsTheNearestOneAheadOfThePlayer()
	{
		GameObject spawn = Make("PlayerSpawn", false);
		spawn.transform.position = new Vector3(-4, 0, 0);
		spawn.AddComponent<SpawnPoint>().id = "player";
		spawn.SetActive(true);
		var service = Make<CheckpointService>();
		try
		{
			// With no checkpoints, the next position is the player's spawn at x −4.
			Assert.Equal(-4f, service.GetNextCheckpointPosition().x);
			foreach (float x in new[] { 8f, -10f, -4f, 2f })
			{
				var checkpoint = Make<Checkpoint>();
				checkpoint.transform.position = new Vector3(x, 1, 0);
				LevelPanner.AllCheckpoints.Add(checkpoint);
			}
			// Of the checkpoints at 8, −10, −4 and 2, the nearest one strictly ahead of the player
			// at −4 is at 2; the one at −4 itself does not count.
			Assert.Equal(new Vector3(2, 1, 0), service.GetNextCheckpointPosition());
		}
		finally
		{
			// The list is static, so it is cleared even on failure to keep other tests from seeing
			// these checkpoints.
			LevelPanner.AllCheckpoints.Clear();
		}
	}

	// A block template 6 wide, pivot at its left edge, with a checkpoint.
	static LevelBlock Template(string name)
	{
		GameObject go = Host.NewPrefab(name);
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(6, 4);
		// A size of 6 × 4 with offset (3, −2) spans x 0…6 and y −4…0 from the pivot.
		box.offset = new Vector2(3, -2);
		Host.NewPrefab("Checkpoint", go.transform).AddComponent<Checkpoint>();
		return go.AddComponent<LevelBlock>();
	}

	// A panner over a 16:9 screen 10 high at the origin.
	LevelPanner Panner(params LevelGroup[] groups)
	{
		GameObject cam = Make("Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographic = true;
		Singleton<Context>.Instance.RegisterService<GameplayService>(Make<GameplayService>(false));
		var panner = Make<LevelPanner>(false);
		panner.levelGroups.AddRange(groups);
		panner.gameObject.SetActive(true);
		// Init and then Reset are called before the first pan.
		panner.Init();
		panner.Reset();
		return panner;
	}

	public override void Dispose()
	{
		Singleton<Context>.Instance.UnregisterService<GameplayService>();
		base.Dispose();
	}

	[Fact]
	public void BlocksSpawnAheadAndGoBehindAsTheWorldPans()
	{
		LevelPanner panner = Panner(new LevelGroup { blockTemplates = { Template("Block") } });
		for (int pan = 0; pan < 10; pan++)
		{
			// Each step pans 2.5, for 25 over the loop.
			panner.Pan(2.5f);
			List<LevelBlock> blocks = Enumerable.Range(0, 10).Select(panner.GetBlock).Where(b => b != null).ToList();
			Bounds screen = panner.GetScreenBounds(), level = panner.GetLevelBounds();
			Assert.True(level.min.x <= screen.min.x && level.max.x >= screen.max.x, "the blocks cover the screen");
			Assert.True(blocks[0].GetWorldBounds().max.x >= screen.min.x, "blocks behind the screen are gone");
			// Neighbouring blocks sit 6 apart, the template's width.
			for (int i = 1; i < blocks.Count; i++) Assert.Equal(blocks[i - 1].transform.position.x + 6, blocks[i].transform.position.x, 3);
			// The static checkpoint list holds exactly the live blocks' checkpoints, in order.
			Assert.Equal(blocks.SelectMany(b => b.checkpoints), LevelPanner.AllCheckpoints);
		}
		// A second panner, such as the hills behind, goes: the first one's checkpoints stay.
		Object.Destroy(Make<LevelPanner>());
		Frames(1);
		Assert.NotEmpty(LevelPanner.AllCheckpoints);
	}

	[Fact]
	public void UnlocksAreSavedAndAnnouncedOnce()
	{
		var unlocks = Make<UnlockablesService>();
		var unlocked = new List<string>();
		EventHandle<UnlockedPlayerEvent> handle = Events.Subscribe<UnlockedPlayerEvent>(e => unlocked.Add(e.PlayerId));
		// There are 16 characters; Player00 is active by default and Player01 starts locked.
		Assert.Equal(16, unlocks.GetUnlockablePlayers().Count);
		Assert.Equal("Player00", unlocks.ActivePlayer().Id);
		Assert.True(unlocks.IsPlayerLocked("Player01"));
		unlocks.UnlockPlayer("Player01");
		unlocks.UnlockPlayer("Player01");
		unlocks.ActivatePlayer("Player01");
		Events.Unsubscribe(handle);
		// The second unlock of Player01 does not announce it again.
		Assert.Equal(new[] { "Player01" }, unlocked);
		var again = Make<UnlockablesService>();
		Assert.False(again.IsPlayerLocked("Player01"));
		// A new service reads the saved state: Player00 and Player01 unlocked, and Player01
		// active.
		Assert.Equal(2, again.GetNumUnlockedCharacters());
		Assert.Equal("Player01", again.ActivePlayer().Id);
		foreach (UnlockablePlayer p in again.GetUnlockablePlayers()) again.UnlockPlayer(p.Id);
		// Once every character is unlocked, there is no new one left to pick.
		Assert.Null(again.GetRandomNewPlayer());
	}

	[Fact]
	public void OilLevelsUpWithCarryOverAndRewardsAWinnableCharacterThenOil()
	{
		Config("{\"Gameplay\":{\"Levels\":[{\"OilRequired\":10,\"RewardOil\":1},{\"OilRequired\":20,\"RewardOil\":2}]," +
			"\"Players\":[{\"Prefab\":\"P0\"},{\"Prefab\":\"P1\",\"CanWin\":true},{\"Prefab\":\"P2\"}]}}");
		var unlocks = Make<UnlockablesService>();
		var levels = Make<PlayerLevelService>();
		var log = new List<string>();
		var consumed = Events.Subscribe<OilConsumedEvent>(e => log.Add("oil " + e.Total));
		var leveled = Events.Subscribe<LeveledUpEvent>(e => log.Add("level " + e.NewLevel));
		levels.AddOil(35);
		levels.AddOil(4);
		Events.Unsubscribe(consumed);
		Events.Unsubscribe(leveled);
		// With requirements of 10 and 20, the expected total 5 is 35 less both requirements. It is
		// reported before the single level-up event to level 2, and 4 more oil makes 9.
		Assert.Equal(new[] { "oil 5", "level 2", "oil 9" }, log);
		Assert.Equal(20f, levels.GetNextLevelRequirements().OilRequired);
		Reward reward = levels.GetRewardForCurrentLevel();
		// The first reward is the character marked CanWin, P1.
		Assert.Equal("P1", reward.player.Id);
		unlocks.UnlockPlayer("P1");
		reward = levels.GetRewardForCurrentLevel();
		Assert.Equal(Reward.RewardType.Oil, reward.type);
		// Once P1 is unlocked, the reward is oil instead, 2, the RewardOil of the second level
		// entry.
		Assert.Equal(2, reward.amount);
	}
}
