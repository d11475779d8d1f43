/*
 * A brick that can be picked up again after it has been placed. Clicking it clears each tile's
 * liquid status and resets its durability, saves the level state, and takes the brick out of the
 * manager's arrays. It then goes back to the player's hand and follows the mouse. Each placement
 * blocks movement for 0.3 seconds through a delayed EnableMovement. Setting IsMovable to false
 * destroys the plate for good.
 */
using UnityEngine;

public class S_MovingBrick : S_Brick
{
  public int shape;

	[SerializeField]
	protected Transform p_plateTransform;
	[SerializeField]
	protected GameObject p_plateGameObject;

	private bool alreadyPlacedInLevel;

	private bool isMovable = true;

	protected override void OnBrickRotation()
	{
		// The plate is reset to identity after every rotation, so it stays world-aligned while the
		// tiles turn.
		p_plateTransform.rotation = Quaternion.identity;
	}

	public void OnBrickClicked()
	{
		foreach(S_BrickTile tile in p_brickTileArray)
		{
			tile.SetLiquidStatus(S_BrickTile.InLiquid.NONE);
			tile.SetTileDurability(S_GlobalVariables.instance().tileDurability);
		}

		// The state is saved before the brick is removed, so the saved state still contains it.
		brickManagerScript.SaveCurrentLevelState();
		brickManagerScript.DeleteBrickFromArray(p_brickTileList);

		// S_MovingBrickTile ignores presses while the status is AIR, so a brick in hand cannot be
		// clicked again.
		status = BrickStatus.AIR;
		S_Helper.MoveToLayerRecursively(p_thisTransform, LayerMask.NameToLayer("Layer_0"));
		
		brickManagerScript.RemoveFromActiveBrickArray(this);
		InitGhost();
		brickManagerScript.SetBrickInHand(this, gameObject);
		brickManagerScript.HideToolsPanel();
		
		// The stored rotation index is applied again before the brick starts following the mouse.
		InstantRotate(p_rotationIndex);
		StartUpdateFollowMouse();
	}

  public override void OnChange_AIR_ACTIVE()
  {
    base.OnChange_AIR_ACTIVE();

    originButton = null;
  }

	public void ActivatePlate(bool ifActivate)
	{
		if(p_plateGameObject)
		{
			// The plate is fully opaque while hovered and drops to alpha 0.706 otherwise.
			Color color = p_plateGameObject.renderer.material.color;
			if(ifActivate)
			{
				color.a = 1f;
				p_plateGameObject.renderer.material.color = color;
			}
			else
			{
				color.a = 0.706f;
				p_plateGameObject.renderer.material.color = color;
			}
		}
	}

	public override void InsertIntoActiveField(
		BrickStatus newStatus = BrickStatus.JUST_CREATED,
		bool updateStats = false)
	{
		isMovable = false;
		// Until EnableMovement runs, OnMouseDown on its tiles ignores presses.
		Invoke("EnableMovement", 0.3f);
		if(!S_Brick_Manager.instance().isEditor && updateStats)
		{
			S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_MOVING_BUILDED, 1);
		}

		// Only the first placement passes updateStats to the base; later placements pass false.
		if(!alreadyPlacedInLevel)
		{
			alreadyPlacedInLevel = true;
			base.InsertIntoActiveField(newStatus, updateStats);
		}
		else
		{
			base.InsertIntoActiveField(newStatus, false);
		}
	}

	public override void StartRepositionCoroutine()
	{
		isMovable = false;
		// The pending EnableMovement is cancelled, so the brick stays unmovable until IsMovable is
		// set again.
		CancelInvoke("EnableMovement");
	}

	private void EnableMovement()
	{
		isMovable = true;
	}

	public bool IsMovable
	{
		get
		{
			return isMovable;
		}
		set
		{
			isMovable = value;
			// If the plate still exists, a false value cancels the pending re-enable and destroys
			// the plate. A later true does not bring the plate back.
			if(!isMovable && p_plateGameObject != null)
			{
				CancelInvoke("EnableMovement");
				Destroy(p_plateGameObject);
			}
		}
	}

	public bool AlreadyPlacedInLevel
	{
		get
		{
			return alreadyPlacedInLevel;
		}
		set
		{
			alreadyPlacedInLevel = value;
		}
	}
}
