/*
 * Waits for the cheese to come out, then for timeToWaitAfterGameStart seconds (2 by default,
 * editable in the inspector). It then sends the projector to its final stop.
 */
using UnityEngine;
using System.Collections;

public class S_TutorialGameStart : S_Tutorial 
{
	public float timeToWaitAfterGameStart = 2.0f;

	public override IEnumerator UpdateCoroutine() 
	{
		S_Cheese cheeseScript = S_Cheese.instance();

		while ( !cheeseScript.p_cheeseOut )
		{
			yield return StartCoroutine( WaitForFrameEnd() );
		}

		yield return StartCoroutine(WaitForTime( timeToWaitAfterGameStart ));

			
		screenScript.GoToLastPathPosition();

		yield return null;
	}
}
