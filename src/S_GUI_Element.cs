using UnityEngine;

/// <summary>
/// Base for GUI pieces that scale and place themselves from the screen size, then pass
/// initialisation to their children.
/// </summary>
public class S_GUI_Element : MonoBehaviour
{
	public enum GUIScaleType
	{
		SCALE_BY_WIDTH,
		SCALE_BY_HEIGHT,
		SCALE_BY_BOTH,
		NOT_SCALE,
	};
	
	public Transform elementTransform;
	public float xPosition;
	public float yPosition;
	//set to true is you want to do this programaticaly
	public bool dontSetPosition;
	public S_GUI_Element.GUIScaleType scaleType;
	public bool setLocal;
	public bool hideAtStart;
	
	//use parent sprite as a target for setting local pos instead of the element transform
	//that could be used if you plan to resize final part of the hierarchy
	public SpriteRoot parentSprite;
	
	public bool sendAdditionalSetup;
	public string additionalSetup;
	
	int layer;
	//we dont need the GUI sprites to be visible while the main menu is beeing constructed
	//so we set their layer to something else temporarily and then reset it after everything for that object is constructed
	//usualy accompanied by p_initiated
	
	Transform curChild;
	bool p_initiated;
	
	/// <summary>
	/// With parentSprite set, this object is initialised only by the message its parent sends.
	/// </summary>
	public void Start()
	{	
		//save layer and switch to initiation layer
		layer = gameObject.layer;
		// Layer 15 is held only while InitSpriteElement runs.
		gameObject.layer = 15;
		
		if(parentSprite == null)
		{
			InitSpriteElement();	
		}
		
		//restore layer
		gameObject.layer = layer;
	}
	
	public void InitSpriteElement()
	{		
		// NOT_SCALE calls no SetScale overload.
		if(scaleType == GUIScaleType.SCALE_BY_WIDTH )
		{
			SetScale(S_GUIManager.instance().widthRatio);
		}
		else if( scaleType == GUIScaleType.SCALE_BY_HEIGHT )
		{
			SetScale(S_GUIManager.instance().heightRatio);
		}
		else if( scaleType == GUIScaleType.SCALE_BY_BOTH )
		{
			//force the method to define the scale by its own
			SetScale();
		}

		SetPosition();
		SetInputDelegate();
		
		// Direct children only; each child's own InitSpriteElement carries it further down.
		foreach(Transform child in elementTransform)
		{
			//call this method for all scripts attached to children
			child.SendMessage("InitSpriteElement", S_GUIManager.instance().ratio, SendMessageOptions.DontRequireReceiver);
		}
		
		if(sendAdditionalSetup) 
		{
			// additionalSetup is a method name sent to this object and its ancestors.
			gameObject.SendMessageUpwards(additionalSetup, SendMessageOptions.DontRequireReceiver);
		}
		
		// Set last, so IsInititated stays false until the children have been messaged.
		p_initiated = true;
	}

	public virtual void SetScale(float ratio)
	{
	}
	
	public virtual void SetScale()
	{
		
	}
	
	public virtual void SetInputDelegate()
	{
		//do nothing
	}
	
	public virtual void SetRenderCamera(Camera renderCamera)
	{
		//do nothing
	}
	
	public void SetPosition()
	{
		if(!dontSetPosition)
		{
			if(setLocal)
			{
				SetLocalPosition();
			}
			else
			{
				SetAbsolutePosition();
			}
		}
	}
	
	public void ResetPosition(float new_xPosition, float new_yPosition)
	{
		xPosition = new_xPosition;
		yPosition = new_yPosition;
		
		SetPosition();
	}
	
	/// <summary>
	/// Positions are fractions of half the screen: xPosition 1 on a 1920-wide screen gives x 960. z
	/// is kept.
	/// </summary>
	void SetAbsolutePosition()
	{
		Vector3 absolutePos = new Vector3(Screen.width/2f * xPosition,
											Screen.height/2f * yPosition,
											elementTransform.position.z);
		
		elementTransform.position = absolutePos;
	}
	
	/// <summary>
	/// With parentSprite, the fractions are of half the parent sprite's size instead of the screen.
	/// </summary>
	void SetLocalPosition()
	{
		Vector3 localPosition;
		if(parentSprite)
		{		
			localPosition = new Vector3(parentSprite.width/2 * xPosition,
										parentSprite.height/2 * yPosition,
										elementTransform.localPosition.z);
	
			elementTransform.localPosition = localPosition;
		}
		else
		{
			localPosition = new Vector3(Screen.width/2f * xPosition,
										Screen.height/2f * yPosition,
										elementTransform.localPosition.z);
	
			elementTransform.localPosition = localPosition;
		}
		
	}

	/// <summary>
	/// Always ends with a fresh BoxCollider; an existing collider is destroyed first.
	/// </summary>
	public virtual void RescaleCollider()
	{
		if(gameObject.collider)
		{
			Destroy(gameObject.collider);
			gameObject.AddComponent<BoxCollider>();
		}
		else
		{
			gameObject.AddComponent<BoxCollider>();
		}
	}

	public void ResetPosition_Vec(Vector2 positionVector)
	{
		xPosition = positionVector.x;
		yPosition = positionVector.y;
		
		SetPosition();
	}
	
	public bool IsInititated()
	{
		return p_initiated;
	}
	
}// class
