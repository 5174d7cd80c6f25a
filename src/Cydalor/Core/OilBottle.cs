/*
 * Shows progress toward an oil requirement as a whole-number count, a floored percentage and the
 * height of a clipped fill sprite.
 */
using UnityEngine;

namespace Cydalor.Core {
	public class OilBottle : CoreBehaviour {
		public tk2dTextMesh nextUnlockText;
		public tk2dTextMesh percentText;

		public tk2dClippedSprite oilLevelSprite;

		public void SetOilRequirements(float oilAmountRequired, float currentOil) {
			// Capping the current oil keeps the display at 100% or below. Example: 30 of 120 shows
			// "30/120" and "25%", and sets the clip height to 0.25.
			if (currentOil > oilAmountRequired) {
				currentOil = oilAmountRequired;
			}

			nextUnlockText.text = string.Format("Next Gift:\n{0}/{1}", Mathf.FloorToInt(currentOil), Mathf.FloorToInt(oilAmountRequired));

			var diff = currentOil / oilAmountRequired;
			percentText.text = string.Format("{0}%", Mathf.FloorToInt(diff * 100));

			var rect = oilLevelSprite.ClipRect;
			rect.height = Mathf.Clamp01(diff);
			oilLevelSprite.ClipRect = rect;
		}
	}
}
