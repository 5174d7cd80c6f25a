// Stands in for 2D Toolkit's tk2dClippedSprite: the normalized part of the sprite that is shown.
using UnityEngine;

public class tk2dClippedSprite : MonoBehaviour {
    public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
