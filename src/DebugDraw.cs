/*
 * Collects short-lived debug visuals in one static list shared by all callers. Each Draw call
 * takes an element from its type's factory, fills its fields and hands it to AddDebugDrawElement,
 * which stamps the time and calls OnCreated so the element can build its own Vectrosity geometry.
 * FixedUpdate retires expired elements. OnGUI gives every live element an immediate-mode GUI pass,
 * which is how text is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DebugDraw : SingletonBehaviour<DebugDraw> 
{
	
	public static bool Enabled = false;

	private static List<DebugDrawElement> debugElements = new List<DebugDrawElement>();

	private static Color defaultDebugDrawColor = Color.yellow;

	protected override void Awake()
	{
		// Keeps this object alive across scene loads so the static list keeps being processed.
		DontDestroyOnLoad(gameObject);
	}

	public static void DrawLine(Vector3 startPos, Vector3 endPos)
	{
		DrawLine(startPos, endPos, defaultDebugDrawColor);
	}

	public static void DrawLine(Vector3 startPos, Vector3 endPos, Color color, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawLineElement element = DebugDrawLineElement.Factory.Create();
		element.startPos = startPos;
		element.endPos = endPos;
		element.color = color;
		element.thickness = thickness;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawCircle(Vector3 position)
	{
		DrawCircle(position, 1.0f);
	}

	public static void DrawCircle(Vector3 position, float radius)
	{
		DrawCircle(position, radius, Vector3.up);
	}

	public static void DrawCircle(Vector3 position, float radius, Vector3 upVector)
	{
		DrawCircle(position, radius, upVector, defaultDebugDrawColor);
	}

	public static void DrawCircle(Vector3 position, float radius, Vector3 upVector, Color color, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawCircleElement element = DebugDrawCircleElement.Factory.Create();
		element.position = position;
		element.radius = radius;
		// A zero-length up vector cannot orient a circle, so it falls back to world up.
		element.upVector = upVector.magnitude == 0 ? Vector3.up : upVector;
		element.color = color;
		element.thickness = thickness;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawText(string text, Vector2 position)
	{
		DrawText(text, position, Vector2.zero, defaultDebugDrawColor);
	}

	/// <summary>
	/// screenPosition is measured from the bottom-left of the screen; a zero dimensions vector
	/// makes the element size itself to the text.
	/// </summary>
	public static void DrawText(string text, Vector2 screenPosition, Vector2 dimensions, Color color, int textSize = 9, TextAnchor textAnchor = TextAnchor.MiddleLeft, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawTextElement element = DebugDrawTextElement.Factory.Create();
		element.text = text;
		element.thickness = thickness;
		element.textSize = textSize;
		element.screenPosition = screenPosition;
		element.dimensions = dimensions;
		element.color = color;
		element.textAnchor = textAnchor;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawBox(Vector3 position, Vector3 size)
	{
		DrawBox(position, size, Quaternion.identity);
	}

	public static void DrawBox(Vector3 position, Vector3 size, Quaternion orientation)
	{
		DrawBox(position, size, orientation, defaultDebugDrawColor);
	}

	public static void DrawBox(Vector3 position, Vector3 size, Quaternion orientation, Color color, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawBoxElement element = DebugDrawBoxElement.Factory.Create();
		element.position = position;
		element.size = size;
		element.orientation = orientation;
		element.thickness = thickness;
		element.color = color;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawPoint(Vector3 position)
	{
		DrawPoint(position, defaultDebugDrawColor);
	}

	public static void DrawPoint(Vector3 position, Color color, float size = 4.0f, float lifespan = 0.0f)
	{
		DebugDrawPointElement element = DebugDrawPointElement.Factory.Create();
		element.position = position;
		element.color = color;
		element.size = size;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawSphere(Vector3 position, float radius)
	{
		DrawSphere(position, radius, defaultDebugDrawColor);
	}

	public static void DrawSphere(Vector3 position, float radius, Color color, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawSphereElement element = DebugDrawSphereElement.Factory.Create();
		element.position = position;
		element.radius = radius;
		element.color = color;
		element.thickness = thickness;

		AddDebugDrawElement(element, lifespan);
	}

	public static void DrawCollider(Collider collider)
	{
		DrawBox(collider, defaultDebugDrawColor);
	}

	public static void DrawBox(Collider collider, Color color, float thickness = 1.0f, float lifespan = 0.0f)
	{
		DebugDrawColliderElement element = DebugDrawColliderElement.Factory.Create();
		element.collider = collider;
		element.thickness = thickness;
		element.color = color;

		AddDebugDrawElement(element, lifespan);
	}

	/// <summary>
	/// Fields must already be filled, because OnCreated builds the geometry from them; lifespan is
	/// in seconds of Time.time.
	/// </summary>
	private static void AddDebugDrawElement(DebugDrawElement element, float lifespan)
	{
		element.lifespan = lifespan;
		element.createdTime = Time.time;
		element.OnCreated();
		
		debugElements.Add(element);
	}

	#region MonoBehaviour

	void FixedUpdate()
	{
		List<DebugDrawElement> removedElements = new List<DebugDrawElement>();

		//Process Removed
		foreach (DebugDrawElement element in debugElements)
		{
			// A zero lifespan means a single pass. framesActive is still 0 on the first
			// FixedUpdate, so the element survives that pass unless Time.time has already moved
			// past createdTime, and it is removed on the next pass. An element created at 2.0 with
			// lifespan 0.5 is removed on the first pass where Time.time exceeds 2.5.
			if (element.lifespan == 0.0f && element.framesActive > 0)
			{
				removedElements.Add(element);
			}
			else if (Time.time > element.createdTime + element.lifespan)
			{
				removedElements.Add(element);
			}
			element.framesActive++;
		}

		foreach (DebugDrawElement element in removedElements)
		{
			// Release runs OnDestroyed first, letting the element destroy its drawing objects
			// before the list drops it.
			element.Release();
		}

		// Removal waits until after iteration because the list cannot change inside the foreach.
		debugElements.RemoveAll(element => (removedElements.Contains(element)));
	}

	/// <summary>
	/// OnGUI can run several times per frame; only elements that override OnGUI, such as text, draw
	/// anything here.
	/// </summary>
	void OnGUI()
	{
		foreach (DebugDrawElement element in debugElements)
		{
			element.OnGUI();
		}
	}

	#endregion

}
