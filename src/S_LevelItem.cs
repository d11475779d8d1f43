/*
 * Drives one entry in the custom-levels list. Init fills both name labels and the preview texture,
 * and a press hands this item to the menu. ItemSnapped and ItemUnsnapped switch the entry between
 * a large 870x550 preview layout and a small 300x220 one. Each switch resizes the sprites, swaps
 * which name label renders, hides or shows the overlay and changes the preview shader. snapped
 * records which switch ran last.
 */
using UnityEngine;

public class S_LevelItem : MonoBehaviour
{
	public TextMesh				levelNameTextMeshUnsnapped;
	public S_GUI_TextMeshElement
		textMeshScriptUnsnapped;
	public TextMesh				levelNameTextMeshSnapped;
	public S_GUI_TextMeshElement
		textMeshScriptSnapped;
	public Shader				snappedShader;
	public Shader				unsnappedShader;
	
	public S_GUI_SpriteElement	bgElement;
	public S_GUI_SpriteElement	overlayElement;
	
	public Renderer				previewRenderer;
	public S_GUI_SpriteElement_Simple
		previewSprite_simple;
	public S_GUI_SpriteElement	previewSprite_packed;
	
	
	/// <summary>
	/// Menu that receives presses; it is set only by Init, so LevelButtonPressed needs Init to have
	/// run first.
	/// </summary>
	protected S_CustomLevelsMenu menuScript;
	
	protected string			levelName;
	
	protected bool snapped = false;
	
	
	// Use this for initialization
	public void Init(string levelName, S_CustomLevelsMenu menuScript)
	{
		this.levelName = levelName;
		this.menuScript = menuScript;
		this.levelNameTextMeshSnapped.text = levelName;
		this.levelNameTextMeshUnsnapped.text = levelName;
		// The preview is looked up from the bare level name, not from the prefixed GetFileName
		// form.
		this.previewRenderer.material.mainTexture = 
			S_MclFileCreator.GetImageFromLevelName( levelName );
	}
	
	public void LevelButtonPressed()
	{
		this.menuScript.LevelButtonPressed( this );
	}
	
	public string GetFileName()
	{
		// For example, level name "forest" gives "level_forest".
		return "level_" + this.levelName;
	}
	
	public string GetLevelName()
	{
		return this.levelName;
	}
	
	public void ItemSnapped()
	{
		int basicSnappedWidth = 870;
		int basicSnappedHeight = 550;
		
		
		// The background stays slightly larger than the preview to leave a border: 870 * 1.02 =
		// 887.4 wide and 550 * 1.035 = 569.25 high.
		this.bgElement.basicWidth = basicSnappedWidth * 1.02f;
		this.bgElement.basicHeight = basicSnappedHeight * 1.035f;
		
		// Unity object truthiness picks the packed sprite when it is assigned and otherwise the
		// simple one, so at least one of the two must be set in the inspector.
		if ( this.previewSprite_packed )
		{
			
			this.previewSprite_packed.basicWidth = basicSnappedWidth;
			this.previewSprite_packed.basicHeight = basicSnappedHeight;
			// The large preview is shifted left by 0.2; the unsnapped layout puts it back at 0.
			this.previewSprite_packed.xPosition = -0.2f;
			
			this.previewSprite_packed.SetPosition();
			this.previewSprite_packed.SetScale();
			
			
		}
		else
		{
			
			
			this.previewSprite_simple.basicWidth = basicSnappedWidth;
			this.previewSprite_simple.basicHeight = basicSnappedHeight;
			this.previewSprite_simple.xPosition = -0.2f;
			
			this.previewSprite_simple.SetPosition();
			this.previewSprite_simple.SetScale();
			
		}
		
		
		// Both labels are repositioned on every switch, whichever one is about to render.
		this.textMeshScriptSnapped.SetPosition();
		this.textMeshScriptUnsnapped.SetPosition();
		
		
		this.levelNameTextMeshUnsnapped.renderer.enabled = false;
		this.levelNameTextMeshSnapped.renderer.enabled = true;
		
		
		this.bgElement.SetScale();
		
		// The overlay is only hidden here; its size is set only in the unsnapped path, before it
		// is shown again.
		this.overlayElement.renderer.enabled = false;
		this.previewRenderer.material.shader = this.snappedShader;
		
		this.snapped = true;
	}
	
	public void ItemUnsnapped()
	{
		int basicUnsnappedWidth = 300;
		int basicUnsnappedHeight = 220;
		
		this.overlayElement.basicWidth = basicUnsnappedWidth;
		this.overlayElement.basicHeight = basicUnsnappedHeight;
		// Same border ratios as the snapped layout: 300 * 1.02 = 306 and 220 * 1.035 = 227.7.
		this.bgElement.basicWidth = basicUnsnappedWidth * 1.02f;
		this.bgElement.basicHeight = basicUnsnappedHeight * 1.035f;
		
		
		if ( this.previewSprite_packed )
		{
			
			this.previewSprite_packed.basicWidth = basicUnsnappedWidth;
			this.previewSprite_packed.basicHeight = basicUnsnappedHeight;
			this.previewSprite_packed.xPosition = 0.0f;
			
			this.previewSprite_packed.SetPosition();
			this.previewSprite_packed.SetScale();
			
			
		}
		else
		{
			
			
			this.previewSprite_simple.basicWidth = basicUnsnappedWidth;
			this.previewSprite_simple.basicHeight = basicUnsnappedHeight;
			this.previewSprite_simple.xPosition = 0.0f;
			
			this.previewSprite_simple.SetPosition();
			this.previewSprite_simple.SetScale();
			
		}
		
		
		
		
		this.textMeshScriptSnapped.SetPosition();
		this.textMeshScriptUnsnapped.SetPosition();
		
		
		this.levelNameTextMeshUnsnapped.renderer.enabled = true;
		this.levelNameTextMeshSnapped.renderer.enabled = false;
		
		
		this.bgElement.SetScale();
		
		this.overlayElement.renderer.enabled = true;
		this.overlayElement.SetScale();
		this.previewRenderer.material.shader = this.unsnappedShader;
		
		this.snapped = false;
	}
}
