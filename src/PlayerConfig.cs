using System;
using System.Globalization;
using UnityEngine;

// The player's save data. Values are kept in PlayerPrefs as invariant strings, so longs round-trip exactly.
public static class PlayerConfig
{
	// Invoked when Load finishes.
	public static Action LoadComplete;

	// PlayerPrefs are always at hand, so loading completes at once.
	public static void Load()
	{
		if (LoadComplete != null)
		{
			LoadComplete();
		}
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public static bool IsSet(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static T Get<T>(string key, T defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}
		return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
	}

	public static void Set<T>(string key, T value)
	{
		PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}
}
