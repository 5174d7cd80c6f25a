/*
 * Forwards language choices to the LanguageManager instance stored in Main, which must have woken
 * first.
 */
using UnityEngine;

public class LanguageSelection : MonoBehaviour {
    private void SwichToLanguage_EN()
    {
        LanguageManager.Main.Language_EN();
    }

    private void SwichToLanguage_RU()
    {
        LanguageManager.Main.Language_RU();
    }

    private void SwichToLanguage_JP()
    {
        LanguageManager.Main.Language_JP();
    }
}
