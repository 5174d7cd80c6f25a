/*
 * Persistent singleton that loads scenes by name and remembers the previous scene name and
 * optional arguments. AppFlow reports each new scene through OnSceneWasLoaded, which rebuilds
 * CurrentScene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : SingletonBehaviour<SceneManager> {

	Dictionary<string, object> mAdditionalData;
	string comingFromScene;
	Scene currentScene;
	
	protected override void Awake () {
		// Keeps this object, and with it the previous-scene name and arguments, alive across level
		// loads.
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void GoToScene (string scene) {
		// Clearing first means a plain transition never carries over data from an earlier call.
		mAdditionalData = null;
		if (CurrentScene() != null) {
			comingFromScene = CurrentScene().Name;
		}
		Application.LoadLevel (scene);
	}
	
	public void GoToScene (string scene, Dictionary<string,object> additionalData) {
		GoToScene(scene);
		// Must follow GoToScene, because that call resets mAdditionalData to null.
		mAdditionalData = additionalData;
	}
	
	public void ReloadCurrentScene() {
		GoToScene(CurrentScene().Name);
	}
	
	public void ReloadCurrentScene(Dictionary<string,object> additionalData) {
		GoToScene(CurrentScene().Name, additionalData);
	}
	
	public Scene CurrentScene() {
		return currentScene;
	}

	public string PreviousSceneId() {
		return comingFromScene;
	}
	
	public Dictionary<string,object> GetSceneArguments() {
		return mAdditionalData;
	}
	
	public void OnSceneWasLoaded (AppFlow flow) {
		currentScene = new Scene(Application.loadedLevelName, flow);
	}
	
	public void OnSceneWasUnloaded (AppFlow flow) {
		
	}
	
}
