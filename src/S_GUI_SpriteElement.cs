using UnityEngine;

[System.Serializable]
public class S_GUI_SpriteElement : S_GUI_Element
{	
	public float basicWidth;
	public float basicHeight;
	public bool fullScreenWidth;
	public bool fullScreenHeight;
	//used when one or more full scrren option is true
	public float additionalWidth;
	public float additionalHeight;
	
	//could be sprite or label
	public SpriteRoot sprite;
	//force the method to create an internal collider and set its size to match the sprite
	//useful if you want to set scale another way but forgot to set position after adding collider and there's no posibility to do that on call to init
	public bool createColliderAfterStart;
	public BoxCollider ownCollider;
	public Vector3 ownColliderScale = new Vector3(1,1,1);
	
	public Vector3 ownColliderOffset;
	
	
	public AutoSpriteControlBase buttonBase;
	//colider for the slider, that cant have it's own collider since its rootTransform is being scaled already
	public BoxCollider colliderToScale;
	//slider needs the collider size to be something like 1,50,1
	public Transform transformToScale;
	//sound to play when simple button is hit
	public string invokeSoundId;
	POINTER_INFO.INPUT_EVENT p_whenToInvoke;
	
	/// <summary>
	/// Collider size follows sprite size times ownColliderScale. The offset is added to the centre
	/// rather than assigned, so every call shifts it again.
	/// </summary>
	public void SetColliderScaleWithRatio(float ratio)
	{	
		if(ownCollider)
		{
			ownCollider.size = new Vector3(sprite.width*ownColliderScale.x, sprite.height*ownColliderScale.y, 1f*ownColliderScale.z);
			ownCollider.center += ownColliderOffset*ratio;
		}
	}
	
	public void SetColliderScale()
	{	
		float ratio = S_GUIManager.instance().ratio;
		SetColliderScaleWithRatio(ratio);
	}
	
	public override void RescaleCollider()
	{
		base.RescaleCollider();
		SetColliderScale();
	}
	
