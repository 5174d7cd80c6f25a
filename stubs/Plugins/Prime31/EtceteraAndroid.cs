// Stands in for Prime31 Etcetera (Android): the phone's system UI (alerts, spinner, share sheet, mail, store pages), printed; the user answers alerts.
using System;
using UnityEngine;

namespace Prime31 {
    public class EtceteraAndroid {
        // Host side: what the screen shows (null when nothing).
        public static string currentAlert;
        public static string progressDialog;
        private static string[] alertButtons;

        public static void showAlert(string title, string message, string positiveButton) {
            showAlert(title, message, positiveButton, "");
        }

        public static void showAlert(string title, string message, string positiveButton, string negativeButton) {
            alertButtons = string.IsNullOrEmpty(negativeButton) ? new[] { positiveButton } : new[] { positiveButton, negativeButton };
            currentAlert = title + ": " + message + " [" + string.Join("] [", alertButtons) + "]";
            Debug.Log("[Alert] " + currentAlert);
        }

        // Host side: the user taps a button of the open alert; false when there is no such button.
        public static bool answerAlert(string button) {
            if (currentAlert == null || Array.IndexOf(alertButtons, button) < 0) {
                return false;
            }
            currentAlert = null;
            EtceteraAndroidManager.OnAlertButtonClicked(button);
            return true;
        }

        public static void showProgressDialog(string title, string message) {
            progressDialog = string.IsNullOrEmpty(title) ? message : title + ": " + message;
            Debug.Log("[Spinner] " + progressDialog);
        }

        public static void hideProgressDialog() {
            progressDialog = null;
        }

        public static void shareWithNativeShareIntent(string text, string subject, string chooserTitle) {
            Debug.Log("[Share] " + (string.IsNullOrEmpty(subject) ? "" : subject + ": ") + text);
        }

        public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) {
            Debug.Log("[Email] to " + toAddress + ": " + subject + " - " + text);
        }

        public static void openReviewPage() {
            Debug.Log("[Store] review page");
        }

        public static void openMarketplacePage() {
            Debug.Log("[Store] marketplace page");
        }
    }

    public class EtceteraAndroidManager {
        public static event Action<string> alertButtonClickedEvent;

        internal static void OnAlertButtonClicked(string button) {
            alertButtonClickedEvent?.Invoke(button);
        }
    }
}
