/*
 * Holds an off-screen copy of the main camera that renders into a quarter-size texture only when
 * GenerateScreenshot is called; 1920×1080 gives 480×270.
 */
using UnityEngine;
using Cydalor.Core;

public class ScreenCapture : MonoBehaviour
{
	public RenderTexture GeneratedScreenshot;
	private Camera screenshotCamera;
	
	void Awake()
	{
		GeneratedScreenshot = new RenderTexture(Mathf.RoundToInt(Screen.width * 0.25f), Mathf.RoundToInt(Screen.height * 0.25f), 32, RenderTextureFormat.ARGB32);	
		
		GameObject go = new GameObject("ScreenshotCapture");
		screenshotCamera = go.AddComponent<Camera>();
		screenshotCamera.CopyFrom(Camera.main);
		// Disabled so that it renders only on explicit Render calls.
		screenshotCamera.enabled = false;
		screenshotCamera.targetTexture = GeneratedScreenshot;
	}

	void OnDestroy()
	{
		Destroy(GeneratedScreenshot);
	}
	
	public void GenerateScreenshot()
	{
		Debug.Log("GENERATE SCREENSHOT");
		screenshotCamera.Render();
	}
}
