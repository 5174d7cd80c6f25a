/*
 * Runs the game over screen, which shows the current, best-today and best-ever scores and plays
 * menu sounds when it is shown and hidden. While the component is enabled it listens for
 * AdsDisabledEvent, and together with the "AdsEnabled" player setting read on show, this decides
 * whether the disable-ads button state is shown or hidden. The buttons either hide this menu and
 * dispatch RestartGameEvent, open the Android leaderboard after signing in if needed, or share a
 * message with the score. Pressing Escape behaves like the main menu button.
 */
using DarkTonic.MasterAudio;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using UnityEngine;

namespace Cydalor.Core
{
	/// <summary>
	/// GoToMainMenu sets showMainMenu to true and RestartGame sets it to false; tutorialMode is
	/// left at its default in this file.
	/// </summary>
	public class RestartGameEvent : EventHelper<RestartGameEvent> { public bool tutorialMode; public bool showMainMenu;  }

	public class GameOverMenu : UIMenu
	{
		public tk2dTextMesh scoreText = null;
		public tk2dTextMesh bestTodayText = null;
		public tk2dTextMesh bestEverText = null;

		private EventHandle<AdsDisabledEvent> adsDisabledHandle;

		/// <summary>
		/// The subscription is paired with the unsubscribe in OnDisable, so OnAdsDisabled can only
		/// run while the menu is enabled.
		/// </summary>
		private void OnEnable() {
			adsDisabledHandle = GetContext().GetEventDispatcher().Subscribe<AdsDisabledEvent>(OnAdsDisabled);
		}

		private void OnDisable() {
			GetContext().GetEventDispatcher().Unsubscribe(adsDisabledHandle);
		}

		public void OnMenuShow() {
			scoreText.text = Score.Current.ToString();
			bestTodayText.text = Score.BestToday.ToString();
			bestEverText.text = Score.BestEver.ToString();
			MasterAudio.PlaySound("MenuShow");
			// Invoke looks the method up by name, so renaming FadePlaylistBackIn silently stops
			// the fade. The playlists return to full volume one second after the menu shows.
			Invoke("FadePlaylistBackIn", 1f);

			// A missing setting counts as ads enabled, so the disable-ads button is shown by
			// default.
			if (!PlayerConfig.Get<bool>("AdsEnabled", true)) {
				EnterState("HideDisableAdsButton");
			}
			else {
				EnterState("ShowDisableAdsButton");
			}
		}

		private void FadePlaylistBackIn() {
			DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 3f);
		}
		
		public void OnMenuHide() {
			MasterAudio.PlaySound("MenuHide");
			UIManager.Main.HideMenu<StorePromoMenu>();
			UIManager.Main.HideMenu<RatePromoMenu>();
		}
		public void OnAdsDisabled(AdsDisabledEvent evt) {
			EnterState("HideDisableAdsButton");
		}

		public void GoToMainMenu() {
			UIManager.Main.HideMenu<GameOverMenu>();
			// Only showMainMenu is set here; tutorialMode keeps its default of false.
			GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent() {showMainMenu = true});
		}

		public void ShowLeaderboard() {		
			// When the ID is not configured, the null default makes this button do nothing.
			var mainLeaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid", null);

			if (mainLeaderboardId != null) {
				// If the service is not available, it signs in first and shows the leaderboard
				// only when the callback reports success; a failed sign-in does nothing.
				if (!SingletonBehaviour<SocialGameServices>.Main.IsAvailable()) {
					SingletonBehaviour<SocialGameServices>.Main.SignIn(delegate(bool status) {
						if (status) {
							SingletonBehaviour<SocialGameServices>.Main.ShowLeaderboard(mainLeaderboardId);
						}
					}, false);
				}
				else {
					SingletonBehaviour<SocialGameServices>.Main.ShowLeaderboard(mainLeaderboardId);
				}
			}
		}

		public void MoreGames() {

		}

		public void ShareGame() {
			var message = AppConfig.Get<string>("Gameplay.ShareMessageAndroid", "Placeholder Share Message");

			message = message.Replace("{score}", Score.Current.ToString());

			Platform.Main.ShareStatus(message);
		}

		public void RateGame() {

		}

		public void RestartGame() {
			UIManager.Main.HideMenu<GameOverMenu>();
			var restartGameEvent = new RestartGameEvent();
			restartGameEvent.showMainMenu = false;
			GetContext().GetEventDispatcher().DispatchEvent(restartGameEvent);
		}

		protected override void Update() {
			// On Android, Unity reports the back button as Escape, so back returns to the main
			// menu.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				GoToMainMenu();
			}
		}
	}
}
