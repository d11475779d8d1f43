/*
 * Runs a two-phase tutorial with an undo detour. Before the cheese comes out, placing any brick
 * sends the projector to the undo button. UndoCoroutine waits until the active array is empty,
 * then returns to CheeseOutCoroutine. Once the cheese is out, the projector advances and
 * GoodPlacementCoroutine waits for a placed brick. If the cheese goes back in first, RestartUpdate
 * rewinds the path to stop 0 and starts over. The flag undoPos is shared between these coroutines.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class S_TutorialPoint : S_Tutorial 
{
	/// <summary>
	/// True while the projector sits at the undo button waiting for the player to clear the bricks.
	/// </summary>
	private bool undoPos;

	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		S_Cheese cheeseScript = S_Cheese.instance();

		yield return StartCoroutine( CheeseOutCoroutine( cheeseScript, brickManagerScript )  );

		screenScript.GoToNextPathPosition();

		yield return StartCoroutine( GoodPlacementCoroutine( brickManagerScript )  );

		screenScript.GoToLastPathPosition();
	}

	public void RestartUpdate()
	{
		StopAllCoroutines();

		// The modifier -(index + 1) becomes -index inside GoToNextPathPosition, which returns to
		// stop 0. For example, at index 1 the modifier is -2, and -2 + 1 = -1 moves the index back
		// to 0.
		screenScript.GoToNextPathPosition( -( screenScript.PathPositionIndex + 1 ) );

		StartCoroutine( UpdateCoroutine() );
	}

	private IEnumerator CheeseOutCoroutine( S_Cheese cheeseScript, S_Brick_Manager brickManagerScript )
	{
		while ( !cheeseScript.p_cheeseOut && !undoPos )
		{
			if( !brickManagerScript.IsActiveArrayContainingBricks() )
			{
				yield return StartCoroutine( WaitForFrameEnd() );
			}
			else
			{
				screenScript.GoToPosition( GetUndoButtonPosition(), -22.50f, 1.0f, EaseType.EaseInOutBack, screenScript.SlowDownPropeller, true );

				undoPos = true;

				// One frame passes here, and then the loop ends because undoPos is now set.
				yield return null;
			}
		}

		if( undoPos )
			yield return StartCoroutine( UndoCoroutine( cheeseScript, brickManagerScript ) );


	}


	private IEnumerator GoodPlacementCoroutine( S_Brick_Manager brickManagerScript )
	{
		while ( !brickManagerScript.IsActiveArrayContainingBricks() && S_Cheese.instance().p_cheeseOut )
		{
			yield return StartCoroutine( WaitForFrameEnd() );
		}

		// RestartUpdate calls StopAllCoroutines, which also ends the coroutine chain that reached
		// this line.
		if( !S_Cheese.instance().p_cheeseOut )
			RestartUpdate();
	}


	private IEnumerator UndoCoroutine( S_Cheese cheeseScript, S_Brick_Manager brickManagerScript )
	{
		while ( brickManagerScript.IsActiveArrayContainingBricks()) yield return StartCoroutine(WaitForFrameEnd());

		// The modifier -1 keeps the current index, so the projector flies back from the undo
		// button to its current stop.
		screenScript.GoToNextPathPosition(-1);

		undoPos = false;

		yield return StartCoroutine( WaitForFrameEnd() );

		// CheeseOutCoroutine is re-entered, so each undo detour nests one more level of coroutines
		// until the cheese comes out.
		yield return StartCoroutine( CheeseOutCoroutine( cheeseScript, brickManagerScript ) );
	}


	private IEnumerator UndoCoroutine2( S_Brick_Manager brickManagerScript)
	{
		while (brickManagerScript.IsActiveArrayContainingBricks()) yield return StartCoroutine(WaitForFrameEnd());

		screenScript.GoToNextPathPosition(-1);
		
		undoPos = false;

		yield return StartCoroutine( WaitForFrameEnd() );
		
		yield return StartCoroutine( GoodPlacementCoroutine( brickManagerScript ) );

	}
}
