/*
 * Slider element that also scales the knob size and edge stop, and plays toggle sounds on press
 * and release.
 */
using UnityEngine;

public class S_GUI_Slider : S_GUI_SpriteElement
{
	public float knobWidth;
	public float knobHeight;
	public UISlider slider;
	public float stopKnobFromEdge;
	
	public override void SetScale(float ratio)
	{
		base.SetScale(ratio);
		
		slider.knobSize.x = knobWidth * ratio;
		slider.knobSize.y = knobHeight * ratio;
		slider.stopKnobFromEdge = stopKnobFromEdge *ratio;
		
		//scale knob
		if(slider.GetKnob())
		{
			slider.GetKnob().SetSize(knobWidth * ratio, knobHeight * ratio);
		}
	}
	
	/// <summary>
	/// Registers the sound delegate for any button base, skipping the sound-id check and
	/// control-type lookup that S_GUI_SpriteElement does.
	/// </summary>
	public override void SetInputDelegate()
	{
		if(buttonBase != null)
		{
			buttonBase.AddInputDelegate(InputDelegate);
		}
	}
	
	protected override void InputDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioController.Play("ToggleOff");
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			AudioController.Play("ToggleOn");
		}
	}

}//class
