/*
 * Forwards mouse events on a world indicator sprite to the map manager: a click selects its world
 * with an animated camera move, hovering enlarges it, and leaving shrinks the indicators and
 * restores the cursor.
 */
using UnityEngine;

public class S_MapSpriteIndicator : S_Mono
{
	public int worldIndex;
	public S_MapManager mapManagerScript;
	
	void OnMouseDown()
	{
		mapManagerScript.SelectWorld(this.worldIndex);
		AudioController.Play("ToggleOn");
	}
	
	void OnMouseEnter()
	{
		this.mapManagerScript.HoverOverWorldSpriteIndicator(this.worldIndex, 0.15f);
		this.mapManagerScript.SetMouseOverGUI(true);
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
	}
	
	void OnMouseExit()
	{
		this.mapManagerScript.HoverOverWorldSpriteIndicator(6, 0.15f);
		this.mapManagerScript.SetMouseOverGUI(false);
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}
}
