using Cydalor.Core;
using Cydalor.Core.Event;
using UnityEngine;

// Turns the oil the player drinks into levels. Gameplay.Levels[i] = { OilRequired, RewardOil }: the oil
// needed to go from level i to i + 1 and the oil reward for reaching it (the last entry repeats).
// Saved in PlayerConfig: "PlayerLevel" (int) and "PlayerOil" (oil toward the next level).
public class PlayerLevelService : Service<PlayerLevelService>
{
	EventHandle<PlayerDrinkOilEvt> drinkOilHandle = null;

	protected override void OnEnable()
	{
		base.OnEnable();
		drinkOilHandle = GetContext().GetEventDispatcher().Subscribe<PlayerDrinkOilEvt>(OnDrinkOil);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GetContext().GetEventDispatcher().Unsubscribe<PlayerDrinkOilEvt>(drinkOilHandle);
	}

	// Oil drunk in the tutorial doesn't count, as the bottle (GameUIMenu.OnOilConsumed) leaves it out.
	void OnDrinkOil(PlayerDrinkOilEvt evt)
	{
		if (GetContext().GetService<GameplayService>().IsTutorial)
			return;
		AddOil(evt.OilConsumedDelta);
	}

	int Level
	{
		get { return PlayerConfig.Get<int>("PlayerLevel", 0); }
		set { PlayerConfig.Set<int>("PlayerLevel", value); }
	}

	Config LevelConfig(int level)
	{
		Config[] levels = AppConfig.Get<Config[]>("Gameplay.Levels", null);
		return levels[System.Math.Min(level, levels.Length - 1)];
	}

	public PlayerLevelRequirements GetNextLevelRequirements()
	{
		return new PlayerLevelRequirements { OilRequired = LevelConfig(Level).Get<float>("OilRequired", 0) };
	}

	public float GetCurrentOilAmount()
	{
		return PlayerConfig.Get<float>("PlayerOil", 0);
	}

	public void AddOil(float amount)
	{
		float oil = GetCurrentOilAmount() + amount;
		float required = GetNextLevelRequirements().OilRequired;
		int levelsGained = 0;
		while (oil >= required)
		{
			oil -= required;
			Level++;
			levelsGained++;
			required = GetNextLevelRequirements().OilRequired;
		}
		PlayerConfig.Set<float>("PlayerOil", oil);

		GetContext().GetEventDispatcher().DispatchEvent(new OilConsumedEvent { Delta = amount, Total = oil });
		if (levelsGained > 0)
		{
			GetContext().GetEventDispatcher().DispatchEvent(new LeveledUpEvent { NewLevel = Level });
		}
	}

	public void IncrementLevel()
	{
		Level++;
	}

	// The level just reached pays a character that can still be won, else its oil reward.
	public Reward GetRewardForCurrentLevel()
	{
		UnlockablesService unlockables = GetContext().GetService<UnlockablesService>();
		var winnable = unlockables.GetUnlockablePlayers().FindAll(p => p.IsLocked && p.CanWin);
		if (winnable.Count > 0)
		{
			return new Reward { type = Reward.RewardType.NewPlayer, player = winnable[Random.Range(0, winnable.Count)] };
		}
		return new Reward { type = Reward.RewardType.Oil, amount = LevelConfig(Level - 1).Get<int>("RewardOil", 0) };
	}
}
