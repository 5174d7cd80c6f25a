/*
 * On start, copies the configured sorting layer name and order onto this object's Renderer.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour 
{
	public string sortingLayerName;
	public int sortingLayerOrder;
	
	// Use this for initialization
	void Start () 
	{
		GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		GetComponent<Renderer>().sortingOrder = sortingLayerOrder;
	}
}
