/*
 * Walks the projector through destroy mode in fixed steps. It waits for a loaded level with no
 * next level loading, then points at the destroy button through slot 1. It then waits for destroy
 * mode and advances, waits for a brick to be chosen and then 5 s, and advances. Next it waits for
 * fewer than 4 active bricks and advances. Finally it waits for at most 1 active brick and leaves.
 */
using System.Collections;

public class S_TutorialDestroy : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		
		while ( !brickManagerScript.GetLevelLoaded() || brickManagerScript.IfLoadingNextLevel() ) 
		{
			// This polls on fixed-update steps instead of frame ends.
			yield return StartCoroutine( WaitForFixedFrame() );
		}

		// Slot 1 is the first stop after the starting slot 0. It is set to the live button
		// position just before the move there.
		screenScript.SetPathPosition( 1, GetDestroyButtonPosition() );
		screenScript.GoToNextPathPosition();

		while (!brickManagerScript.GetDestroyMode())
		{
			yield return StartCoroutine( WaitForFrameEnd() );
		}

		screenScript.GoToNextPathPosition();
		
		// The wait also ends when the active brick count moves away from exactly 4.
		while ( brickManagerScript.GetBrickToDestroyScript() == null && brickManagerScript.HowManyBricksAreInActiveArray() == 4)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}
		
		yield return StartCoroutine(WaitForTime( 5.0f ));

		screenScript.GoToNextPathPosition();
		
		while (brickManagerScript.HowManyBricksAreInActiveArray() >= 4)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}

		screenScript.GoToNextPathPosition();
		
		// if destroyed
		while (brickManagerScript.HowManyBricksAreInActiveArray() > 1)
		{
			yield return StartCoroutine(WaitForFrameEnd());
		}

		screenScript.GoToLastPathPosition();
	}
}
