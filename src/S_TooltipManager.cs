using System;
using UnityEngine;

public class S_TooltipManager : S_Mono
{
	public UIBistateInteractivePanel tooltipPanel;

	public Renderer tooltipRenderer;

	public Renderer tooltipLabelRenderer;

	public S_GUI_SpriteElement tooltipSprite;

	public S_GUI_TextMeshElement tooltipTextMesh;

	private static S_TooltipManager Instance;

	public S_GUI_SpriteElement[] tooltipCorners;

	public S_GUI_SpriteElement[] tooltipEdges;

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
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

	public void UpdateTooltipSize(float marigin)
	{
		Vector3 size = this.tooltipLabelRenderer.bounds.size;
		this.tooltipSprite.sprite.width = size.x + marigin;
		this.tooltipSprite.sprite.height = size.y + marigin;
		this.UpdateCorners();
		this.UpdateEdges();
		this.tooltipSprite.sprite.UpdateCamera();
	}

	public void UpdateEdges()
	{
		foreach (S_GUI_SpriteElement element in this.tooltipEdges)
		{
			element.SetPosition();
			int num = (int)element.transform.localEulerAngles.z;
			float width = num != 0 ? this.tooltipSprite.sprite.height : this.tooltipSprite.sprite.width;
			element.sprite.width = width;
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
		Vector2 vector = Vector2.zero;
		Bounds bounds = tooltip.collider.bounds;
		if (tooltip.renderer)
		{
			bounds = tooltip.renderer.bounds;
		}
		else
		{
			bounds = tooltip.collider.bounds;
		}
		Vector3 vector2 = Vector3.zero;
		switch (tooltip.alignment)
		{
		case S_Tooltip.TooltipAlignment.TOP:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.MIDDLE:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		}
		Vector3 b = Vector3.zero;
		Vector3 position = Vector3.zero;
		if (tooltip.renderingCamera && !tooltip.renderingCamera.Equals(S_GUIManager.instance().guiCamera))
		{
			b = tooltip.renderingCamera.WorldToViewportPoint(vector2);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(b);
		}
		else if (tooltip.parentSprite)
		{
			position = S_GUIManager.instance().guiCamera.WorldToScreenPoint(vector2);
		}
		else
		{
			b = Camera.main.WorldToViewportPoint(vector2);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(b);
		}
		vector += new Vector2(position.x, position.y);
		float x = vector.x / (float)Screen.width * 2f - 1f;
		float y = vector.y / (float)Screen.height * 2f - 1f;
		this.tooltipSprite.ResetPosition(x, y);
		this.ShowTooltip(true);
	}

	public void ShowTooltipTextOnGUIElement(S_GUI_Element guiElement, S_Tooltip tooltip)
	{
		this.tooltipTextMesh.textMesh.text = tooltip.GetTooltipText();
		this.UpdateTooltipSize(40f);
		Vector2 vector = Vector2.zero;
		Bounds bounds = guiElement.collider.bounds;
		Vector3 vector2 = Vector3.zero;
		switch (tooltip.alignment)
		{
		case S_Tooltip.TooltipAlignment.TOP:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.TOP_RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_LEFT:
			vector.x = -this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.BOTTOM_RIGHT:
			vector.x = this.tooltipSprite.sprite.width / 2f + tooltip.GetScaledMargin().x;
			vector.y = -this.tooltipSprite.sprite.height / 2f + tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
			break;
		case S_Tooltip.TooltipAlignment.MIDDLE:
			vector.x = tooltip.GetScaledMargin().x;
			vector.y = tooltip.GetScaledMargin().y;
			vector2 = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			break;
		}
		Vector3 b = Vector3.zero;
		Vector3 position = Vector3.zero;
		if (tooltip.renderingCamera && !tooltip.renderingCamera.Equals(S_GUIManager.instance().guiCamera))
		{
			b = tooltip.renderingCamera.WorldToViewportPoint(vector2);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(b);
		}
		else if (tooltip.parentSprite)
		{
			position = S_GUIManager.instance().guiCamera.WorldToScreenPoint(vector2);
		}
		else
		{
			b = Camera.main.WorldToViewportPoint(vector2);
			position = S_GUIManager.instance().guiCamera.ViewportToScreenPoint(b);
		}
		vector += new Vector2(position.x, position.y);
		float x = vector.x / (float)Screen.width * 2f - 1f;
		float y = vector.y / (float)Screen.height * 2f - 1f;
		this.tooltipSprite.ResetPosition(x, y);
		this.ShowTooltip(false);
	}

	public void ShowTooltipInLabel(TextMesh labelToShowIn, S_Tooltip tooltip)
	{
		labelToShowIn.text = tooltip.GetTooltipText();
	}

	public void HideTooltip()
	{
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
		if (S_Settings.Instance.GetTooltipsDisabled())
		{
			return;
		}
		this.tooltipLabelRenderer.enabled = true;
		if (showBackground)
		{
			this.tooltipRenderer.enabled = true;
		}
	}
}
