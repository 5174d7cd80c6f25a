using UnityEngine;

public class DisableOnPlatforms : MonoBehaviour 
{
	[EnumField]
	public AppPlatform disableOnPlatforms;
	[EnumField]
	public AppPlatform enableOnPlatforms;

	void Awake() 
	{		
        AppPlatform appPlatform = GetCurrentAppPlatform();
		bool destroyObject = false;
		
		// Destroy the object if the current app platform is explicitly marked as disabled in the inspector.
		if( disableOnPlatforms != 0 )
		{			
			// Check to see if any of the platforms in the disableOnPlatforms enum match the current app platform.
			if( ( disableOnPlatforms & appPlatform ) == appPlatform )
			{							
				destroyObject = true;
			}
		}
		// If there are no platforms explicitly marked as disabled then check for platforms marked as enabled which fail
		// to match the current app platform.
		else if( enableOnPlatforms != 0 )
		{
			// Check to see if the enableOnPlatforms enum does NOT include the current app platform..
			if( ( enableOnPlatforms & appPlatform ) != appPlatform )
			{			
				destroyObject = true;
			}
		}
		
		if( destroyObject == true )
		{
			Destroy( gameObject);
		}	
	}
	
	private AppPlatform GetCurrentAppPlatform()
	{
		return AppPlatform.Android;
	}
}
