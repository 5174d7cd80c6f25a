using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

// One node of the app config (JSON). Keys are dot-paths into nested objects: "Ads.Settings.Boot".
public class Config
{
	private JsonNode mNode;

	internal Config(JsonNode node)
	{
		mNode = node;
	}

	// T: bool, int, long, float, string, string[], Config or Config[]; defaultValue when the key is missing or null.
	public T Get<T>(string key, T defaultValue)
	{
		JsonNode node = mNode;
		foreach (string part in key.Split('.'))
		{
			JsonObject obj = node as JsonObject;
			if (obj == null || !obj.TryGetPropertyValue(part, out node) || node == null)
			{
				return defaultValue;
			}
		}

		if (typeof(T) == typeof(Config))
		{
			return (T)(object)new Config(node);
		}
		if (typeof(T) == typeof(Config[]))
		{
			return (T)(object)node.AsArray().Select(n => new Config(n)).ToArray();
		}
		return node.Deserialize<T>();
	}
}
