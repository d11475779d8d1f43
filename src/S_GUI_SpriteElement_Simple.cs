/*
 * GUI element that sizes a SimpleSprite in one of two ways: it fills the screen height or width
 * while keeping its base proportions, or it takes its base size times the manager's scale factors.
 * Both SetScale overloads then scale the sprite's bleed compensation and can hide the sprite at
 * start.
 */
using UnityEngine;

[System.Serializable]
public class S_GUI_SpriteElement_Simple : S_GUI_Element
{	
	public float basicWidth;
	public float basicHeight;
	public bool fullScreenWidth;
	public bool fullScreenHeight;
	public bool scaleByFullHeight;
	public bool scaleByFullWidth;
	
	//could be sprite or label
	public SimpleSprite sprite;
	
	//used when one or more full scrren option is true
	public Vector2 additionalPixels = Vector2.zero;
	
	public override void SetScale()
	{
		if(sprite)
		{
			S_GUIManager GM = S_GUIManager.instance();
			
			// Full-height scaling wins when both flags are set. Example: a 2880×1800 base on a
			// 1080-pixel-high screen gives factor 0.6 and a size of 1728×1080.
			if(scaleByFullWidth || scaleByFullHeight)
			{
				if(scaleByFullHeight)
				{
					float widthRatio = Screen.height/basicHeight;
					sprite.SetSize(widthRatio * basicWidth, (float)Screen.height);
				}
				else
				{
					// The factor here comes from screen width, so the sprite spans the full width
					// and its height follows the base proportions.
					float heightRatio = Screen.width/basicWidth;;
					sprite.SetSize((float)Screen.width, heightRatio * basicHeight);
				}
			}
			else
			{
				if(fullScreenHeight)
				{
					basicHeight = GM.basicHeight + additionalPixels.y;
				}
		
				if(fullScreenWidth)
				{
					basicWidth = GM.basicWidth + additionalPixels.x;
				}
				
				// Width and height scale independently, so the sprite stretches when the screen
				// aspect differs from the reference.
				sprite.SetSize(basicWidth*GM.widthRatio, basicHeight*GM.heightRatio);
			}
			
			// Bleed compensation is multiplied in place by the mean of the two ratios, so a second
			// call scales it again.
			Vector2 bleed = sprite.bleedCompensation;
			bleed*=(GM.widthRatio + GM.heightRatio)/2;
			sprite.bleedCompensation = bleed;
			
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
	
	public override void SetScale(float ratio)
	{
		if(sprite)
		{
			S_GUIManager GM = S_GUIManager.instance();
			
			if(scaleByFullWidth || scaleByFullHeight)
			{
				if(scaleByFullHeight)
				{
					float widthRatio = Screen.height/basicHeight;
					sprite.SetSize(widthRatio * basicWidth, (float)Screen.height);
				}
				else
				{
					float heightRatio = Screen.width/basicWidth;;
					sprite.SetSize((float)Screen.width, heightRatio * basicHeight);
				}
			}
			else
			{
				if(fullScreenHeight)
				{
					// This overload uses the manager's base size without additionalPixels.
					basicHeight = GM.basicHeight;
				}
		
				if(fullScreenWidth)
				{
					basicWidth = GM.basicWidth;
				}
				
				sprite.SetSize(basicWidth*ratio, basicHeight*ratio);
			}
			
			Vector2 bleed = sprite.bleedCompensation;
			bleed*=ratio;
			sprite.bleedCompensation = bleed;
			
			if(hideAtStart)
			{
				Hide_SpriteElement();
			}
			
			return;
		}
		else
		{
			Debug.LogWarning("Sprite root not specified, game object name : " + elementTransform.name);			
		}
	}	
	
	public override void SetRenderCamera(Camera renderCamera)
	{
		sprite.renderCamera = renderCamera;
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
		
		// Only direct children get the message, and each hides only itself.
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
