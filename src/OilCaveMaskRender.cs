/*
 * Renders oil-tagged objects into a screen-sized mask texture and publishes it to all shaders as
 * _OilMaskTex. A disabled child camera copies this object's camera settings and is rendered by
 * hand from OnPreRender, so the mask is filled before this camera draws.
 */
using UnityEngine;

public class OilCaveMaskRender : MonoBehaviour {

	public RenderTexture screenSpaceOilMask; 
	private Camera oilMaskCamera;

	// Use this for initialization
	void Start () {
		screenSpaceOilMask = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
		GameObject go = new GameObject("OilMaskRender");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		oilMaskCamera = go.AddComponent<Camera>();
		oilMaskCamera.CopyFrom(GetComponent<Camera>());
		oilMaskCamera.targetTexture = screenSpaceOilMask;
		oilMaskCamera.backgroundColor = Color.black;
		oilMaskCamera.clearFlags = CameraClearFlags.SolidColor;
		oilMaskCamera.enabled = false;

		Shader.SetGlobalTexture("_OilMaskTex", screenSpaceOilMask);	
	}

	void OnDestroy () {
		Destroy(screenSpaceOilMask);
	}
	
	void OnPreRender () {

		oilMaskCamera.enabled = true;
		// Only objects whose shaders carry an Oil tag are drawn, each with the matching
		// replacement subshader.
		oilMaskCamera.RenderWithShader(Shader.Find("Custom/ScreenSpaceOilMask"), "Oil");
		oilMaskCamera.enabled = false;
	}
}
