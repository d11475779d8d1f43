/*
 * Editor reel object. After base setup it lists six cells relative to its index: its own cell, the
 * cells to its right and left, and the three above those. Whenever it is moved or reset, it copies
 * its position into S_Brick_ManagerEditor.currentReelPosition.
 */
using UnityEngine;


public class S_ReelEditor : S_MovableObject
{
	public override void Start()
	{
		base.Start();
		allIndexes = new Vector2[6];
		allIndexes[0] = Vector2.zero;
		allIndexes[1] = Vector2.right;
		allIndexes[2] = -Vector2.right;
		allIndexes[3] = Vector2.up;
		allIndexes[4] = Vector2.up+Vector2.right;
		allIndexes[5] = Vector2.up-Vector2.right;
	}
	
	public override void MoveToIndex(Vector2 arrayIndex)
	{
		Init(arrayIndex);
		S_Brick_ManagerEditor.instance().currentReelPosition = arrayIndex;
	}
	
	public override void ResetIndex()
	{
		base.ResetIndex();
		S_Brick_ManagerEditor.instance().currentReelPosition = p_arrayIndex;
	}
}
