// Stands in for 2D Toolkit's tk2dTextMesh: holds the text and its look; no mesh is built.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
    // Estimated glyph advance and line height in font units (no font metrics without the font texture).
    private const float kCharWidth = 0.5f, kLineHeight = 1f;

    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public tk2dFontData font { get; set; }

    // World-space bounds of the string as this mesh would lay it out, centred on the transform.
    public Bounds GetEstimatedMeshBoundsForString(string str) {
        string[] lines = str.Split('\n');
        int longest = 0;
        foreach (string line in lines) {
            longest = System.Math.Max(longest, line.Length);
        }
        return new Bounds(transform.position, new Vector3(longest * kCharWidth * scale.x, lines.Length * kLineHeight * scale.y, 0f));
    }
}
