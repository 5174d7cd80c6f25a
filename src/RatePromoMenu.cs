/*
 * Rating popup: Rate records HasRatedGame, opens the review screen, then hides the popup.
 */
using UnityEngine;
using Cydalor.Core.UI;

public class RatePromoMenu : UIMenu {

	public void Rate () {
		PlayerConfig.Set<bool>("HasRatedGame", true);
		Platform.Main.ShowReviewUI();
		Close();
	}

	public void Close () {
		UIManager.Main.HideMenu<RatePromoMenu>();
	}
}
