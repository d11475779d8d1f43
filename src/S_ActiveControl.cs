/*
 * Recolors a text renderer to follow the pointer state of a sprite control, using a three-state
 * machine that the control's input delegate drives. Start registers the delegate, each pointer
 * event may change the state and apply the matching font color, and OnEnable resets the color to
 * the normal one.
 */
using UnityEngine;

public class S_ActiveControl : MonoBehaviour 
{
	private enum ControlState
	{
		NORMAL,
		OVER,
		ACTIVE
	}
		
	public Color fontColorNormal;
	public Color fontColorOver;
	public Color fontColorActive;
	public Color fontColorDisabled;
	public TextMesh textLabel;
	public Renderer fontRenderer;
	public AutoSpriteControlBase p_control;
	
	ControlState p_currentState;
	
	
	void Start()
	{
		p_control.AddInputDelegate( InputDelegate );
	}
	
	/// <summary>
	/// Only state-changing events are acted on: NORMAL goes to OVER on MOVE; OVER goes back on
	/// MOVE_OFF, or to ACTIVE on PRESS or DRAG; ACTIVE returns to OVER on RELEASE or TAP, or to
	/// NORMAL on RELEASE_OFF.
	/// </summary>
	void InputDelegate(ref POINTER_INFO ptr)
	{
		if(p_currentState == ControlState.NORMAL)
		{
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
			{
				p_currentState = ControlState.OVER;
				ChangeFontToOver();
			}
			return;
		}
		
		if(p_currentState == ControlState.OVER)
		{
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
			{
				p_currentState = ControlState.NORMAL;
				ChangeFontToNormal();
			}
			else if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			{
				p_currentState = ControlState.ACTIVE;
				ChangeFontToActive();
			}

			return;
		}
		
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			p_currentState = ControlState.OVER;
			ChangeFontToOver();
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			p_currentState = ControlState.NORMAL;
			ChangeFontToNormal();
		}
	}
	
	void ChangeFontToNormal()
	{
		// Keeps the material's current alpha so a running fade survives the color change.
		Color temp = fontColorNormal;
		temp.a = fontRenderer.material.color.a;
		fontRenderer.material.color = temp;
	}
	
	void ChangeFontToOver()
	{
		Color temp = fontColorOver;
		temp.a = fontRenderer.material.color.a;
		fontRenderer.material.color = temp;
	}
	
	void ChangeFontToActive()
	{
		Color temp = fontColorActive;
		temp.a = fontRenderer.material.color.a;
		fontRenderer.material.color = temp;
	}
	
	void ChangeFontToDisabled()
	{
		Color temp = fontColorDisabled;
		temp.a = fontRenderer.material.color.a;
		fontRenderer.material.color = temp;
	}

	void OnEnable()
	{
				
		ChangeFontToNormal();
	}

}// class
