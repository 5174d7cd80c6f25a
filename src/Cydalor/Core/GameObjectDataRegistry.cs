using System.Collections.Generic;

namespace Cydalor.Core
{
// Data shared by all the CoreBehaviours of one GameObject, kept while any of them lives.
public class GameObjectDataRegistry
{
	private class Entry
	{
		public int references;
		public Dictionary<string, object> data = new Dictionary<string, object>();
	}

	private Dictionary<int, Entry> mEntries = new Dictionary<int, Entry>();

	public void AddGameObjectReference(int instanceId)
	{
		GetEntry(instanceId).references++;
	}

	public void RemoveGameObjectReference(int instanceId)
	{
		Entry entry;
		if (mEntries.TryGetValue(instanceId, out entry) && --entry.references <= 0)
		{
			mEntries.Remove(instanceId);
		}
	}

	// Default when the GameObject or the key is unknown.
	public T GetGameObjectData<T>(int instanceId, string key)
	{
		Entry entry;
		object value;
		if (mEntries.TryGetValue(instanceId, out entry) && entry.data.TryGetValue(key, out value))
		{
			return (T)value;
		}
		return default(T);
	}

	public void SetGameObjectData<T>(int instanceId, string key, T value)
	{
		GetEntry(instanceId).data[key] = value;
	}

	private Entry GetEntry(int instanceId)
	{
		Entry entry;
		if (!mEntries.TryGetValue(instanceId, out entry))
		{
			entry = new Entry();
			mEntries[instanceId] = entry;
		}
		return entry;
	}
}
}
