using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

// UI texts per language ("EN", "RU", "JP") from Resources/Localization/Localization.json.
public static class LocalizationText
{
	// Plain static state: GetLanguage is called from field initializers, where Unity APIs are not allowed.
	private static string currentLanguage = "EN";
	private static Dictionary<string, Dictionary<string, string>> textsByLanguage;

	public static string GetLanguage()
	{
		return currentLanguage;
	}

	public static void SetLanguage(string language)
	{
		currentLanguage = language;
	}

	// The key itself when the language has no text for it.
	public static string GetText(string key)
	{
		if (textsByLanguage == null)
		{
			TextAsset asset = Resources.Load("Localization/Localization") as TextAsset;
			textsByLanguage = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(asset.text);
		}

		Dictionary<string, string> texts;
		string text;
		if (textsByLanguage.TryGetValue(currentLanguage, out texts) && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
