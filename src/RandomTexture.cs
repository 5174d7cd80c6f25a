/*
 * On wake, puts a random listed texture on the renderer's material; an empty list changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomTexture : MonoBehaviour 
{	
	public List<Texture> textures = new List<Texture>();

	void Awake() 
	{
		if( textures.Count > 0 )
		{
			GetComponent<Renderer>().material.mainTexture = textures[Random.Range(0, textures.Count)];
		}
	}
}
