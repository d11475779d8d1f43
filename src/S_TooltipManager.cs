/*
 * Holds the one shared tooltip display, a background sprite with corner and edge pieces plus a
 * text label, and keeps it across scene loads. Callers write the text, UpdateTooltipSize fits the
 * background to the label and moves the corners and edges, and the show methods then anchor the
 * display to a target and turn the renderers on. Positioning works in screen pixels: an anchor
 * point on the target's bounds is projected through one of three cameras, an alignment offset is
 * added, and the total becomes -1..1 values for the sprite. The settings flag can veto showing,
 * though the text and placement are still updated.
 */
using System;
using UnityEngine;

public class S_TooltipManager : S_Mono
{
	public UIBistateInteractivePanel tooltipPanel;

	public Renderer tooltipRenderer;

	public Renderer tooltipLabelRenderer;

	public S_GUI_SpriteElement tooltipSprite;

	public S_GUI_TextMeshElement tooltipTextMesh;

	/// <summary>
	/// Singleton reference set by the first manager to wake; instance() returns it, or null before
	/// any manager has woken.
	/// </summary>
	private static S_TooltipManager Instance;

	public S_GUI_SpriteElement[] tooltipCorners;

	public S_GUI_SpriteElement[] tooltipEdges;

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// DontDestroyOnLoad runs first, so a second manager arriving with a later scene is
		// destroyed and the first one, kept across loads, stays in charge.
		if (S_TooltipManager.Instance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			S_TooltipManager.Instance = this;
			this.HideTooltip();
		}
	}

	public void UpdateTooltipSize(float margin)
	{
		// Background size is the label bounds plus the margin on each axis; a 3 x 1 label with
		// margin 40 gives 43 x 41.
		Vector3 size = this.tooltipLabelRenderer.bounds.size;
		this.tooltipSprite.sprite.width = size.x + margin;
		this.tooltipSprite.sprite.height = size.y + margin;
		this.UpdateCorners();
		this.UpdateEdges();
		this.tooltipSprite.sprite.UpdateCamera();
	}

	public void UpdateEdges()
	{
		foreach (S_GUI_SpriteElement element in this.tooltipEdges)
		{
			element.SetPosition();
			int angle = (int)element.transform.localEulerAngles.z;
			// Any nonzero z rotation marks a vertical edge that spans the height, and unrotated
			// edges span the width; with a 3 x 1 background, a 90-degree edge gets width 1 and a
			// flat one gets width 3.
			element.sprite.width = angle != 0 ? this.tooltipSprite.sprite.height : this.tooltipSprite.sprite.width;
			element.sprite.UpdateCamera();
		}
	}

	public void UpdateCorners()
	{
		foreach (S_GUI_SpriteElement tooltipCorner in this.tooltipCorners)
		{
			tooltipCorner.SetPosition();
		}
	}

	public static S_TooltipManager instance()
	{
		return S_TooltipManager.Instance;
	}

	public void ShowTooltip(S_Tooltip tooltip)
	{
		this.tooltipTextMesh.textMesh.text = tooltip.GetTooltipText();
		this.UpdateTooltipSize(0f);
		Vector2 tooltipPosition = Vector2.zero;
		// The renderer bounds win when the tooltip has a renderer, and the collider bounds are the
		// fallback.
		Bounds bounds = tooltip.collider.bounds;
		if (tooltip.renderer)
		{
			bounds = tooltip.renderer.bounds;
		}
		else
		{
			bounds = tooltip.collider.bounds;
		}
		Vector3 anchorPoint = Vector3.zero;
		// Each case sets an offset of half the background size plus the scaled margin, and an
		// anchor on the target's bounds. The diagonal cases anchor at the side's midpoint and get
		// their vertical shift only from the offset; MIDDLE anchors at the bottom centre and moves
		// by the margin alone.
		switch (tooltip.alignment)
		{
		case S_Tooltip.TooltipAlignment.TOP:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.MIDDLE:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		}
		Vector3 viewportPoint = Vector3.zero;
		Vector3 position = Vector3.zero;
		// A separate rendering camera projects the anchor to viewport space and the GUI camera
		// maps that to its screen; a tooltip with a parent sprite is already in GUI space;
		// anything else is projected through the main camera.
		if (tooltip.renderingCamera && !tooltip.renderingCamera.Equals(S_GUIManager.instance().guiCamera))
		{
			viewportPoint = tooltip.renderingCamera.WorldToViewportPoint(anchorPoint);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(viewportPoint);
		}
		else if (tooltip.parentSprite)
		{
			position = S_GUIManager.instance().guiCamera.WorldToScreenPoint(anchorPoint);
		}
		else
		{
			viewportPoint = Camera.main.WorldToViewportPoint(anchorPoint);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(viewportPoint);
		}
		tooltipPosition += new Vector2(position.x, position.y);
		// Pixels to -1..1: on a 1920-wide screen, x = 1440 gives 1440 / 1920 * 2 - 1 = 0.5.
		float x = tooltipPosition.x / (float)Screen.width * 2f - 1f;
		float y = tooltipPosition.y / (float)Screen.height * 2f - 1f;
		this.tooltipSprite.ResetPosition(x, y);
		this.ShowTooltip(true);
	}

	/// <summary>
	/// Same placement as ShowTooltip, but anchored to the given element's collider, with 40 added
	/// to the background size and only the label shown.
	/// </summary>
	public void ShowTooltipTextOnGUIElement(S_GUI_Element guiElement, S_Tooltip tooltip)
	{
		this.tooltipTextMesh.textMesh.text = tooltip.GetTooltipText();
		this.UpdateTooltipSize(40f);
		Vector2 tooltipPosition = Vector2.zero;
		Bounds bounds = guiElement.collider.bounds;
		Vector3 anchorPoint = Vector3.zero;
		switch (tooltip.alignment)
		{
		case S_Tooltip.TooltipAlignment.TOP:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_LEFT:
			tooltipPosition.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_RIGHT:
			tooltipPosition.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			tooltipPosition.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.MIDDLE:
			tooltipPosition.x = tooltip.GetScaledMargin().x;
			tooltipPosition.y = tooltip.GetScaledMargin().y;
			anchorPoint = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		}
		Vector3 viewportPoint = Vector3.zero;
		Vector3 position = Vector3.zero;
		if (tooltip.renderingCamera && !tooltip.renderingCamera.Equals(S_GUIManager.instance().guiCamera))
		{
			viewportPoint = tooltip.renderingCamera.WorldToViewportPoint(anchorPoint);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(viewportPoint);
		}
		else if (tooltip.parentSprite)
		{
			position = S_GUIManager.instance().guiCamera.WorldToScreenPoint(anchorPoint);
		}
		else
		{
			viewportPoint = Camera.main.WorldToViewportPoint(anchorPoint);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(viewportPoint);
		}
		tooltipPosition += new Vector2(position.x, position.y);
		float x = tooltipPosition.x / (float)Screen.width * 2f - 1f;
		float y = tooltipPosition.y / (float)Screen.height * 2f - 1f;
		this.tooltipSprite.ResetPosition(x, y);
		this.ShowTooltip(false);
	}

	/// <summary>
	/// Writes the text into the caller's label only and leaves the shared tooltip display
	/// untouched.
	/// </summary>
	public void ShowTooltipInLabel(TextMesh labelToShowIn, S_Tooltip tooltip)
	{
		labelToShowIn.text = tooltip.GetTooltipText();
	}

	public void HideTooltip()
	{
		// Each renderer is checked first, so a manager missing one can still hide the other.
		if (this.tooltipRenderer)
		{
			this.tooltipRenderer.enabled = false;
		}
		if (this.tooltipLabelRenderer)
		{
			this.tooltipLabelRenderer.enabled = false;
		}
	}

	public void ShowTooltip(bool showBackground = true)
	{
		// With tooltips disabled in settings nothing is switched on, though callers have already
		// written the text and moved the sprite.
		if (S_Settings.Instance.GetTooltipsDisabled())
		{
			return;
		}
		this.tooltipLabelRenderer.enabled = true;
		// false leaves the background in whatever state it was in, so only the label is turned on
		// here.
		if (showBackground)
		{
			this.tooltipRenderer.enabled = true;
		}
	}
}
