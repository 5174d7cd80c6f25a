/*
 * Gives a GameObject's layer as a one-bit mask, and finds a child by building the object's full
 * hierarchy path for GameObject.Find.
 */
using UnityEngine;

public static class GameObjectExtensions 
{
	public static LayerMask GetLayerMask(this GameObject go)
	{
		// Layer 5 gives 1 << 5 = 32.
		return( 1 << go.layer );
	}

    public static GameObject FindChildNamed(this GameObject go, string childName)
    {
        string currentName = go.name + "/";

        Transform parent = go.transform.parent;
        while(parent != null)
        {
            currentName = parent.name + "/" + currentName;
            parent = parent.transform.parent;
        }

        return GameObject.Find(currentName + childName);
    }
} //GameObject
