// Stands in for the game's prefab files (not part of the source): characters, straws, store tiles, level blocks and
// effects composed in code, plus the small helpers the scenes use ("a text", "a sprite", "a button", "a menu").
using System;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.UI;
using UnityEngine;

public static class Prefabs
{
	public static GameObject storeTile, perfectEffect, boxBreak;
	public static LevelBlock tutorialBlock, hills;
	public static List<LevelBlock> blocks = new List<LevelBlock>();

	// Every prefab object: what is made under one is a prefab object too.
	static readonly HashSet<GameObject> prefabObjects = new HashSet<GameObject>();

	public static void Create()
	{
		GameObject straw = Prefab("Straw");
		Transform art = Sprite(straw.transform, "StrawArt", "Straw", 0.2f, 1).transform;
		straw.Add<Straw>(s => { s.art = art; s.length = 0.5f; });

		for (int i = 0; i < 16; i++)
		{
			string id = "Player" + i.ToString("00");
			GameObject p = Prefab(id);
			Sprite(p.transform, "Character", id, 1.2f, 1.6f, 0, 0.8f).gameObject.Add<Animator>();
			SpawnPoint spawn = Obj("StrawSpawn", p.transform, 0.4f, 0.3f).Add<SpawnPoint>(s => s.prefab = straw);
			SpawnPoint carry = Obj("StrawCarry", p.transform, -0.5f, 0.6f).Add<SpawnPoint>(s => s.prefab = straw);
			p.Add<Player>(c => { c.strawSpawn = spawn; c.strawSpawnCarrying = carry; c.movementEasing = EaseType.QuadraticInOut; });
			Host.RegisterResource("Players/" + id, p);
			Host.RegisterResource("Players/" + id + "Static", Sprite(Prefab(id + "Static").transform, "Sprite", id + "Static", 1.2f, 1.6f).gameObject);
		}

		storeTile = Prefab("PlayerStoreTile");
		SpawnPoint tilePlayer = Obj("PlayerSpawn", storeTile.transform, 0, -1).Add<SpawnPoint>();
		SpawnPoint tileSprite = Obj("StaticSpriteSpawn", storeTile.transform, 0, -1).Add<SpawnPoint>();
		storeTile.Add<tk2dUILayout>();
		storeTile.Add<PlayerStoreTile>(t => { t.playerSpawnPoint = tilePlayer; t.playerStaticSpriteSpawnPoint = tileSprite; });

		perfectEffect = Prefab("PerfectEffect");
		boxBreak = Prefab("BoxBreak");

		// Ground blocks: 6 wide, from the screen's bottom edge (y -5) up to y -0.1; the player stands at y 0.
		// The oil pocket sits under the checkpoint, 0.4 ahead (where the straw goes in).
		tutorialBlock = Block("Block_Tutorial", Theme.Normal, -2.5f, 1.6f);
		blocks.Add(Block("Block_Shallow", Theme.Normal, -2f, 1.2f));
		blocks.Add(Block("Block_Middle", Theme.Normal, -3f, 1f));
		blocks.Add(Block("Block_Deep", Theme.Normal, -4f, 0.8f));
		blocks.Add(Block("Block_Desert", Theme.Desert, -2.5f, 1f));
		blocks.Add(Block("Block_Night", Theme.Night, -3.5f, 1f));
		blocks.Add(Block("Block_Narrow", Theme.Normal, -3f, 0.4f));
		hills = Prefab("Hills").Add<LevelBlock>();
		hills.gameObject.Add<BoxCollider2D>(b => { b.size = new Vector2(9, 2); b.offset = new Vector2(4.5f, 1); });
		Sprite(hills.transform, "HillsArt", "Hills", 9, 2, 4.5f, 1);
	}

	static LevelBlock Block(string name, Theme theme, float pocketY, float pocketHeight)
	{
		const float W = 6, H = 4.9f;
		GameObject b = Prefab(name);
		b.Add<BoxCollider2D>(c => { c.size = new Vector2(W, H); c.offset = new Vector2(W / 2, H / 2); });
		Sprite(b.transform, "Ground", "Ground_" + theme, W, H, W / 2, H / 2);
		Obj("Checkpoint", b.transform, W / 2, H + 0.1f).Add<Checkpoint>();
		GameObject cave = Obj("OilCave", b.transform, W / 2 + 0.4f, pocketY + 5);
		cave.Add<BoxCollider2D>(c => c.size = new Vector2(1.6f, pocketHeight));
		cave.Add<OilCave>();
		Sprite(cave.transform, "Oil", "Oil", 1.6f, pocketHeight);
		tk2dTextMesh sign = Text(b.transform, "OilCaveSign", "", W / 2 + 1.2f, H + 1);
		sign.gameObject.Add<OilCaveSign>(s => s.OilCaveText = sign);
		return b.Add<LevelBlock>(l => l.theme = theme);
	}

	// ---- helpers (scene objects while a scene is built; prefab children under a prefab) ----

	public static GameObject Prefab(string name, Transform parent = null)
	{
		GameObject go = Host.NewPrefab(name, parent);
		prefabObjects.Add(go);
		return go;
	}

	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go;
		if (parent != null && prefabObjects.Contains(parent.gameObject))
		{
			go = Prefab(name, parent);
		}
		else
		{
			go = new GameObject(name);
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	public static tk2dTextMesh Text(Transform parent, string name, string text, float x, float y)
	{
		return Obj(name, parent, x, y).Add<tk2dTextMesh>(t => t.text = text);
	}

	// A blank placeholder: a size and sprite names (the first one shown), no pixels.
	public static tk2dSprite Sprite(Transform parent, string name, string sprite, float w, float h, float x = 0, float y = 0, params string[] more)
	{
		var names = new List<string> { sprite };
		names.AddRange(more);
		return Obj(name, parent, x, y).Add<tk2dSprite>(s => { s.Collection = new tk2dSpriteCollectionData { spriteNames = names }; s.size = new Vector2(w, h); });
	}

	// A button named after the method it calls on target; its collider (UI layer) lets gameplay ignore touches over it.
	public static tk2dUIItem Button(Component target, string method, float x, float y, Transform parent = null)
	{
		GameObject go = Obj(method, parent ?? target.transform, x, y);
		go.layer = 5;
		go.Add<BoxCollider>(c => c.size = new Vector3(2, 0.8f, 1));
		return go.Add<tk2dUIItem>(b => { b.sendMessageTarget = target.gameObject; b.SendMessageOnClickMethodName = method; });
	}

	// A menu: an inactive child of the UIManager.
	public static T Menu<T>(Transform ui, string initialState = null) where T : UIMenu
	{
		GameObject go = Obj(typeof(T).Name, ui);
		go.SetActive(false);
		return go.Add<T>(m => m.initialState = initialState);
	}

	public static UIState State(string name, GameObject[] activate, GameObject[] deactivate = null)
	{
		return new UIState { name = name, activate = activate ?? new GameObject[0], deactivate = deactivate ?? new GameObject[0] };
	}
}
