/*
 * Abstract base for platform services, reached through the static Main that Init fills with a
 * PlatformAndroid instance, so Init must run before Main is read.
 */
using System;
using UnityEngine;

public abstract class Platform 
{
    public static Platform Main;
    /// <summary>
    /// Private and not assigned in this class, so the base IsTrialMode returns false unless
    /// overridden.
    /// </summary>
    private bool _isTrial;

    public abstract void ShareStatus(string message);

    public abstract void ShareLink(string link, string title, string message);

    public abstract void ShowReviewUI();

    public abstract void ShowEmailComposer(string subject, string body, string to, string bcc, string cc);

    public abstract void OpenMarketplacePage();

    public abstract void ShowSystemMessage(string title, string message, string buttonText);

    public abstract void ShowActivitySpinner();

    public abstract void HideActivitySpinner();

    public static void Init()
    {
        Main = new PlatformAndroid();
    }

    public virtual bool IsSystemPlayingAudio()
    {
        return false;
    }

    public virtual bool IsTrialMode()
    {
        return _isTrial;
    }

    public virtual void GetDeviceLog(Action<byte[]> action)
    {
        // By default the callback runs at once with null, meaning no log is available.
        action(null);
    }
}
