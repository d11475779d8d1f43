/*
 * Waits for a loaded level with no next level loading. It then waits until either the cheese is
 * out or HasCameraMoved(4.0f) reports camera movement, and sends the projector to its final stop.
 */
using UnityEngine;
using System.Collections;

public class S_TutorialMiniMap : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		
		while ( !brickManagerScript.GetLevelLoaded() || brickManagerScript.IfLoadingNextLevel() ) 
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}

		S_Cheese cheeseScript = S_Cheese.instance();
		S_Camera_Drag cameraDragScript = S_Camera_Drag.instance();

		// Either condition alone ends the wait, so the step can be passed without ever moving the
		// camera.
		while( !cheeseScript.p_cheeseOut && !cameraDragScript.HasCameraMoved( 4.0f ) )
		{
			yield return StartCoroutine( WaitForFrameEnd() );
		}

		screenScript.GoToLastPathPosition();

		yield return null;
	}
}
