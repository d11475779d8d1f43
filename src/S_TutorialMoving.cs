/*
 * Waits until exactly two bricks are in the active array and advances the projector. It then waits
 * until every mouse is past column 7 and advances again. Finally it waits for the brick count to
 * move away from 2 and sends the projector away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialMoving : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		
		List<S_Mouse> miceList = new List<S_Mouse>();
		miceList = S_Brick_Manager.instance().GetMouseList();
		
		while ( brickManagerScript.HowManyBricksAreInActiveArray() != 2 )
		{
			yield return StartCoroutine( WaitForFrameEnd() );	
		}
		screenScript.GoToNextPathPosition();
		
		bool allMiceReachedPoint = false;
		
		while (!allMiceReachedPoint)
		{
			// Assumed true and cleared by the first mouse at column 7 or below. An empty list
			// passes on the first check.
			allMiceReachedPoint = true;
			
			foreach( S_Mouse mouse in miceList )
			{
				if (mouse.GetIndexPosition().x <= 7)
				{
					allMiceReachedPoint = false;
					break;
				}
			}
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		screenScript.GoToNextPathPosition();
		
		while (brickManagerScript.HowManyBricksAreInActiveArray() == 2)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}

		screenScript.GoToLastPathPosition();
	}
}
