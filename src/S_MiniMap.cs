/*
 * Draws a minimap of the level with a highlight frame, static cheese and reel icons, and icons for
 * mice, rats, anima and destroy objects. Clicks and drags become a 0..1 fraction that moves both
 * the highlight and the camera, while SetHighlightPositionFromCameraDrag maps a camera fraction
 * back onto the highlight. Icons are placed by turning a column index into a -1..1 position across
 * the level's array width, and InitMiniMap hides the map for 15-column levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_MiniMap : MonoBehaviour {

	public SpriteManager miniMapSpriteManager;
	public PackedSprite sprite;
	public S_GUI_SpriteElement backgroundSpriteElement;
	public S_GUI_SpriteElement cheeseIcon;
	public S_GUI_SpriteElement reelIcon;
	public S_GUI_SpriteElement highlightSpriteElement;
	public PackedSprite highlightSprite;

	public GameObject mouseIconPrefab;
	public GameObject ratIconPrefab;
	public GameObject animaIconPrefab;
	public GameObject destroyIconPrefab;
    public UIBistateInteractivePanel p_mapPanel;

    /// <summary>
    /// Singleton set in Awake; a second copy destroys only this component.
    /// </summary>
    private static S_MiniMap Instance;


	/// <summary>
	/// allIcons holds every added icon and is what ClearIcons walks; all lists are created in
	/// Awake, so adding or clearing before then hits null lists.
	/// </summary>
	private List<S_GUI_SpriteElement> mouseIcons;
	private List<S_GUI_SpriteElement> ratIcons;
	private List<S_GUI_SpriteElement> animaIcons;
	private List<S_GUI_SpriteElement> destroyIcons;
	private List<S_GUI_SpriteElement> allIcons;

	void Awake(){
		if(Instance == null){
			Instance = this;
		} else {
			Destroy(this);
		}
		ratIcons = new List<S_GUI_SpriteElement>();
		mouseIcons = new List<S_GUI_SpriteElement>();
		animaIcons = new List<S_GUI_SpriteElement>();
		destroyIcons = new List<S_GUI_SpriteElement>();
		allIcons = new List<S_GUI_SpriteElement>();

	}

	public void ClearIcons(){
		// Walks backwards because DeleteIcon removes the current entry from allIcons; entries
		// already destroyed test false and are skipped.
		for(int i = allIcons.Count -1; i >=0 ;i--){
			if(allIcons[i]){
				DeleteIcon(allIcons[i]);
			}
		}
		// Also drops references to icons destroyed by the per-kind delete methods, which leave
		// them in allIcons.
		ratIcons.Clear();
		mouseIcons.Clear();
		animaIcons.Clear();
		destroyIcons.Clear();
		allIcons.Clear();
	}
	void OnMouseEnter(){
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
	}

	void OnMouseExit(){
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);

	}

	void OnMouseDown(){
		OnMiniMapClick();
	}

	/// <summary>
	/// Runs the click handling every frame the button is held, so the highlight follows the
	/// pointer.
	/// </summary>
	void OnMouseDrag(){

		OnMiniMapClick();

	}
	private void OnMiniMapClick(){
		Ray ray = S_GUIManager.instance().guiCamera.ScreenPointToRay( Input.mousePosition );
		RaycastHit hit;
		if(collider.Raycast(ray, out hit, Mathf.Infinity)){
			// Maps hit x from -width/2..width/2 to a 0..1 fraction, rounded to two decimals: width
			// 200 and hit x 50 give (100+50)/200 = 0.75.
			float clickSpot = (float)System.Math.Round((double)(((sprite.width/2) + hit.point.x)/(sprite.width)),2);

			SetHighlightPositionFromMouseDrag(clickSpot);

		}
	}

	public void SetHighlightPositionFromMouseDrag(float clickSpot){

		// Farthest the highlight centre may go in -1..1 units and stay inside the map: map 200,
		// highlight 50 gives 0.75, so clickSpot 0.75 gives xPos 0.5 and local x 50.
		float maxX = 1 - (highlightSprite.width / sprite.width);
		float xPos = Mathf.Clamp(-1 + (2 * clickSpot),-maxX, maxX);

		highlightSprite.transform.localPosition = new Vector3(xPos * sprite.width/2, 0 , -0.1f);
		// Rescales -maxX..maxX to 0..1 for the camera: (0.5+0.75)/1.5 ≈ 0.833.
		float cameraPercent = ((xPos + maxX)/(2 * maxX));

		S_Camera_Drag.instance().MoveCameraTo(cameraPercent);

	}

	public void SetHighlightPositionFromCameraDrag(float cameraPercent){

		// Inverse of the mouse path, scaled by the free width so the frame stays inside: 0.833
		// with widths 200 and 50 gives 0.667*150/2 = 50.
		float xPos =  cameraPercent * 2 - 1;
		highlightSprite.transform.localPosition = new Vector3( xPos * (sprite.width - highlightSprite.width)/2, 0 , -0.1f);

	}

	public IEnumerator InitMiniMap(int arrayWidth){

		// A 15-column level needs no map, so it is hidden.
		if(arrayWidth == 15){
			gameObject.SetActive(false);

		} else {
            // Waits frame by frame until the highlight element has initialised, since its sprite
            // is resized next.
            while (!highlightSpriteElement.IsInititated())
            {
                
                yield return null;
            }
            
			// The highlight covers 15 columns: 30 columns give ratio 0.5, so a 200 wide map gets a
			// 100 wide highlight.
			float desiredWidthRatio = 15.0f/arrayWidth;
			highlightSprite.width = (desiredWidthRatio * sprite.width);
			highlightSprite.Unclip();
			backgroundSpriteElement.SetColliderScale();

			SetReelIcon(S_Reel.instance().GetArrayIndex().x);
			SetCheeseIcon(S_Cheese.instance().GetArrayIndex().x);
			gameObject.SetActive(true);

		}
	}

	public void AdjustBeginPosition(){

		// With the map shown the camera eases to the start and the highlight to the left edge;
		// hidden, the camera eases to the middle.
		if(gameObject.activeInHierarchy){
			StartCoroutine(S_Camera_Drag.instance().MoveCameraSmoothTo(0f, Holoville.HOTween.EaseType.EaseInOutSine, false));
			Instance.SetHighlightPositionFromCameraDrag(0f);
		} else {
			StartCoroutine(S_Camera_Drag.instance().MoveCameraSmoothTo(0.5f, Holoville.HOTween.EaseType.EaseInOutSine, false));
		}
	}
    /// <summary>
    /// Parents the icon to the minimap, borrows the cheese icon's parent sprite, registers it with
    /// the sprite manager and sends SetIcon to the tracked object so it can keep the icon, which
    /// starts at alpha 0.
    /// </summary>
    private S_GUI_SpriteElement AddIcon(GameObject iconPrefab, GameObject iconGameObject)
    {
        GameObject icon = GameObject.Instantiate(iconPrefab) as GameObject;
        Transform t = icon.transform;
        t.parent = transform;
        t.localPosition = new Vector3(0, 0, 10f);
        S_GUI_SpriteElement iconElement = icon.GetComponent<S_GUI_SpriteElement>();
        
        iconElement.parentSprite = cheeseIcon.parentSprite;

        iconElement.InitSpriteElement();
        miniMapSpriteManager.AddSprite(iconElement.sprite);
        iconElement.sprite.managed = true;
        icon.renderer.enabled = true;
        iconGameObject.SendMessage("SetIcon" , iconElement);
        
        var color = iconElement.sprite.color;
        color.a = 0;
        iconElement.sprite.SetColor(color);

        return iconElement;
    }

	public void AddMouseIcon(GameObject mouseGameObject){

	    S_GUI_SpriteElement newMouseIcon = this.AddIcon(mouseIconPrefab, mouseGameObject);
        allIcons.Add(newMouseIcon);
        mouseIcons.Add(newMouseIcon);
	}

	public void AddRatIcon(GameObject ratGameObject){
        S_GUI_SpriteElement ratIcon = AddIcon(ratIconPrefab, ratGameObject);
        allIcons.Add(ratIcon);
        ratIcons.Add(ratIcon);
    }

	public void AddAnimaIcon(GameObject animaGameObject){
        S_GUI_SpriteElement animaIcon = AddIcon(animaIconPrefab, animaGameObject);
        allIcons.Add(animaIcon);
        animaIcons.Add(animaIcon);
    }

	public void AddDestroyIcon(GameObject destroyGameObject){

        S_GUI_SpriteElement destroyIcon = AddIcon(destroyIconPrefab, destroyGameObject);
        allIcons.Add(destroyIcon);
        destroyIcons.Add(destroyIcon);

    }

	public void SetIcon(float xIndex, S_GUI_SpriteElement icon){
		if(icon)
			SetIconPosition(xIndex, icon, false);
	}

	public void ChangeMouseIconDirection(S_GUI_SpriteElement mouseIcon, int direction){

		if(mouseIcon){
			// Negative direction mirrors the icon horizontally; zero or positive restores normal
			// scale.
			if(direction < 0 ){
				mouseIcon.elementTransform.localScale = new Vector3(-1,1,1);
			} else {
				mouseIcon.elementTransform.localScale = new Vector3(1,1,1);
				
			}
		}

	}

	public void SetCheeseIcon(float xIndex){
		SetIconPosition(xIndex, cheeseIcon, true);

	}
	public void SetReelIcon(float xIndex){

		SetIconPosition(xIndex, reelIcon, true);

	}

	/// <summary>
	/// addHalf centres on the column: width 30, index 14 gives 14.5/30 ≈ 0.483, so xPosition ≈
	/// -0.033.
	/// </summary>
	private void SetIconPosition(float xIndex, S_GUI_SpriteElement icon, bool addHalf){

		float position = 0;
		if(addHalf){
			position = 0.5f;
		}
		float percent = (xIndex + position)/S_Brick_Manager.instance().GetArrayWidth();
		icon.xPosition = -1f + (2* percent);
		icon.SetPosition();

	}

	public bool IsActive(){
		return gameObject.activeInHierarchy;
	}

	public static S_MiniMap instance(){

		return Instance;
	}
	public void DeleteMouseIcon(S_GUI_SpriteElement icon){


		if(icon){
            miniMapSpriteManager.RemoveSprite(icon.sprite);
            mouseIcons.Remove(icon);
            GameObject.Destroy(icon.gameObject);
        }
	}
	public void DeleteAnimaIcon(S_GUI_SpriteElement icon){
		if(icon){
            miniMapSpriteManager.RemoveSprite(icon.sprite);
            animaIcons.Remove(icon);
            GameObject.Destroy(icon.gameObject);
        }
	}
	public void DeleteDestroyIcon(S_GUI_SpriteElement icon){
		if(icon){
            miniMapSpriteManager.RemoveSprite(icon.sprite);
            destroyIcons.Remove(icon);
            GameObject.Destroy(icon.gameObject);
        }
	}
	/// <summary>
	/// Removes the icon from the first kind list holding it and from allIcons before destroying it.
	/// </summary>
	public void DeleteIcon(S_GUI_SpriteElement icon){
		if(icon){
            miniMapSpriteManager.RemoveSprite(icon.sprite);
            if (mouseIcons.Contains(icon))
            {
                mouseIcons.Remove(icon);
            } else
            if (ratIcons.Contains(icon))
            {
                ratIcons.Remove(icon);
            } else
            if (animaIcons.Contains(icon))
            {
                animaIcons.Remove(icon);
            } else if (destroyIcons.Contains(icon))
            {
                destroyIcons.Remove(icon);
            }
            allIcons.Remove(icon);
            GameObject.Destroy(icon.gameObject);
        }
	}
}
