/*
 * Keeps the chosen language in PlayerPrefs and applies it through LocalizationText, restoring the
 * saved choice when the object wakes. Each Language_ method sets the text language, saves its
 * code, then raises the event for that one language only, so listeners must subscribe to every
 * event they care about.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager Main;

    public delegate void LanguageChangedAction();
    public static event LanguageChangedAction OnLanguageChangedEN;
    public static event LanguageChangedAction OnLanguageChangedRU;
    public static event LanguageChangedAction OnLanguageChangedJP;

    private void Awake()
    {
        Main = this;
        // If the stored value matches none of the three codes, no language is applied here.
        if (PlayerPrefs.GetString("Selected Language") == "EN")
        {
            Language_EN();
        }

        if (PlayerPrefs.GetString("Selected Language") == "RU")
        {
            Language_RU();
        }

        if (PlayerPrefs.GetString("Selected Language") == "JP")
        {
            Language_JP();
        }
    }

    public void Language_EN()
    {
        LocalizationText.SetLanguage("EN");
        PlayerPrefs.SetString("Selected Language", "EN");
        if (OnLanguageChangedEN != null) OnLanguageChangedEN();
    }

    public void Language_RU()
    {
        LocalizationText.SetLanguage("RU");
        PlayerPrefs.SetString("Selected Language", "RU");
        if (OnLanguageChangedRU != null) OnLanguageChangedRU();
    }

    public void Language_JP()
    {
        LocalizationText.SetLanguage("JP");
        PlayerPrefs.SetString("Selected Language", "JP");
        if (OnLanguageChangedJP != null) OnLanguageChangedJP();
    }

}
