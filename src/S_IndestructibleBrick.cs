/*
 * A brick that shows no focus material, keeps the normal cursor on hover and counts its own build
 * stat when placed outside the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_IndestructibleBrick : S_Brick
{
	public override void AddFocusMaterial() { }
	public override void RemoveFocusMaterial() { }
	public override void SetFocusMaterialIntensity(int intensity) { }

	/// <summary>
	/// Waits one frame and does nothing; subclasses can override it.
	/// </summary>
	public virtual IEnumerator StartedBeingInAcid()
	{
		yield return null;
	}

	public override void SetCursorOnMouseOver(int intensity)
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}

	public override void InsertIntoActiveField(BrickStatus newStatus = BrickStatus.JUST_CREATED, bool updateStats = false)
	{
		if (!S_Brick_Manager.instance().isEditor && updateStats)
		{
			S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_INDESTRUCTIBLE_BUILDED, 1);
		}
		base.InsertIntoActiveField(newStatus, updateStats);
	}
}
