/*
 * A pipe tile that carries the mouse through the brick. A touch whose direction matches the entry
 * set for the brick's current rotation moves the mouse to the exit tile's index plus that tile's
 * exit offset, and the mouse lands. Any other touch uses base handling. Nearness events are
 * ignored.
 */
using UnityEngine;

public class S_PipeBrickTile : S_BrickTile
{
	[SerializeField]
	private S_PipeBrick p_pipeBrickScript;

	[SerializeField]
	S_ArrayElement.MouseTouch[] p_goThrough;
	
	[SerializeField]
	private Vector2[] p_indexToAddWhenMouseExitsThisTile;

	
	[SerializeField]
	private S_PipeBrickTile p_BrickTileToExitWhenGoThrough;
	
	public override S_Mouse.MouseState OnMouseTouch(S_ArrayElement.MouseTouch touchType, 
																									S_Mouse mouseScript)
	{
		if(CheckGoingThrough(touchType, mouseScript))
		{
			return S_Mouse.MouseState.LAND_DOWN;
		}

		return base.OnMouseTouch(touchType, mouseScript);
	}
	
	public override void OnMouseNear(S_ArrayElement.MouseTouch touchType, 
																S_Mouse mouseScript) 
	{
	}
	
	private bool CheckGoingThrough(S_ArrayElement.MouseTouch touchType, 
																S_Mouse mouseScript)
	{
		// p_goThrough is indexed by the rotation index, one entry per rotation. An empty array
		// disables pass-through.
		if(p_goThrough.Length > 0 && p_goThrough[p_Brick.p_rotationIndex] == touchType)
		{
			Debug.Log("GO THROUGH");
			if(p_BrickTileToExitWhenGoThrough != null)
			{
				// For example, an exit tile at (3,5) with offset (1,0) for its brick's rotation
				// puts the mouse at (4,5).
				mouseScript.SetIndexPosition(p_BrickTileToExitWhenGoThrough.GetArrayIndex() 
                                    			    + p_BrickTileToExitWhenGoThrough.GetMouseTranslationOnExit());
				return true;			
			}
		}
		return false;
	}
	
	public Vector2 GetMouseTranslationOnExit()
	{
		// An empty offset array gives Vector2.zero, which puts the mouse on the exit tile itself.
		if(p_indexToAddWhenMouseExitsThisTile.Length > 0)
			return p_indexToAddWhenMouseExitsThisTile[p_Brick.p_rotationIndex];
		
		return Vector2.zero;
	}
}