	/// <summary>
	/// Axes scale separately: on 1440x1080 a 2880x1800 sprite becomes 1440x1080 (0.5 and 0.6).
	/// Bleed and collider offset use the average, 0.55.
	/// </summary>
	public override void SetScale()
	{
		if(sprite)
		{
			S_GUIManager GM = S_GUIManager.instance();

			// Full-screen flags overwrite basicWidth and basicHeight with the reference size plus
			// the extra.
			if(fullScreenHeight)
			{
				basicHeight = GM.basicHeight + additionalHeight;
			}
		
			if(fullScreenWidth)
			{
				basicWidth = GM.basicWidth + additionalWidth;
			}

			sprite.SetSize(basicWidth*GM.widthRatio, basicHeight*GM.heightRatio);
			//make the sprite not loose it's filter
			Vector2 bleed = sprite.bleedCompensation;
			// Multiplied in place, so each call scales the already scaled value again.
			bleed*=(GM.widthRatio + GM.heightRatio)/2;
			sprite.bleedCompensation = bleed;
			
			SetColliderScaleWithRatio((GM.widthRatio + GM.heightRatio)/2);
			
			// Collider size comes from ownCollider or a collider added here. Y is fixed at 50 and
			// the sprite's y goes into z.
			if(colliderToScale)
			{
				BoxCollider col = new BoxCollider();
				Vector3 newScale;
						
				//this should be done after setSize, parent relationship is broken
				if(ownCollider == null)
				{
					col = gameObject.AddComponent("BoxCollider") as BoxCollider;
					newScale = new Vector3(col.size.x, 50f, col.size.y);
				}
				else
				{
					newScale = new Vector3(ownCollider.size.x, 50f, ownCollider.size.y);
				}
				

					
				//scale background sprite here
				if(transformToScale)
				{	
					// Children are detached before scaling so they do not take on the new scale.
					// The sprite is then reparented, and the collider stays at 1,1,1 because the
					// transform carries the size.
					transformToScale.DetachChildren();
					transformToScale.localScale = newScale;
					sprite.transform.parent = transformToScale;
					colliderToScale.size = new Vector3(1,1,1);
				}
				else
				{
					colliderToScale.size = newScale;
				}
				
				//destroy only if created in this method
				Destroy(col);
				
			}
			else
			{
				// Only reached without colliderToScale.
				if(createColliderAfterStart)
				{
					gameObject.AddComponent<BoxCollider>();
				}
			}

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
	
	/// <summary>
	/// One uniform ratio for both axes. This overload never adds a collider for
	/// createColliderAfterStart.
	/// </summary>
	public override void SetScale(float ratio)
	{
		if(sprite)
		{
			S_GUIManager GM = S_GUIManager.instance();
			
			if(fullScreenHeight)
			{
				basicHeight = GM.basicHeight + additionalHeight;
			}
		
			if(fullScreenWidth)
			{
				basicWidth = GM.basicWidth + additionalWidth;
			}
			
			sprite.SetSize(basicWidth*ratio, basicHeight*ratio);
			
			Vector2 bleed = sprite.bleedCompensation;
			bleed*=ratio;
			sprite.bleedCompensation = bleed;
			
			SetColliderScaleWithRatio(ratio);
			
			if(colliderToScale)
			{
				BoxCollider col = new BoxCollider();
				Vector3 newScale;
						
				//this should be done after setSize, parent relationship is broken
				if(ownCollider == null)
				{
					col = gameObject.AddComponent("BoxCollider") as BoxCollider;
					newScale = new Vector3(col.size.x, 50f, col.size.y);
				}
				else
				{
					newScale = new Vector3(ownCollider.size.x, 50f, ownCollider.size.y);
				}
				
					
				//scale background sprite here
				if(transformToScale)
				{	
					transformToScale.DetachChildren();
					transformToScale.localScale = newScale;
					sprite.transform.parent = transformToScale;
					colliderToScale.size = new Vector3(1,1,1);
				}
				else
				{
					colliderToScale.size = newScale;
				}
				
				//destroy only if created in this method
				Destroy(col);
				
			}
			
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
	
	/// <summary>
	/// Needs both a button and a sound id. whenToInvoke comes from the first of UIButton,
	/// UIStateToggleBtn or UIRadioBtn found. A text field plays on commit instead. Other control
	/// types keep the default p_whenToInvoke.
	/// </summary>
	public override void SetInputDelegate(){
		if(buttonBase && invokeSoundId != string.Empty)
		{
			buttonBase.AddInputDelegate(InputDelegate);
			
			//dont totaly agree with this, but is the flaw of the AutoSprite control library
			AutoSpriteControlBase releaseTypeComponent = buttonBase.gameObject.GetComponent<UIButton>();
			
			if(releaseTypeComponent == null)
			{
				releaseTypeComponent = buttonBase.gameObject.GetComponent<UIStateToggleBtn>();
				
				if(releaseTypeComponent == null)
				{
					releaseTypeComponent = buttonBase.gameObject.GetComponent<UIRadioBtn>();
					
					if(releaseTypeComponent == null)
					{
						releaseTypeComponent = buttonBase.gameObject.GetComponent<UITextField>();
						//too lazy to care about dropDown, tabControl and multiLineTextField
						if(releaseTypeComponent == null)
						{
							return;
						}
						
						(releaseTypeComponent as UITextField).AddCommitDelegate(CommitDelegate);
						
					}
					else
					{
						p_whenToInvoke = (releaseTypeComponent as UIRadioBtn).whenToInvoke;
					}
					
				}
				else
				{
					p_whenToInvoke = (releaseTypeComponent as UIStateToggleBtn).whenToInvoke;
				}
			}
			else
			{
				p_whenToInvoke = (releaseTypeComponent as UIButton).whenToInvoke;
			}
		}
	}
	
	protected virtual void InputDelegate(ref POINTER_INFO ptr)
	{
		// Plays only on the event the control itself invokes on.
		if(ptr.evt == p_whenToInvoke )
		{
			PlayInvokeSound();
		}
	}
	
	void CommitDelegate(IKeyFocusable key)
	{
		PlayInvokeSound();
	}
	
	void PlayInvokeSound()
	{
		AudioController.Play(invokeSoundId);
	}
	
	public void Hide_SpriteElement()
	{
		sprite.Hide(true);
	}
	
	public void Show_SpriteElement()
	{	
		sprite.Hide(false);
	}

	/// <summary>
	/// Reaches direct children only, and each child's Hide_SpriteElement hides just its own sprite.
	/// </summary>
	public void Hide_SpriteElementRecursively()
	{
		sprite.Hide(true);
		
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
