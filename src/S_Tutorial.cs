/*
 * Base behaviour for a tutorial: it waits until the brick manager reports the level loaded, then
 * runs UpdateCoroutine, which each subclass overrides to steer the projector in screenScript along
 * its path. Right-clicking while the cursor is over this object dismisses the tutorial. Dismissal
 * stops the running coroutines, hides the screens and flies the projector to its final stop. The
 * button helpers turn the position of a GUI button into a world point in front of the brick
 * camera, so the projector can hover beside that button.
 */
using UnityEngine;
using System.Collections;

public class S_Tutorial : S_Mono 
{
	public S_TutorialProjector screenScript;
	
	/// <summary>
	/// Set on the first dismissal and not cleared afterwards, so a second right-click does nothing.
	/// </summary>
	private bool dismissed;

	protected virtual IEnumerator Start() 
	{
		// Unity runs an IEnumerator Start as a coroutine, so this polls once per frame end until
		// the level is loaded.
		while (!S_Brick_Manager.instance().GetLevelLoaded()) 
		{ 
			yield return StartCoroutine(WaitForFrameEnd()); 
		}

		StartCoroutine( UpdateCoroutine() );
	}

	public virtual IEnumerator UpdateCoroutine() { yield return StartCoroutine(WaitForFrameEnd()); }

	protected virtual void DismissTutorialScreen()
	{
		dismissed = true;
		
		S_CursorManager.instance().ChangeCursor( S_CursorManager.CursorType.NORMAL );
		
		// This stops the subclass's UpdateCoroutine, so it cannot move the projector again after
		// the flight to the final stop has been ordered.
		StopAllCoroutines();

        screenScript.HideTutorialScreens();
		screenScript.GoToLastPathPosition();
    }
	
	private void OnMouseEnter()
	{
		S_CursorManager.instance().ChangeCursor( S_CursorManager.CursorType.KILL_MICE );
	}

	private void OnMouseOver()
	{
		// In Unity, mouse button 1 is the right button.
		if (Input.GetMouseButtonDown(1) && !dismissed)
		{
			DismissTutorialScreen();
		}
	}

	private void OnMouseExit()
	{
		S_CursorManager.instance().ChangeCursor( S_CursorManager.CursorType.NORMAL );
	}

	private Vector3 GetButtonPosition( Transform button )
	{
		// The point is mapped through viewport space from the GUI camera to the brick camera.
		// Replacing z with 14 places the result 14 units in front of the brick camera at the same
		// screen spot as the button.
		Vector3 tempPos = S_GUIManager.instance().guiCamera.WorldToViewportPoint(button.position);
		tempPos.z = 14.0f;
		return S_Brick_Manager.instance().GetBrickCamera().ViewportToWorldPoint(tempPos);
	}

	protected Vector3 GetPlayButtonPosition()
	{
		Vector3 pos = GetButtonPosition( S_Brick_Manager.instance().GetPlayButtonRootTransform() );
		// The offsets are in world units. They move the projector up and to the left of the play
		// button so it does not cover it.
		pos.x -= 3.00f;
		pos.y += 1.25f;

		return pos;
	}

	protected Vector3 GetUndoButtonPosition()
	{
		Vector3 pos = GetButtonPosition( S_Brick_Manager.instance().GetUndoButtonRootTransform() );
		pos.x += 3.0f;
		pos.y += 1.25f;

		return pos;
	}

	protected Vector3 GetActivePauseButtonPosition()
	{
		Vector3 pos = GetButtonPosition( S_Brick_Manager.instance().GetActivePauseButtonRootTransform() );
		pos.x -= 2.0f;
		pos.y += 2.50f;
		
		return pos;
	}
	
	protected Vector3 GetDestroyButtonPosition()
	{
		Vector3 pos = GetButtonPosition( S_Brick_Manager.instance().GetDestroyButtonRoot().transform );
		pos.x += 1.5f;
		pos.y += 2.25f;
		return pos;
	}
}
