// Stands in for 2D Toolkit's tk2dSpriteCollectionData: the sprite names of a collection, indexed by sprite id.
using System.Collections.Generic;

public class tk2dSpriteCollectionData {
    public List<string> spriteNames = new List<string>();
}
