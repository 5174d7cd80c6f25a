using System.Collections;
using System.Text.Json.Nodes;
using UnityEngine;

// The app's settings: a JSON TextAsset from Resources, with the remote config (App.RemoteConfigURL) merged over it.
public static class AppConfig
{
	private static JsonObject root;

	public static void Initialize(string resourcePath)
	{
		TextAsset asset = Resources.Load(resourcePath) as TextAsset;
		root = JsonNode.Parse(asset.text).AsObject();
	}

	// Always finishes; the local config stays as it is when the download fails.
	public static IEnumerator DownloadConfig()
	{
		string url = Get<string>("App.RemoteConfigURL", null);
		if (string.IsNullOrEmpty(url))
		{
			yield break;
		}

		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("[AppConfig] Remote config not loaded: " + www.error);
			yield break;
		}

		try
		{
			Merge(root, JsonNode.Parse(www.text).AsObject());
			Debug.Log("[AppConfig] Remote config loaded");
		}
		catch (System.Exception e)
		{
			Debug.Log("[AppConfig] Remote config not loaded: " + e.Message);
		}
	}

	// defaultValue when the key is missing, or before Initialize.
	public static T Get<T>(string key, T defaultValue)
	{
		return root == null ? defaultValue : new Config(root).Get<T>(key, defaultValue);
	}

	private static void Merge(JsonObject target, JsonObject source)
	{
		foreach (var pair in source)
		{
			JsonObject targetChild = target[pair.Key] as JsonObject;
			JsonObject sourceChild = pair.Value as JsonObject;
			if (targetChild != null && sourceChild != null)
			{
				Merge(targetChild, sourceChild);
			}
			else
			{
				target[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
			}
		}
	}
}
