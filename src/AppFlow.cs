/*
 * Base behaviour for each scene's controller. On Awake it registers with SceneManager as the
 * current scene, and it redirects to Boot if the app was not started there.
 */
using UnityEngine;
using System.Collections.Generic;
using Cydalor.Core;

public class AppFlow : CoreBehaviour {

	public static bool initializedApp = false;
	
	protected override void Awake () {
		base.Awake();
		SceneManager.Main.OnSceneWasLoaded(this);
		// initializedApp is static, so once it is set to true it stays true across later scene
		// loads.
		if (!initializedApp && SceneManager.Main.CurrentScene().Name != "Boot") {
			Logger.Log ("Beginning from flow other than Boot. Reinitializing App.");
			SceneManager.Main.GoToScene("Boot");
		} else {
			initializedApp = true;
		}
	}
	
	protected virtual void OnLevelWasLoaded(int levelId) {
		OnEnteredScene(SceneManager.Main.PreviousSceneId(), SceneManager.Main.GetSceneArguments());
	}
	
	protected override void OnDestroy () {
		base.OnDestroy();
		SceneManager.Main.OnSceneWasUnloaded(this);
		// False only while leaving a scene that is being redirected to Boot, so OnExitedScene runs
		// only for scenes woken after initialization.
		if (initializedApp) {
			OnExitedScene ();
		}
	}

	public virtual void OnEnteredScene(string comingFrom, Dictionary<string,object> additionalData) {

	}
	
	public virtual void OnExitedScene() {
		
	}

}
