/*
 * On start, applies the configured sorting layer and order to the Renderer on the ParticleSystem's
 * GameObject.
 */
using UnityEngine;

public class SortingLayerParticleEffect : MonoBehaviour 
{
	public string sortingLayerName;
	public int sortingLayerOrder;

	void Start() 
	{
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingLayerOrder;
	}
}
