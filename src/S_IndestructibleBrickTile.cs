/*
 * A brick tile with no focus visuals, no destruction and no acid effect; focusing it only sets the
 * normal cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_IndestructibleBrickTile : S_BrickTile
{
	public override void AddFocusMaterial(Material focusMaterial) { }
	public override void SetFocusMaterialIntensity(int intensity) { }

	protected override void DestroyMode_BrickFocus()
	{
		p_Brick.SetCursorOnMouseOver(0);
	}

	protected override void DestroyMode_BrickFocusRight()
	{
		p_Brick.SetCursorOnMouseOver(0);
	}

	public override void OnTileDestroy(TileDestroyType howDestroyed)
	{
		// do nothing since its indestructible
	}

	/// <summary>
	/// Returning true keeps the owning brick off Explode's list, so each of its tiles in range is
	/// tried, and none breaks.
	/// </summary>
	public override bool DestroyTile(TileDestroyType howDestroyed)
	{
		return true;
	}

	public override IEnumerator AcidUpdate()
	{
		yield return new WaitForEndOfFrame();
	}
}
