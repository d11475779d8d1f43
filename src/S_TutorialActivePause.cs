/*
 * Waits until mice exist and every mouse stands at column 12 or beyond, then advances the
 * projector. It forces normal speed, returns any held brick, hides the play button and turns on
 * active pause. After three seconds it points at the active-pause button and waits until the pause
 * is lifted. Finally it restores the play button and sends the projector away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialActivePause : S_Tutorial 
{
	public override IEnumerator UpdateCoroutine() 
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
		
		bool allMiceOnTheRightSide = false;
		
		while (!allMiceOnTheRightSide)
		{
			// The flag is assumed true and cleared by any mouse left of column 12. An empty list
			// also clears it, so the step cannot pass before mice appear.
			allMiceOnTheRightSide = true;
			
			if( brickManagerScript.GetMouseList().Count > 0 )
			{
				foreach( S_Mouse mouse in brickManagerScript.GetMouseList() )
				{
					if (mouse.GetIndexPosition().x < 12)
					{
						allMiceOnTheRightSide = false;
					}
				}
			}
			else
			{
				allMiceOnTheRightSide = false;
			}

			yield return StartCoroutine(WaitForFrame());
		}

		screenScript.GoToNextPathPosition();

		// Speed is reset only when the time scale is above 1.1.
		if( Time.timeScale > 1.1f )
		{
			brickManagerScript.SetNormalSpeed();
		}

		if( brickManagerScript.IsBrickInHand() )
		{
			brickManagerScript.ReturnBrickFromActiveButton( true );
		}

		brickManagerScript.GetPlayButtonRootTransform().gameObject.SetActive( false );

		brickManagerScript.SetActivePause( true );
		brickManagerScript.GetSpeedDiasabledObject().SetActive( false );

		yield return StartCoroutine( WaitForTime( 3.0f ));
		
		// Slot 2 is overwritten with the button's live position just before the move from slot 1
		// to slot 2. This makes the projector land next to where the button currently is.
		screenScript.SetPathPosition( 2, GetActivePauseButtonPosition() );
		screenScript.GoToNextPathPosition();

		while (brickManagerScript.isActivePause)
		{
			yield return StartCoroutine( WaitForFrame() );
		}

        brickManagerScript.GetPlayButtonRootTransform().gameObject.SetActive( true );

        screenScript.GoToLastPathPosition();
    }

	protected override void DismissTutorialScreen()
	{
		base.DismissTutorialScreen();

		// The base dismissal stops UpdateCoroutine before it can re-enable the play button, so the
		// button is restored here.
		S_Brick_Manager.instance().GetPlayButtonRootTransform().gameObject.SetActive( true );
	}
}
