/*
 * Waits until the brick holder reports at least six bricks on the right, or any mouse passes
 * column 15. It then sends the projector to its final stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialRailDrag : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_BrickHolder brickHolderScript = S_BrickHolder.instance();
		
		List<S_Mouse> mouseList = S_Brick_Manager.instance().GetMouseList();
		
		bool mouseReachedPos = false;
		
		while (brickHolderScript.bricksOnTheRight < 6 && !mouseReachedPos)
		{
			foreach( S_Mouse mouse in mouseList )
			{
				// There is no break, so every mouse is checked. A single mouse past column 15 is
				// enough to end the wait.
				if (mouse.GetIndexPosition().x > 15)
				{
					mouseReachedPos = true;
				}
			}
			yield return StartCoroutine(WaitForFrameEnd());
		}

		screenScript.GoToLastPathPosition();

		yield return null;
	}
}
