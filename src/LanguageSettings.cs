/*
 * Restyles a tk2dTextMesh on the same GameObject for the active language by swapping its font,
 * scale and local position. Handlers subscribe to static LanguageManager events while enabled, and
 * the saved language is applied once on enable.
 */
using UnityEngine;

public class LanguageSettings : MonoBehaviour {
    /// <summary>
    /// In each language group, a null font keeps the current font, and each flag decides whether
    /// its Vector3 is applied, so an unflagged vector has no effect.
    /// </summary>
    [Header("EN Font Settings")]
    public tk2dFontData fontForEN;
    public bool overwriteENFontScale;
    public bool overwriteENFontPosition;
    public Vector3 ENFontScale;
    public Vector3 ENFontPosition;
    [Header("RU Font Settings")]
    public tk2dFontData fontForRU;
    public bool overwriteRUFontScale;
    public bool overwriteRUFontPosition;
    public Vector3 RUFontScale;
    public Vector3 RUFontPosition;
    [Header("JP Font Settings")]
    public tk2dFontData fontForJP;
    public bool overwriteJPFontScale;
    public bool overwriteJPFontPosition;
    public Vector3 JPFontScale;
    public Vector3 JPFontPosition;

    /// <summary>
    /// Static language events hold a reference to this handler, so each subscription here is paired
    /// with a removal in OnDisable. The saved language is applied on enable, so a language chosen
    /// while disabled (or before a restart) is reflected.
    /// </summary>
    void OnEnable()
    {
        LanguageManager.OnLanguageChangedEN += EN_Settings;
        LanguageManager.OnLanguageChangedRU += RU_Settings;
        LanguageManager.OnLanguageChangedJP += JP_Settings;
        // A stored value matching none of the three codes applies nothing, leaving the mesh as it
        // is.
        if (PlayerPrefs.GetString("Selected Language") == "EN") EN_Settings();
        if (PlayerPrefs.GetString("Selected Language") == "RU") RU_Settings();
        if (PlayerPrefs.GetString("Selected Language") == "JP") JP_Settings();
    }
    void OnDisable()
    {
        LanguageManager.OnLanguageChangedEN -= EN_Settings;
        LanguageManager.OnLanguageChangedRU -= RU_Settings;
        LanguageManager.OnLanguageChangedJP -= JP_Settings;
    }

    void EN_Settings()
    {
        // The tk2dTextMesh must sit on this GameObject; it is fetched on every call rather than
        // cached.
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();

        if (fontForEN != null)
        {
            text.font = fontForEN;
        }
        if (overwriteENFontScale)
        {
            text.scale = ENFontScale;
        }
        if (overwriteENFontPosition)
        {
            // This writes localPosition, relative to the parent, and replaces all three axes at
            // once.
            gameObject.transform.localPosition = ENFontPosition;
        }
    }

    /// <summary>
    /// Same steps as EN_Settings, using the RU fields.
    /// </summary>
    void RU_Settings()
    {
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();
        
        if (fontForRU != null)
        {
            text.font = fontForRU;
        }
        if (overwriteRUFontScale)
        {
            text.scale = RUFontScale;
        }
        if (overwriteRUFontPosition)
        {
            gameObject.transform.localPosition = RUFontPosition;
        }
    }

    /// <summary>
    /// Same steps as EN_Settings, using the JP fields.
    /// </summary>
    void JP_Settings()
    {
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();

        if (fontForJP != null)
        {
            text.font = fontForJP;
        }
        if (overwriteJPFontScale)
        {
            text.scale = JPFontScale;
        }
        if (overwriteJPFontPosition)
        {
            gameObject.transform.localPosition = JPFontPosition;
        }
    }
}
