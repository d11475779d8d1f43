/*
 * Persistent singleton that measures the screen against a 2880×1800 reference size and exposes the
 * resulting scale factors and aspect class to GUI elements. Awake sets the reference size before
 * Init, which classifies the GUI camera's aspect and computes the width and height ratios.
 * instance() returns the registered manager or builds one from the GlobalVariables resource.
 */
using System;
using UnityEngine;



[System.Serializable]
public class S_GUIManager : MonoBehaviour
{
	private static S_GUIManager Instance;
	public enum aspectRatio
	{
		ratio_16_9,
		ratio_16_10,
		ratio_5_3,
		ratio_4_3,
		ratio_3_2
	} 
	
	public float basicWidth;
	public float basicHeight;
	public Camera guiCamera;
	//controls the main GUI scale of the game
	[HideInInspector]
	public float ratio;
	[HideInInspector]
	public float widthRatio;
	[HideInInspector]
	public float heightRatio;
	
	[HideInInspector]
	public float screenAspectRatio;
	
	[HideInInspector]
	public S_GUIManager.aspectRatio gameRatio;
	
	void Awake()
	{			
		//preserve itself even on loading another level	
		DontDestroyOnLoad(gameObject);
		
		if(Instance){ 
			Destroy(gameObject);
		}
		else {
			Instance = this;
		}
		
		basicWidth = 2880f;
		basicHeight = 1800f;
		
		Init();
	}
	
	public void Init()
	{	
		screenAspectRatio = (float)Screen.width/Screen.height;

		float cameraAspect = guiCamera.aspect;
		
		// Aspects matching none of the five listed ratios fall back to 16:9.
		if(Mathf.Approximately(cameraAspect,16f/9f))
		{
			gameRatio = aspectRatio.ratio_16_9;
		}
		else if(Mathf.Approximately(cameraAspect,16f/10f))
		{
			gameRatio = aspectRatio.ratio_16_10;
		}
		else if(Mathf.Approximately(cameraAspect,5f/3f))
		{
			gameRatio = aspectRatio.ratio_5_3;
		}
		else if(Mathf.Approximately(cameraAspect,4f/3f))
		{
			gameRatio = aspectRatio.ratio_4_3;
		}
		else if(Mathf.Approximately(cameraAspect,3f/2f))
		{
			gameRatio = aspectRatio.ratio_3_2;
		}
		else
		{
			gameRatio = aspectRatio.ratio_16_9;
		}
		
		// Example: a 1920×1080 screen gives widthRatio 1920/2880 ≈ 0.667 and heightRatio 1080/1800
		// = 0.6, and the general ratio follows width.
		widthRatio = Screen.width/basicWidth;
		heightRatio = Screen.height/basicHeight;
		ratio = widthRatio;
	}
	
	
	public static S_GUIManager instance()
	{
		if(Instance) return Instance;
		
		GameObject go = GameObject.FindGameObjectWithTag("GLOBALS");
		
		if(go == null){
			go = ((GameObject)Instantiate(Resources.Load("GlobalVariables", typeof(GameObject))));
			return go.GetComponent<S_GUIManager>();	
		}
		
		Destroy(go);
		
		go = ((GameObject)Instantiate(Resources.Load("GlobalVariables", typeof(GameObject))));
		return go.GetComponent<S_GUIManager>();
	}
	
}//class
