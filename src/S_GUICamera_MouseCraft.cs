/*
 * Singleton GUI camera that owns the main menu object and switches its clear mode around scene
 * loads. LoadMainMenu reactivates an existing menu or instantiates the menu prefab under this
 * camera. A coroutine then waits until every GUI element found under the camera reports itself
 * initiated, and only then moves the menu onto the GUI layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_GUICamera_MouseCraft : S_GUI_Camera
{
	public GameObject menuGUIObject;
	
	static S_GUICamera_MouseCraft Instance;
	
	[SerializeField]
	Transform p_thisTransform;

	protected override void Awake()
	{
		base.Awake();
		
		// The first instance wins; any later copy destroys its own game object.
		if(Instance == null) { Instance = this; }
		else { Destroy(gameObject); }
		
	}

	public void LoadMainMenu(){
		
		if(menuGUIObject != null){
			
			if(!menuGUIObject.activeSelf){
				menuGUIObject.SetActive(true);	
			}
			
			return;
		}
		
		menuGUIObject = Instantiate(S_Settings.Instance.menuGUIPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		Transform transf = menuGUIObject.transform;
		transf.parent = p_thisTransform;
		// Centered on the camera, 5 units along local z.
		transf.localPosition = new Vector3(0f,0f,5f);
		
		StartCoroutine(	WaitForInitialization());
		
	}
	
	IEnumerator WaitForInitialization(){
		
		bool waitForMenuInitialization = true;
		
		// The element list is gathered once, so elements created later are not waited for.
		S_GUI_Element[] guiElements = GetComponentsInChildren<S_GUI_Element>();
		
		while(waitForMenuInitialization)
		{
			waitForMenuInitialization = false;
			
			foreach(S_GUI_Element guiElement in guiElements){
				if(!guiElement.IsInititated())
				{
					waitForMenuInitialization = true;
					break;
				}
			}
		
			// Polls every 0.1 seconds, including once after the pass that finds all elements
			// ready.
			yield return new WaitForSeconds(0.1f);	
		}
		
		S_Helper.MoveToLayerRecursively(menuGUIObject.transform, LayerMask.NameToLayer("GUI"));
		
	}

	public void DestroyMainMenuGUI(){
		
		if(menuGUIObject){
			Destroy(menuGUIObject);	
		}
				
	}
	
	public void OnSceneLoadEnd(string sceneName)
	{
		switch(sceneName)
		{
			case "menu":
			case "logo":
			case "videoPlayer":
			case "videoPlayer_ffmpeg":
				return;
		}
		
		// Outside the menu, logo and video scenes only depth is cleared, so whatever earlier
		// cameras drew stays visible under the GUI.
		orthoCamera.clearFlags = CameraClearFlags.Depth;
	}
	
	public void OnSceneLoadStart(string sceneLoadingTo)
	{
		switch(sceneLoadingTo)
		{
			case "universalLevel":
			case "levelEditor":
			case "logo":
				return;
			case "menu":
			case "videoPlayer":
			case "videoPlayer_ffmpeg":
				
				orthoCamera.clearFlags = CameraClearFlags.SolidColor;
				orthoCamera.backgroundColor = Color.black;
				break;
		}
		
	}
	
	public static S_GUICamera_MouseCraft instance()
	{
		return Instance;
	}

	public Camera GetCameraObject(){
		return orthoCamera;
	}

	public Transform GetTransform(){
		return p_thisTransform;
	}

}// class
