/*
 * Shows a hover tooltip for a control: an input delegate on the control turns pointer moves into a
 * delayed show and pointer exits into an immediate hide. Display goes to an assigned
 * S_TooltipStatic when there is one, otherwise to the shared S_TooltipManager. A slider instance
 * waits for its knob, copies its settings onto a new tooltip there and destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class S_Tooltip : S_Mono
{
	public S_Tooltip.TooltipAlignment alignment;

	public Vector2 margin;

	[SerializeField]
	protected AutoSpriteControlBase thisControlScript;

	public S_GUI_Element parentSprite;

	public Camera renderingCamera;

	public S_GUI_Element tooltipAnchor;

	public S_TooltipStatic tooltipStatic;

	protected bool showThisTooltip;

	[SerializeField]
	protected string p_tooltipText;

	[SerializeField]
	protected bool p_useLocals;

	public string m_localsKey;

	public bool isSlider;

	[SerializeField]
	protected float p_timeToShow = 0.25f;

	protected bool visible;

	public enum TooltipAlignment
	{
		TOP,
		BOTTOM,
		LEFT,
		RIGHT,
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
		MIDDLE
	}

	private void Start()
	{
		this.SetInputDelegate();
	}

	protected override void OnEnable()
	{
		this.showThisTooltip = true;
		if (this.isSlider)
		{
			base.StartCoroutine(this.SetKnobTooltip());
		}
	}

	public void SetInputDelegate()
	{
		if (this.thisControlScript != null)
		{
			this.thisControlScript.AddInputDelegate(this.InputDelegate);
		}
	}

	/// <summary>
	/// MOVE opens the tooltip, MOVE_OFF and RELEASE_OFF close it, and other events are ignored.
	/// </summary>
	private void InputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			this.PointerEnter();
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			this.PointerExit();
		}
	}

	private IEnumerator SetKnobTooltip()
	{
		UIScrollKnob knobScript = base.gameObject.GetComponent<UISlider>().GetKnob();
		// The knob may not exist yet, so this polls one frame at a time until the slider returns
		// it.
		while (knobScript == null)
		{
			yield return base.StartCoroutine(this.WaitForFrame());
			knobScript = base.gameObject.GetComponent<UISlider>().GetKnob();
		}
		GameObject scrollKnobObject = knobScript.gameObject;
		S_Tooltip scrollKnobTooltipScript = scrollKnobObject.AddComponent<S_Tooltip>();
		scrollKnobTooltipScript.isSlider = false;
		if (this.tooltipStatic != null)
		{
			scrollKnobTooltipScript.tooltipStatic = this.tooltipStatic;
		}
		scrollKnobTooltipScript.alignment = this.alignment;
		// The knob copy always reads its text from m_localsKey and listens on this tooltip's
		// control script.
		scrollKnobTooltipScript.p_useLocals = true;
		scrollKnobTooltipScript.m_localsKey = this.m_localsKey;
		scrollKnobTooltipScript.thisControlScript = this.thisControlScript;
		scrollKnobTooltipScript.SetInputDelegate();
		UnityEngine.Object.Destroy(this);
		yield break;
	}

	protected override void OnDisable()
	{
		this.showThisTooltip = false;
		this.Hide();
	}

	protected virtual void PointerEnter()
	{
		S_TooltipManager.instance().tooltipRenderer.transform.localScale = new Vector3(1f, 1f, 1f);
		// visible blocks a new delayed show once the tooltip is up; showThisTooltip is false while
		// the component is disabled.
		if (this.showThisTooltip && !this.visible)
		{
			base.StartCoroutine(this.WaitForTooltip());
		}
	}

	public void Hide()
	{
		if (this.tooltipStatic)
		{
			this.tooltipStatic.Hide();
		}
		else if (S_TooltipManager.instance())
		{
			S_TooltipManager.instance().HideTooltip();
		}
	}

	protected virtual void PointerExit()
	{
		S_TooltipManager.instance().tooltipTextMesh.textMesh.text = string.Empty;
		// Unity's overloaded null check is false once this component is destroyed, and then only
		// the manager text is cleared.
		if (this != null)
		{
			// Stopping coroutines cancels a show that is still waiting out p_timeToShow.
			base.StopAllCoroutines();
			this.Hide();
			this.visible = false;
		}
	}

	protected virtual IEnumerator WaitForTooltip()
	{
		yield return base.StartCoroutine(this.WaitForTime(this.p_timeToShow));
		if (this.tooltipStatic)
		{
			this.tooltipStatic.Show(this.GetTooltipText());
		}
		else
		{
			S_TooltipManager.instance().ShowTooltip(this);
		}
		this.visible = true;
		yield break;
	}

	public S_GUI_Element GetParentSprite()
	{
		return this.parentSprite;
	}

	public Vector2 GetScaledMargin()
	{
		// The margin is multiplied by the GUI manager's ratio; ShowTooltip adds the result
		// straight to its screen offsets.
		return this.margin * S_GUIManager.instance().ratio;
	}

	public void SetTooltipText(string _tooltipText)
	{
		// With locals on, the argument is ignored and the text comes from m_localsKey.
		if (!this.p_useLocals)
		{
			this.p_tooltipText = _tooltipText;
		}
		else
		{
			this.p_tooltipText = S_Locals.instance.GetCurrentLanguageString(this.m_localsKey);
		}
		// A tooltip already on screen gets its manager label rewritten straight away.
		if (this.visible)
		{
			if (!this.p_useLocals)
			{
				S_TooltipManager.instance().tooltipTextMesh.textMesh.text = this.p_tooltipText;
			}
			else
			{
				S_TooltipManager.instance().tooltipTextMesh.textMesh.text = S_Locals.instance.GetCurrentLanguageString(this.m_localsKey);
			}
		}
	}

	public void SetTooltipAbsoluteText(string text)
	{
		this.p_tooltipText = text;
	}

	public string GetTooltipText()
	{
		if (this.p_useLocals)
		{
			return S_Locals.instance.GetCurrentLanguageString(this.m_localsKey);
		}
		return this.p_tooltipText;
	}

	public void SetRenderingCamera(Camera renderingCam)
	{
		this.renderingCamera = renderingCam;
	}

	public bool IsVisible()
	{
		return this.visible;
	}
}
