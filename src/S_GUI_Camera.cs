using UnityEngine;

public class S_GUI_Camera : MonoBehaviour 
{
	public Camera orthoCamera;
	public bool dontDestroyOnLoad;
	
	protected virtual void Awake()
	{
		//set size of the camera so that 1 pixel ~ 1 unit
		orthoCamera.orthographicSize = (float)(Screen.height/2);
		
		if(dontDestroyOnLoad){
			DontDestroyOnLoad(gameObject);			
		}
	}
}// class
