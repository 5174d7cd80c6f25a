/*
 * Keeps two named scene text meshes in the current language by finding them once at start, filling
 * them, then refilling them each frame only when the reported language changes.
 */
using UnityEngine;

public class LocalizationUpdateComponentText : MonoBehaviour
{
	GameObject PlayButton;
	GameObject OilText;
	
	string _language = LocalizationText.GetLanguage();
	void Start()
	{
        SetAllObjects();
		SetAllText();
	}

	void Update()
	{
		// Polled every frame, so text updates without any change notification.
		if(LocalizationText.GetLanguage() != _language)
		{
			_language = LocalizationText.GetLanguage();
			SetAllText();
		}
	}

	private void SetAllObjects(){
		PlayButton = GameObject.Find("PlayButtonText");		
        OilText = GameObject.Find("LetsFindSomeOilText");
	}

	private void SetAllText()
	{		
		// Either object may be absent from the scene and is then skipped.
		if(PlayButton!=null){
			PlayButton.GetComponent<tk2dTextMesh>().text = LocalizationText.GetText("playButton");		
		}
        if(OilText!=null){
			OilText.GetComponent<tk2dTextMesh>().text = LocalizationText.GetText("letsFindSomeOil");		
		}
	}



}
