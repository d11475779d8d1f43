/*
 * Switches the cursor to its active style while the pointer is over this object's collider, then
 * back to normal.
 */
using UnityEngine;

public class S_CursorControl : MonoBehaviour {

	void OnMouseEnter()
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
	}
	
	void OnMouseExit()
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);	
	}
}
