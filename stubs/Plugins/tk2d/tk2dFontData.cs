// Stands in for 2D Toolkit's tk2dFontData: a font asset, known by its name.
public class tk2dFontData : UnityEngine.Object {
}
