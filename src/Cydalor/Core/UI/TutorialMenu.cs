/*
 * Tutorial overlay whose OnMenuShow hook hides the quit button; callers show it again and toggle
 * the straw hint, and QuitTutorial leaves tutorial mode.
 */
using UnityEngine;

namespace Cydalor.Core.UI {
    public class TutorialMenu: UIMenu {
        public GameObject quitButton;
        public GameObject expandHint;

        void OnMenuShow() {
            // The quit button comes back after the first cave of each run.
            quitButton.SetActive(false);
        }

        public void ActivateQuitButton() {
            quitButton.SetActive(true);
        }

        public void OnStartExpandingStraw() {
            expandHint.SetActive(true);
        }

        public void OnStoppedExpandingStraw() {
            expandHint.SetActive(false);
        }

        /// <summary>
        /// The hide starts first, so handlers of the restart event already see this menu's
        /// isVisible as false.
        /// </summary>
        public void QuitTutorial() {
            UIManager.Main.HideMenu<TutorialMenu>();
            GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent() {
                tutorialMode = false,
                showMainMenu = true
            });
        }
    }
}
