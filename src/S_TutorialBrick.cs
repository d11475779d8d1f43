/*
 * Advances the projector, then waits until exactly three bricks are in the active array and the
 * cheese is out. It then points at the play button through path slot 2. Next it waits until
 * speed-up is on, a mouse stands exactly at column 10, or the cheese is no longer out. The
 * projector then leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialBrick : S_Tutorial
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		
		screenScript.GoToNextPathPosition();
		// if basic 1, 2, 3 bricks placed
		while ( brickManagerScript.HowManyBricksAreInActiveArray() != 3 )
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		S_Cheese cheeseScript = S_Cheese.instance();
		while ( !cheeseScript.p_cheeseOut )
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		screenScript.SetPathPosition( 2, GetPlayButtonPosition() );
		screenScript.GoToNextPathPosition();
		
		bool miceCloseToCheese = false;
		
		List<S_Mouse> miceList = brickManagerScript.GetMouseList();
		
		while (!brickManagerScript.GetSpeedUp() && !miceCloseToCheese && cheeseScript.p_cheeseOut )
		{
			foreach( S_Mouse mouse in miceList )
			{
				// This is an exact match on column 10. The other two loop conditions can still end
				// the wait if no mouse is seen in that column.
				if (mouse.GetIndexPosition().x == 10)
				{
					miceCloseToCheese = true;
					break;
				}
			}
			
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		screenScript.GoToLastPathPosition();		
	}
}
