/*
 * Sends play to the Boot scene once per run when woken before the app is initialized.
 */
using UnityEngine;

public class RestartApp : MonoBehaviour
{
	private static bool isRestarted = false;
	
	void Awake()
	{
		if( isRestarted == false && AppFlow.initializedApp == false )
		{
		    isRestarted = true;
            SingletonBehaviour<SceneManager>.Main.GoToScene("Boot");
		}
	}
}
