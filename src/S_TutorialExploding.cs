/*
 * Times a 9-second intro that counts only while active pause is off, then advances the projector.
 * It waits until grid cell (9, 7) is empty and at most one rat remains, then advances again. The
 * branch on the cheese picks the next stop. The code then waits for a mouse at column 20, forces
 * normal speed, returns any held brick, advances and turns on active pause. It waits until the
 * rail's spawned list is empty. If the pause is still on, it advances once more and waits for the
 * pause to end before leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialExploding : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		S_Cheese cheeseScript = S_Cheese.instance();
		S_BrickHolder railScript = S_BrickHolder.instance();
		
		List<S_Mouse> mouseList = brickManagerScript.GetMouseList();
		float elapsedTimeToWait = 0.0f;
		
		while (elapsedTimeToWait < 9.0f)
		{
			yield return StartCoroutine(WaitForFrameEnd());
			
			// Time is added only on unpaused frames. For example, 4 s of play, 3 s of pause and 5
			// s of play reach 9 after 12 s of wall time.
			if (!brickManagerScript.isActivePause)
				elapsedTimeToWait += Time.deltaTime;
		}
		
		screenScript.GoToNextPathPosition();
		
		while (brickManagerScript.GetArrayIndex(9, 7) != null)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		elapsedTimeToWait = 0.0f;
		while (brickManagerScript.GetRatList().Count > 1)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		screenScript.GoToNextPathPosition();
		
		if (!cheeseScript.p_cheeseOut)
		{
			while (!cheeseScript.p_cheeseOut)
			{
                yield return StartCoroutine(WaitForFrameEnd());
            }
			screenScript.GoToNextPathPosition();
		}
		else
		{
			// GoToNextPathPosition(1) moves the index by two instead of one. This branch therefore
			// lands one stop further along than the branch that waits for the cheese.
			screenScript.GoToNextPathPosition(1);
		}
		
		bool mouseReachedPoint = false;
		
		while (!mouseReachedPoint)
		{
			foreach( S_Mouse mouse in mouseList )
			{
				if (mouse.GetIndexPosition().x == 20)
				{
					mouseReachedPoint = true;
					break;
				}
			}
			
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		brickManagerScript.SetNormalSpeed();
		
		if (brickManagerScript.IsBrickInHand())
		{
			brickManagerScript.ReturnBrickFromActiveButton(true);
		}
		
		screenScript.GoToNextPathPosition();
		
		brickManagerScript.SetActivePause( true );
		
		while( railScript.p_brickSpawned.Count != 0 )
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		// The player may already have lifted the pause while spawned bricks were cleared. The
		// extra stop is shown only if the pause is still on.
		if( brickManagerScript.isActivePause )
		{
			screenScript.GoToNextPathPosition();

			
			while( brickManagerScript.isActivePause )
			{
				yield return StartCoroutine(WaitForFrameEnd());
			}
		}
		
		screenScript.GoToLastPathPosition();
	}
}
