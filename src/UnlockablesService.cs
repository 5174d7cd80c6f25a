/*
 * Builds the character list once in Awake, and every later lookup by id goes through Find.
 * UnlockPlayer is the only place that clears a lock after Awake: it updates the object, saves the
 * flag and dispatches UnlockedPlayerEvent.
 */
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Event;
using UnityEngine;

// The characters of Gameplay.Players, in config order. The first one is unlocked and active on a fresh
// profile. Saved in PlayerConfig: "PlayerUnlocked.<Id>" (bool) and "ActivePlayer" (index).
public class UnlockablesService : Service<UnlockablesService>
{
	List<UnlockablePlayer> players = new List<UnlockablePlayer>();

	protected override void Awake()
	{
		base.Awake();

		Config[] configs = AppConfig.Get<Config[]>("Gameplay.Players", new Config[0]);
		for (int i = 0; i < configs.Length; i++)
		{
			UnlockablePlayer player = new UnlockablePlayer(configs[i]);
			// Index 0 is unlocked whatever is saved. For example, with three configs and only the
			// third saved as unlocked, the locks are false, true, false.
			player.IsLocked = i > 0 && !PlayerConfig.Get<bool>("PlayerUnlocked." + player.Id, false);
			players.Add(player);
		}
	}

	public List<UnlockablePlayer> GetUnlockablePlayers()
	{
		return players;
	}

	UnlockablePlayer Find(string id)
	{
		return players.Find(p => p.Id == id);
	}

	public UnlockablePlayer ActivePlayer()
	{
		return players[PlayerConfig.Get<int>("ActivePlayer", 0)];
	}

	public void ActivatePlayer(string id)
	{
		// Stores the list index, not the id, so the saved value depends on the config order.
		PlayerConfig.Set<int>("ActivePlayer", players.IndexOf(Find(id)));
	}

	public GameObject GetCurrentPlayerPrefab()
	{
		return ActivePlayer().Prefab;
	}

	public bool IsPlayerLocked(string id)
	{
		return Find(id).IsLocked;
	}

	public void UnlockPlayer(string id)
	{
		UnlockablePlayer player = Find(id);
		// Returning early for an already unlocked character keeps the save and the event to one
		// per unlock.
		if (!player.IsLocked)
		{
			return;
		}
		player.IsLocked = false;
		PlayerConfig.Set<bool>("PlayerUnlocked." + id, true);
		GetContext().GetEventDispatcher().DispatchEvent(new UnlockedPlayerEvent { PlayerId = id });
	}

	public int GetNumUnlockedCharacters()
	{
		return players.FindAll(p => !p.IsLocked).Count;
	}

	public UnlockablePlayer GetRandomNewPlayer()
	{
		List<UnlockablePlayer> locked = players.FindAll(p => p.IsLocked);
		// The int overload of Random.Range excludes its upper bound, so each locked character can
		// be picked. With none locked, the result is null.
		return locked.Count > 0 ? locked[Random.Range(0, locked.Count)] : null;
	}
}
