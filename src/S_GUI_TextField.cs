/*
 * Text field element that, after base sprite scaling, sizes and offsets the first AutoSprite found
 * on it or its children as the caret.
 */
using UnityEngine;



public class S_GUI_TextField : S_GUI_SpriteElement
{
	public float carretWidth;
	public float carretHeight;
	public UITextField textField;
	public Vector3 caretOffset;
	
	public override void SetScale(float ratio)
	{
		base.SetScale(ratio);	
		
		AutoSprite caret = GetComponentInChildren<AutoSprite>();
		caret.SetSize(carretWidth * ratio, carretHeight * ratio);

		Vector3 caretNewOffset = caretOffset * ratio;
		// Depth stays at -0.1 instead of scaling with the ratio.
		caretNewOffset.z = -0.1f;
		
		caret.SetOffset( caretNewOffset );
		
	}
		
	
}//class
