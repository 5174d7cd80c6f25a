/*
 * Settings panel whose close action hides it and then reshows PlayScreenMenu once hiding
 * completes.
 */
using UnityEngine;
using Cydalor.Core.UI;

public class SettingsMenu : UIMenu {
    public SettingsMenu () {

    }
	
	public void CloseSettingsMenu () {
        UIManager.Main.HideMenu<SettingsMenu>(() => {
            UIManager.Main.ShowMenu<PlayScreenMenu>();
        });
	}
}
