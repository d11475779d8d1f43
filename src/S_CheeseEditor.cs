using UnityEngine;


public class S_CheeseEditor : S_MovableObject
{
	public override void Start()
	{
		// the cheese covers its index and the one on its right; set before base.Start, which may pick it up
		// and have its bounds checked at once
		type = ObjectType.CHEESE;
		allIndexes = new Vector2[2];
		allIndexes[0] = Vector2.zero;
		allIndexes[1] = Vector2.right;
		base.Start();
	}
	
	public override void MoveToIndex(Vector2 arrayIndex)
	{
		Init(arrayIndex);
		S_Brick_ManagerEditor.instance().currentCheesePosition = arrayIndex;
	}
	
	public override void ResetIndex()
	{
		base.ResetIndex();
		S_Brick_ManagerEditor.instance().currentCheesePosition = p_arrayIndex;
	}
	
	// the cheese has to stand on tiles: every index under it must hold a static element
	public bool CheckIfPlacedOnTiles()
	{
		S_Brick_ManagerEditor editorScript = S_Brick_ManagerEditor.instance();
		
		for (int i = 0; i < allIndexes.Length; i++)
		{
			S_ArrayElement elementBelow = editorScript.GetArrayIndex(p_arrayIndex + allIndexes[i] - Vector2.up);
			
			if (elementBelow == null || elementBelow.elementType != S_ArrayElement.Type.STATIC_ELEMENT)
				return false;
		}
		
		return true;
	}
}
