/*
 * Mouse handling for a tile of a movable brick. Hovering shows the active cursor and makes the
 * plate opaque, and leaving resets both. A press picks up the whole brick through OnBrickClicked
 * when that is allowed. Destroying the tile makes the brick unmovable.
 */
using UnityEngine;

public class S_MovingBrickTile : S_BrickTile
{
  [SerializeField]
  private S_MovingBrick p_movingBrickScript;

  private bool mouseDrag = false;

  private void OnMouseDown()
  {
  	// A pickup needs a movable brick, destroy mode off, a brick not already in the air, and no
  	// game-over coroutine running.
  	if(p_movingBrickScript.IsMovable
  		&& !S_Brick_Manager.instance().GetDestroyMode()
  		&& p_Brick.GetStatus() != S_Brick.BrickStatus.AIR
  		&& !S_Brick_Manager.instance().GetGameOverCoroutineStarted())
  	{
			S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
			mouseDrag = false;
			p_movingBrickScript.OnBrickClicked();
  	}
  }

  private void OnMouseUp()
  {
    mouseDrag = false;
  }

  private void OnMouseOver()
  {
	if(!S_Brick_Manager.instance().GetDestroyMode())
	{
		if(p_movingBrickScript.IsMovable)
		{
			S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
		}
		p_movingBrickScript.ActivatePlate(true);
	}
  }

  private void OnMouseExit()
  {
  	if(!S_Brick_Manager.instance().GetDestroyMode())
  	{
		p_movingBrickScript.ActivatePlate(false);
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}
  }

  public override void DestroyTileNoEffects()
  {
  	// Setting this to false also destroys the plate and cancels the delayed EnableMovement.
  	p_movingBrickScript.IsMovable = false;
  	S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	base.DestroyTileNoEffects();
  }
}
