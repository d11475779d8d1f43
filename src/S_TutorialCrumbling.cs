/*
 * Tracks whether the player has used up placements before destroying. If bricks were placed, it
 * points at the undo button and waits for the level state count to fall back, then starts over.
 * Otherwise, after 0.3 s, it checks the active array for a NORMAL brick. If none is found, it
 * advances the projector, waits until no rats remain and leaves. If one is found, it takes the
 * undo route. The snapshot in levelStatesBeforeDestroy is the state shared between UpdateCoroutine
 * and UndoCoroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class S_TutorialCrumbling : S_Tutorial 
{
	/// <summary>
	/// This is refreshed every frame while the first loop runs, so it holds the state count from
	/// the last frame before the loop ended. If the loop is not entered, it keeps its previous
	/// value.
	/// </summary>
	private int levelStatesBeforeDestroy;

	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();

		while( brickManagerScript.GetDestroyTimes() != 0 && !HasBricksBeenPlaced( brickManagerScript ) )
		{
			levelStatesBeforeDestroy = brickManagerScript.GetLevelStateCount();

			yield return StartCoroutine(WaitForFrameEnd());
		}

		if (HasBricksBeenPlaced( brickManagerScript ))
		{
			screenScript.GoToPosition( GetUndoButtonPosition(), -22.5f, 1.0f, EaseType.EaseInOutBack, screenScript.SlowDownPropeller, true );

			yield return StartCoroutine( UndoCoroutine( brickManagerScript ) );
		}
		else
		{
			yield return StartCoroutine(WaitForTime( 0.3f ));

			bool containsNormalBrick = false;

			foreach( S_Brick brick in brickManagerScript.GetActiveBrickArray( ))
			{
				if (brick.p_type == S_Brick.BrickType.NORMAL)
				{
					containsNormalBrick = true;
					break;
				}
			}

			yield return StartCoroutine(WaitForFrameEnd());

			if (!containsNormalBrick && !HasBricksBeenPlaced( brickManagerScript ))
			{
				screenScript.GoToNextPathPosition();
				
				while( brickManagerScript.GetRatList().Count > 0 )
				{
					yield return StartCoroutine( WaitForFrameEnd() );
				}

				screenScript.GoToLastPathPosition();
			}
			else
			{
				screenScript.GoToPosition( GetUndoButtonPosition(), -22.5f, 1.0f, EaseType.EaseInOutBack, screenScript.SlowDownPropeller, true );

				yield return StartCoroutine( UndoCoroutine( brickManagerScript ) );
			}
		}
	}

	private IEnumerator UndoCoroutine( S_Brick_Manager brickManagerScript )
	{
		// The wait ends once undos bring the state count down to the snapshot. For example, with a
		// snapshot of 3 and a count of 5, two undos are needed.
		while (brickManagerScript.GetLevelStateCount() > levelStatesBeforeDestroy)
		{
			yield return StartCoroutine( WaitForFrameEnd() );
		}

		yield return StartCoroutine( WaitForFrameEnd() );

		// GoToNextPathPosition adds 1 to its modifier, so -1 leaves the index unchanged. The
		// projector flies back to the point of its current stop.
		screenScript.GoToNextPathPosition(-1 );

		// A fresh UpdateCoroutine reruns the whole check. The caller only finishes the coroutine
		// that yielded here.
		StartCoroutine( UpdateCoroutine());
	}

	/// <summary>
	/// Returns true when there are no brick buttons. It also returns true when the first button has
	/// fewer than 2 bricks left and none is in hand. For example, quantity 1 with nothing held
	/// gives true, quantity 1 while dragging gives false, and quantity 2 gives false.
	/// </summary>
	private bool HasBricksBeenPlaced( S_Brick_Manager brickManagerScript )
	{
		if (brickManagerScript.brickButtons.Count > 0)
		{
			if( brickManagerScript.brickButtons[0].brickQuantity < 2 )
            {
                if (!brickManagerScript.IsBrickInHand())
                    return true;
                
                return false;
            }
		}
		else
		{
			return true;
		}

		return false;
	}
}
