using System;
using System.Collections;
using UnityEngine;

// Scene: the straw's pivot is its lower end (the tip); it grows upward from there by `length` world
// units. Optional `art`: a unit-tall child with its pivot at its bottom, stretched to the length.
// Needs no collider; the oil under the tip is found through OilCave.
public class Straw : MonoBehaviour
{
	public Transform art;
	public float length = 1.0f;
	public float width = 0.2f;
	public float speed = 4.0f;            // Gameplay.StrawSpeed, units per second
	public float maxLength = 8.0f;        // Gameplay.StrawMaxLength
	public float perfectTolerance = 0.2f; // Gameplay.PerfectTolerance, tip to oil middle
	public float drinkSpeed = 10.0f;      // Gameplay.DrinkSpeed, oil per second
	public float insertDuration = 0.2f;

	public bool IsExpanding { get; private set; }

	void Awake()
	{
		speed = AppConfig.Get<float>("Gameplay.StrawSpeed", speed);
		maxLength = AppConfig.Get<float>("Gameplay.StrawMaxLength", maxLength);
		perfectTolerance = AppConfig.Get<float>("Gameplay.PerfectTolerance", perfectTolerance);
		drinkSpeed = AppConfig.Get<float>("Gameplay.DrinkSpeed", drinkSpeed);
		SetLength(length);
	}

	void Update()
	{
		if (IsExpanding)
		{
			SetLength(length + speed * Time.deltaTime);
			if (length >= maxLength)
			{
				SetLength(maxLength);
				IsExpanding = false;
			}
		}
	}

	void SetLength(float newLength)
	{
		length = newLength;
		if (art != null)
		{
			art.localScale = new Vector3(1, length, 1);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void StartExpanding()
	{
		IsExpanding = true;
	}

	public void StopExpanding()
	{
		IsExpanding = false;
	}

	public IEnumerator ExpandToHeight(float height)
	{
		while (length < height)
		{
			yield return null;
			SetLength(Mathf.Clamp(length + speed * Time.deltaTime, 0.0f, height));
		}
		SetLength(height);
	}

	public IEnumerator InsertIntoGround(float groundY)
	{
		Vector3 from = transform.position;
		Vector3 to = new Vector3(from.x, groundY - length, from.z);
		float t = 0.0f;
		while (t < insertDuration)
		{
			yield return null;
			t += Time.deltaTime;
			transform.position = from + (to - from) * Mathf.Clamp01(t / insertDuration);
		}
		transform.position = to;
	}

	public bool IsInOil()
	{
		return OilCave.At(transform.position) != null;
	}

	public bool IsPerfect()
	{
		OilCave cave = OilCave.At(transform.position);
		return cave != null && Mathf.Abs(transform.position.y - (cave.OilHeight() + cave.OilBase()) / 2) <= perfectTolerance;
	}

	public IEnumerator DrinkOil(Action<float> onDelta)
	{
		OilCave cave = OilCave.At(transform.position);
		while (cave != null && cave.GetOilLevel() > 0)
		{
			yield return null;
			onDelta(cave.Drain(drinkSpeed * Time.deltaTime));
		}
	}

	// World bounds; min.y is the tip, size.y the length.
	public Bounds GetBounds()
	{
		Vector3 tip = transform.position;
		return new Bounds(new Vector3(tip.x, tip.y + length / 2, tip.z), new Vector3(width, length, 0));
	}
}
