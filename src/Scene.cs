/*
 * Pairs a loaded scene's name and its AppFlow with a typed per-scene variable store, delegated to
 * VarDictionary.
 */
using UnityEngine;
using Cydalor.Core.Utility;

public class Scene {
	
	public string Name;
	public AppFlow Flow;
	
	VarDictionary mVarDictionary;
	
	public Scene(string aName, AppFlow aFlow) {
		this.Name = aName;
		this.Flow = aFlow;
		mVarDictionary = new VarDictionary();
	}

	public T GetVar<T> (string key) {
		return mVarDictionary.GetVar<T>(key);
	}
	
	public void SetVar<T>(string key, T value) {
		mVarDictionary.SetVar(key, value);
	}
	
}
