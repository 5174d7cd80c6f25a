/*
 * Shows the oil level of the cave in the same level block, rounded to a whole number.
 */
using UnityEngine;

public class OilCaveSign : MonoBehaviour {

	public tk2dTextMesh OilCaveText;
	private OilCave oilCave;

	void Start() {
		LevelBlock lb = GetComponentInParent <LevelBlock>();
		if(lb != null){
			oilCave = lb.GetComponentInChildren<OilCave>();
		}
	}

	void LateUpdate() {
		if(oilCave != null && OilCaveText != null){
			OilCaveText.text = Mathf.RoundToInt( oilCave.GetOilLevel() ).ToString();
		}
	}
}
