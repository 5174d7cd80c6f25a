using System;
using UnityEngine;

namespace Cydalor.Core.UI {
    /// <summary>
    /// A message box with a close button and an optional extra button. Without callbacks the close
    /// button hides the message; with them the message stays up until HideMessage.
    /// </summary>
    public class MessageMenu: UIMenu {
        public tk2dTextMesh title;
        public tk2dTextMesh message;
        public tk2dUIItem closeButton;
        public tk2dTextMesh closeButtonText;
        public tk2dUIItem extraButton;
        public tk2dTextMesh extraButtonText;

        Action onClose;
        Action onExtra;

        public static MessageMenu Main {
            // Found through the manager, so it works while the menu is still inactive.
            get { return UIManager.Main.GetMenu<MessageMenu>(); }
        }

        public void ShowMessage(string title, string message) {
            ShowMessage(title, message, null, null, null, null);
        }
        public void ShowMessage(string title, string message, string closeText, string extraText, Action onClose) {
            ShowMessage(title, message, closeText, extraText, onClose, null);
        }
        public void ShowMessage(string title, string message, string closeText, string extraText, Action onClose, Action onExtra) {
            this.title.text = title ?? "";
            this.message.text = message ?? "";
            if(closeText != null) closeButtonText.text = closeText;
            bool hasExtra = extraText != null && onExtra != null;
            if(hasExtra) extraButtonText.text = extraText;
            extraButton.gameObject.SetActive(hasExtra);
            this.onClose = onClose;
            this.onExtra = onExtra;
            UIManager.Main.ShowMenu<MessageMenu>();
        }

        public void HideMessage() {
            HideMessage(null);
        }
        public void HideMessage(Action onHidden) {
            UIManager.Main.HideMenu<MessageMenu>(onHidden);
        }

        // Button targets.
        void CloseMessage() {
            if(onClose != null) {
                onClose();
            } else {
                HideMessage();
            }
        }

        void ChooseExtra() {
            if(onExtra != null) onExtra();
        }
    }
}
