/*
 * Handles the title screen: play and tutorial start, the sound toggle, leaderboard and
 * achievements, restoring purchases, the settings panel, rating, a round trip to the store, and an
 * exit prompt on the back key. Play and tutorial both hide the settings panel and this menu, then
 * dispatch an event on the context dispatcher. The mute choice is stored under PlayerConfig
 * "Muted" and applied to the audio each time the menu is shown or toggled.
 */
using UnityEngine;
using Cydalor.Core.UI;
using Cydalor.Core.Event;
using Cydalor.Core;

public class PlayScreenMenu : UIMenu {

    public tk2dSprite muteButtonSprite;

    public void PlayGame() {
        // Taps are ignored until GameplayService.bootAdDisplayed is true.
        if (GameplayService.bootAdDisplayed) {
            UIManager.Main.HideMenu<SettingsMenu>();
            UIManager.Main.HideMenu<PlayScreenMenu>();

            GetContext().GetEventDispatcher().DispatchEvent(new PlayButtonPressedEvent());
        }
    }

    public void ShowTutorial() {
        UIManager.Main.HideMenu<SettingsMenu>();
        UIManager.Main.HideMenu<PlayScreenMenu>();

        // The tutorial starts through a RestartGameEvent with tutorialMode set, not through
        // PlayButtonPressedEvent.
        GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent() { 
            showMainMenu = false,
            tutorialMode = true
        });
    }
    
    public void OnMenuShow () {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("MenuShow");
        // Reapplies the stored mute setting so the audio and the button sprite match it on each
        // show.
        SetMuteButtonState();
    }

    public void OnMenuHide () {
        UIManager.Main.HideMenu<SettingsMenu>();
        DarkTonic.MasterAudio.MasterAudio.PlaySound("MenuHide");
    }

    public void MuteGame () {
        // With no stored value the default is false, so the first press mutes.
        bool isMuted = PlayerConfig.Get<bool>("Muted", false);
        PlayerConfig.Set<bool>("Muted", !isMuted);

        SetMuteButtonState();
    }

    private void SetMuteButtonState () {
        if (PlayerConfig.Get<bool>("Muted", false)) {
            DarkTonic.MasterAudio.MasterAudio.MuteEverything();
            muteButtonSprite.SetSprite(muteButtonSprite.GetSpriteIdByName("SoundOff"));
        } else {
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
            muteButtonSprite.SetSprite(muteButtonSprite.GetSpriteIdByName("SoundOn"));
        }
    }

    public void ShowLeaderboard() {
        // When no leaderboard id is configured, nothing happens.
        string leaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid", null);
        if (leaderboardId != null) {
            if (SocialGameServices.Main.IsAvailable()) {
                SocialGameServices.Main.ShowLeaderboard(leaderboardId);
            } else {
                // When the service is not available, the player signs in first, and the
                // leaderboard opens only if sign-in reports success.
                SocialGameServices.Main.SignIn (status => {
                    if (status) {
                        SocialGameServices.Main.ShowLeaderboard(leaderboardId);
                    }
                }, false);
            }
        }
    }

    public void ShowAchievements () {
        if (!SocialGameServices.Main.IsAvailable ()) {
            SocialGameServices.Main.SignIn (status => {
                if (status) {
                    SocialGameServices.Main.ShowAchievements ();
                }
            }, false);
        } else {
            SocialGameServices.Main.ShowAchievements ();
        }

    }

    public void RestorePurchases () {
        // Messages are read before the asynchronous call and captured by the callbacks; a missing
        // key gives null.
        string purchaseRestoredMessageTitle = AppConfig.Get<string> ("Store.PurchasesRestoredMessageTitle", null);
        string purchaseRestoredMessage = AppConfig.Get<string> ("Store.PurchasesRestoredMessage", null);
        string purchaseRestoreFailedMessageTitle = AppConfig.Get<string> ("Store.PurchaseRestoreFailedMessageTitle", null);
        string purchaseRestoreFailedMessage = AppConfig.Get<string> ("Store.PurchaseRestoreFailedMessage", null);

        Platform.Main.ShowActivitySpinner();
        // Both outcomes hide the spinner before showing their message, and the error value is not
        // shown.
        PurchaseManager.Main.RestorePurchases (() => {
            Platform.Main.HideActivitySpinner();
            MessageMenu.Main.ShowMessage(purchaseRestoredMessageTitle, purchaseRestoredMessage);
        }, (err) => {
            Platform.Main.HideActivitySpinner();
            MessageMenu.Main.ShowMessage(purchaseRestoreFailedMessageTitle, purchaseRestoreFailedMessage);
        });
    }

    public void OpenSettingsMenu () {
        // Acts as a toggle on the settings panel's visibility.
        if (UIManager.Main.GetMenu<SettingsMenu>().IsVisible()) {
            UIManager.Main.HideMenu<SettingsMenu>();
        } else {
            UIManager.Main.ShowMenu<SettingsMenu>();
        }
    }
    
    public void RateGame() {
        Platform.Main.ShowReviewUI();
    }
    
    public void OpenStore () {
        // The store is opened from the hide callback, and OnStoreClosed brings this menu back.
        UIManager.Main.HideMenu<PlayScreenMenu>(() => {
            UIManager.Main.ShowMenu<StoreMenu>();

            UIManager.Main.GetMenu<StoreMenu>().OnClosed += OnStoreClosed;
        });
    }

    private void OnStoreClosed () {
        // The handler removes itself, so it runs once per store visit.
        UIManager.Main.GetMenu<StoreMenu>().OnClosed -= OnStoreClosed;


        UIManager.Main.ShowMenu<PlayScreenMenu>();
    }

    protected override void Update () {
        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            string title = "Exit";
            string message = "Are you sure you would like to exit?";
            Prime31.EtceteraAndroid.showAlert(title, message, "Ok", "Cancel");
            // The handler is attached when the alert opens and detached in OnAlertButtonClicked at
            // the first button press.
            Prime31.EtceteraAndroidManager.alertButtonClickedEvent += OnAlertButtonClicked;
         }
    }

    private void OnAlertButtonClicked( string msg )
    {
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= OnAlertButtonClicked;
        // Only the "Ok" button quits; any other reply just closes the alert.
        if( msg == "Ok" )
        {
            Application.Quit();
        }
    }
}
