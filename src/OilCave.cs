using System.Collections.Generic;
using UnityEngine;

// Scene: a child of a LevelBlock with a BoxCollider2D on its own GameObject marking the oil pocket
// (world bounds: top = OilHeight, bottom = OilBase). oil = the amount it holds (Gameplay.CaveOil).
public class OilCave : MonoBehaviour
{
	public static int NumCavesSpawned = 0;

	static List<OilCave> liveCaves = new List<OilCave>();

	public float oil = 10.0f;

	void Awake()
	{
		oil = AppConfig.Get<float>("Gameplay.CaveOil", oil);
		NumCavesSpawned++;
		liveCaves.Add(this);
	}

	void OnDestroy()
	{
		liveCaves.Remove(this);
	}

	Bounds Pocket()
	{
		return GetComponent<BoxCollider2D>().bounds;
	}

	public float OilHeight()
	{
		return Pocket().max.y;
	}

	public float OilBase()
	{
		return Pocket().min.y;
	}

	public float GetOilLevel()
	{
		return oil;
	}

	// Takes up to amount out of the cave; returns what was taken.
	public float Drain(float amount)
	{
		amount = Mathf.Clamp(amount, 0.0f, oil);
		oil -= amount;
		return amount;
	}

	// The cave whose pocket holds the point, or null.
	public static OilCave At(Vector3 point)
	{
		foreach (OilCave cave in liveCaves)
		{
			Bounds b = cave.Pocket();
			if (point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y)
			{
				return cave;
			}
		}
		return null;
	}
}
