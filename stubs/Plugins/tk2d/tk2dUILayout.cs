// Stands in for 2D Toolkit's tk2dUILayout: marks a laid-out UI group (layout itself needs no work here).
using UnityEngine;

public class tk2dUILayout : MonoBehaviour {
}
