/*
 * Polls once per frame end until any mouse in the brick manager's list reaches column 10 or
 * beyond. It then sends the projector to its final stop, where the projector destroys itself.
 */
using System.Collections;
using System.Collections.Generic;

public class S_TutorialAcid : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		List<S_Mouse> miceList = new List<S_Mouse>();
		miceList = S_Brick_Manager.instance().GetMouseList();
		
		bool oneOfMiceReachedPoint = false;
		
		while (!oneOfMiceReachedPoint)
		{
			foreach( S_Mouse mouse in miceList )
			{
				if (mouse.GetIndexPosition().x >= 10)
				{
					oneOfMiceReachedPoint = true;
					break;
				}
			}
			yield return StartCoroutine(WaitForFrameEnd());
		}

		screenScript.GoToLastPathPosition();
	}
}
