/*
 * Concrete debug shapes used by DebugDraw. Each class has a static factory and public fields that
 * DebugDraw fills before OnCreated. The Vectrosity-backed shapes build their line object once in
 * OnCreated, put it on the "DebugDraw" sorting layer, and destroy it in OnDestroyed. Text has no
 * line object and is laid out and drawn anew in every OnGUI call.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DebugDrawBoxElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawBoxElement> Factory = new DebugDrawElementFactory<DebugDrawBoxElement>();

	public Vector3 position = Vector3.zero;
	public Vector3 size = Vector3.one;
	/// <summary>
	/// Applies only when nothing assigns orientation; DebugDraw.DrawBox always sets it.
	/// </summary>
	public Quaternion orientation = Quaternion.Euler(0, 45, 0);
	public Color color = Color.white;
	public float thickness = 1.0f;

	private VectorLine line;

	public override void OnCreated()
	{
		// Discrete lines take point pairs, so the 12 cube edges need 24 points for MakeCube to
		// fill.
		line = new VectorLine("Box", new Vector3[(12 + 12)], color, null, thickness, LineType.Discrete);
		line.MakeCube(position, size.x, size.y, size.z);
		// MakeCube builds an axis-aligned cube, and each point is then rotated about position by
		// orientation, so the box turns in place rather than around the world origin.
		for (int i = 0; i < line.points3.Length; i++)
		{
			line.points3[i] = orientation * (line.points3[i] - position) + position;
		}

		// Draws the points once, so the rotated positions must be written before this call.
		line.Draw3D();
		line.vectorObject.GetComponent<Renderer>().sortingLayerName = "DebugDraw";
	}

	public override void OnDestroyed()
	{
		VectorLine.Destroy(ref line);
	}
}

public class DebugDrawCircleElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawCircleElement> Factory = new DebugDrawElementFactory<DebugDrawCircleElement>();

	public Vector3 position = Vector3.zero;
	public float radius = 1.0f;
	public Vector3 upVector = Vector3.up;
	public Color color = Color.white;
	public float thickness = 1.0f;

	private VectorLine line;

	public override void OnCreated()
	{
		List<Vector3> points = new List<Vector3>();
		int segments = 32;

		// A loop of 32 segments needs 33 points; these zero placeholders are overwritten by
		// MakeCircle.
		for (int i = 0; i < (segments + 1); i++)
		{
			points.Add(Vector3.zero);
		}

		line = VectorLine.SetLine3D(color, points.ToArray());
		line.MakeCircle(position, upVector, radius, segments);
		line.lineWidth = thickness;
		line.vectorObject.GetComponent<Renderer>().sortingLayerName = "DebugDraw";
	}

	public override void OnDestroyed()
	{
		VectorLine.Destroy(ref line);
	}

}

public class DebugDrawColliderElement : DebugDrawElement 
{
	public static DebugDrawElementFactory<DebugDrawColliderElement> Factory = new DebugDrawElementFactory<DebugDrawColliderElement>();

	public Collider collider;
	public Color color = Color.white;
	public float thickness = 1.0f;

	private VectorLine line;

	public override void OnCreated()
	{

	}

	public override void OnDestroyed()
	{

	}
}

public class DebugDrawLineElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawLineElement> Factory = new DebugDrawElementFactory<DebugDrawLineElement>();

	public Vector3 startPos = Vector3.zero;
	public Vector3 endPos = Vector3.zero;
	public Color color = Color.white;
	public float thickness = 1.0f;

	private VectorLine line;

	public override void OnCreated()
	{
		List<Vector3>points = new List<Vector3>();
		// A single two-point segment from startPos to endPos.
		points.Add(startPos);
		points.Add(endPos);

		line = VectorLine.SetLine3D(color, points.ToArray());
		line.lineWidth = thickness;
		line.vectorObject.GetComponent<Renderer>().sortingLayerName = "DebugDraw";
	}

	public override void OnDestroyed()
	{
		VectorLine.Destroy(ref line);
	}

}

public class DebugDrawPointElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawPointElement> Factory = new DebugDrawElementFactory<DebugDrawPointElement>();

	public Vector3 position = Vector3.zero;
	public Color color = Color.white;
	public float size = 4.0f;

	private VectorPoints points;

	public override void OnCreated()
	{
		// VectorPoints takes parallel arrays of positions and colours, here one of each, with size
		// as the dot width.
		Vector3[] linePoints = new[] { position };
		Color[] colors = new[] { color };

		points = new VectorPoints("Dots", linePoints, colors, null, size);

		points.Draw();
		points.vectorObject.GetComponent<Renderer>().sortingLayerName = "DebugDraw";
	}

	public override void OnDestroyed()
	{
		VectorLine.Destroy(ref points);
	}
}

public class DebugDrawSphereElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawSphereElement> Factory = new DebugDrawElementFactory<DebugDrawSphereElement>();

	public Vector3 position = Vector3.zero;
	public float radius = 1.0f;
	public Color color = Color.white;
	public float thickness = 1.0f;

	public override void OnCreated()
	{
		
	}

	public override void OnDestroyed()
	{
	 
	}

}

public class DebugDrawTextElement : DebugDrawElement
{
	public static DebugDrawElementFactory<DebugDrawTextElement> Factory = new DebugDrawElementFactory<DebugDrawTextElement>();

	public TextAnchor textAnchor;
	public string text = string.Empty;
	public int textSize = 9;
	public float thickness = 1.0f;
	public Vector2 screenPosition = Vector2.zero;
	public Vector2 dimensions = Vector2.zero;
	public Color color = Color.white;

	public override void OnGUI()
	{
		// Tints everything drawn after it in this GUI pass, not only this label.
		GUI.color = color;

		// Calculate a proper rect for the text.
		GUIStyle labelStyle = GUI.skin.GetStyle("Label");
		// The Label style of GUI.skin is changed in place, so this size and alignment remain for
		// later labels that use that style.
		labelStyle.fontSize = textSize;
		labelStyle.alignment = textAnchor;
		Vector2 rectDimensions = dimensions;

		// If the user did not provide the dimensions, calculate them.
		if (dimensions == Vector2.zero)
		{
			rectDimensions = labelStyle.CalcSize(new GUIContent(text));
		}

		Vector2 offsetVector = Vector2.zero;

		// Calculate an offset for the center and right anchors.
		if (textAnchor == TextAnchor.LowerCenter || textAnchor == TextAnchor.MiddleCenter || textAnchor == TextAnchor.UpperCenter)
		{
			offsetVector.x -= rectDimensions.x / 2.0f;
		}
		else if (textAnchor == TextAnchor.UpperRight || textAnchor == TextAnchor.MiddleRight || textAnchor == TextAnchor.LowerRight)
		{
			offsetVector.x -= rectDimensions.x;
		}

		// Calculate an offset for the top, middle and bottom anchors.
		if (textAnchor == TextAnchor.LowerLeft || textAnchor == TextAnchor.LowerCenter || textAnchor == TextAnchor.LowerRight)
		{
			offsetVector.y -= rectDimensions.y;
		}
		else if (textAnchor == TextAnchor.MiddleLeft || textAnchor == TextAnchor.MiddleCenter || textAnchor == TextAnchor.MiddleRight)
		{
			offsetVector.y -= rectDimensions.y / 2.0f;
		}

		// Flips the bottom-up screenPosition to GUI's top-down y and then shifts the rect by
		// offsetVector. For example, with MiddleCenter, text 100×20, screenPosition (300, 50) and
		// Screen.height 600, the rect starts at (300, 550), and its centre (350, 560) moves by
		// (-50, -10) to (300, 550), which centres the text on the point.
		Rect textRect = new Rect(screenPosition.x, Screen.height - screenPosition.y, rectDimensions.x, rectDimensions.y);
		textRect.center += offsetVector;

		// Draw the text
		GUI.Label(textRect, text, labelStyle);
	}
}
