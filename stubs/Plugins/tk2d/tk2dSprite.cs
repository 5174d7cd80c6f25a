// Stands in for 2D Toolkit's tk2dSprite: the sprite id within its collection and the sprite's size; nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
    public tk2dSpriteCollectionData Collection;
    public int spriteId;
    public Vector2 size = new Vector2(1f, 1f);

    // As in 2D Toolkit, an unknown name resolves to sprite 0.
    public int GetSpriteIdByName(string name) {
        return System.Math.Max(0, Collection.spriteNames.IndexOf(name));
    }

    public void SetSprite(int newSpriteId) {
        spriteId = newSpriteId;
    }

    // Local-space bounds of the sprite mesh.
    public Bounds GetBounds() {
        return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
    }
}
