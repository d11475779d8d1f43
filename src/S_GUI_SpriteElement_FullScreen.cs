/*
 * GUI element that sizes a sprite to the screen from the manager's reference size and keeps an
 * optional box collider matched to it. Sizing reads the manager's ratios and aspect class, not the
 * ratio argument, and its button delegate turns taps into releases.
 */
using UnityEngine;

public class S_GUI_SpriteElement_FullScreen : S_GUI_Element
{	
	public SpriteRoot sprite;
	public BoxCollider ownCollider;
	public Vector3 ownColliderScale = new Vector3(1,1,1);
	
	public Vector3 ownColliderOffset;
	
	
	public AutoSpriteControlBase buttonBase;
	
	public void SetColliderScaleWithRatio(float ratio)
	{	
		if(ownCollider)
		{
			// The center is shifted by the offset on top of its current value on each call.
			ownCollider.size = new Vector3(sprite.width*ownColliderScale.x, sprite.height*ownColliderScale.y, 1f*ownColliderScale.z);
			ownCollider.center += ownColliderOffset*ratio;
		}
	}
	
	public void SetColliderScale()
	{	
		float ratio = S_GUIManager.instance().ratio;
		SetColliderScaleWithRatio(ratio);
	}
	
	public override void SetScale(float ratio)
	{
		float heightRatio = S_GUIManager.instance().heightRatio;
		float widthRatio = S_GUIManager.instance().widthRatio;
		
		S_GUIManager.aspectRatio gameRatio = S_GUIManager.instance().gameRatio;
		
		// On 16:9 the width and height scale separately to fill the screen. Other aspects use
		// heightRatio for both, keeping the 2880:1800 shape; at 1024×768, heightRatio ≈ 0.427
		// gives about 1229×768, wider than the screen.
		switch(gameRatio)
		{
			case S_GUIManager.aspectRatio.ratio_16_9:
				sprite.SetSize(S_GUIManager.instance().basicWidth*widthRatio, 
									S_GUIManager.instance().basicHeight*heightRatio);
				break;
			default:
				sprite.SetSize(S_GUIManager.instance().basicWidth*heightRatio, 
									S_GUIManager.instance().basicHeight*heightRatio);
				break;
		}
		
		
		// Ratio 1 leaves the offset unscaled.
		SetColliderScaleWithRatio(1f);
		
		if(sprite)
		{
			if(hideAtStart)
			{
				Hide_SpriteElement();
			}
			
			return;
		}
		else
		{
			Debug.LogError("Sprite root not specified, game object name : " + elementTransform.name);			
		}
	}
	
	public override void SetRenderCamera(Camera renderCamera)
	{
		sprite.renderCamera = renderCamera;
	} 
	
	public override void SetInputDelegate(){
		if(buttonBase)
		{
			buttonBase.AddInputDelegate(MyDelegate);
		}
	}
	
	void MyDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Rewrites the event through the reference.
			ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
		}
	}
	
	public void Hide_SpriteElement()
	{
		sprite.Hide(true);
	}
	
	public void Show_SpriteElement()
	{	
		sprite.Hide(false);
	}

	public void Hide_SpriteElementRecursively()
	{
		sprite.Hide(true);
		
		// Only direct children are messaged, and with the non-recursive hide, so deeper
		// descendants are not hidden by this call.
		foreach(Transform child in elementTransform)
		{
			child.SendMessage("Hide_SpriteElement", null, SendMessageOptions.DontRequireReceiver);
		}		
	}
	
	public void Show_SpriteElementRecursively()
	{	
		sprite.Hide(false);
		foreach(Transform child in elementTransform)
		{
			child.SendMessage("Show_SpriteElement", null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}//class
