/*
 * Reads one character from a config entry and loads its two prefabs from Resources under
 * "Players/". The as-casts leave a prefab property null when nothing loads there.
 */
using UnityEngine;

// One character of Gameplay.Players; IsLocked is kept live by UnlockablesService.
public class UnlockablePlayer
{
	public string Id { get; private set; }
	public string Name { get; private set; }
	public string Comment { get; private set; }
	public string ProductId { get; private set; }
	public bool CanWin { get; private set; }
	public bool IsLocked { get; internal set; }
	public GameObject Prefab { get; private set; }
	public GameObject StaticSpritePrefab { get; private set; }

	public UnlockablePlayer(Config config)
	{
		// The id is the "Prefab" value, so Name falls back to it and the Resources path is built
		// from it.
		Id = config.Get<string>("Prefab", null);
		Name = config.Get<string>("Name", Id);
		Comment = config.Get<string>("Comment", "");
		ProductId = config.Get<string>("ProductId", null);
		CanWin = config.Get<bool>("CanWin", false);
		Prefab = Resources.Load("Players/" + Id) as GameObject;
		StaticSpritePrefab = Resources.Load("Players/" + config.Get<string>("StaticSprite", null)) as GameObject;
	}
}
