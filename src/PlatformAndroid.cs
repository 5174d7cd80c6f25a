/*
 * Each override forwards straight to one EtceteraAndroid call, reshaping the arguments where the
 * two signatures differ.
 */
using Prime31;

// The Android platform: system UI through Prime31's EtceteraAndroid.
public class PlatformAndroid : Platform
{
	public override void ShareStatus(string message)
	{
		EtceteraAndroid.shareWithNativeShareIntent(message, null, null);
	}

	public override void ShareLink(string link, string title, string message)
	{
		// The link follows the message after a space, and title fills both of the last two
		// arguments.
		EtceteraAndroid.shareWithNativeShareIntent(message + " " + link, title, title);
	}

	public override void ShowReviewUI()
	{
		EtceteraAndroid.openReviewPage();
	}

	public override void ShowEmailComposer(string subject, string body, string to, string bcc, string cc)
	{
		// Only to, subject and body are passed on; bcc and cc are not.
		EtceteraAndroid.showEmailComposer(to, subject, body, false);
	}

	public override void OpenMarketplacePage()
	{
		EtceteraAndroid.openMarketplacePage();
	}

	public override void ShowSystemMessage(string title, string message, string buttonText)
	{
		EtceteraAndroid.showAlert(title, message, buttonText);
	}

	public override void ShowActivitySpinner()
	{
		// The spinner carries no title and fixed English text.
		EtceteraAndroid.showProgressDialog(null, "Please wait...");
	}

	public override void HideActivitySpinner()
	{
		EtceteraAndroid.hideProgressDialog();
	}
}
