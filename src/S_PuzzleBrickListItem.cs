/*
 * Shows one row of the editor's puzzle brick list, with the brick's type, shape and quantity, plus
 * a menu for changing the count. Init activates the row and fills it from a PUZZLEBRICK_INFO.
 * MainPressed makes this row the editor's item to change and toggles the plus/minus menu.
 * PlusPressed and MinusPressed only forward to the editor, which acts on whichever item it holds.
 * While the menu is open, CheckForClickOutside watches clicks and closes the menu or dims the row.
 */
using UnityEngine;
using System.Collections;

public class S_PuzzleBrickListItem : S_Mono {

    public PackedSprite typeSprite;
    public PackedSprite shapeSprite;
    public TextMesh quantityText;
    public GameObject plusMinusMenu;
    public BoxCollider puzzleItemCollider;

    S_LevelEditor levelEditorScript;
    bool mouseOver;
    /// <summary>
    /// Kept so SetOver and SetIdle can switch between the idle shape frame and its hover frame.
    /// </summary>
    int brickShape;

	// Use this for initialization
	void Start () {
        levelEditorScript = S_LevelEditor.instance();

	}

    public void HideAll()
    {
        gameObject.SetActive(false);
    }

    public void Init(PUZZLEBRICK_INFO puzzleBrickInfo)
    {
        gameObject.SetActive(true);
        HidePlusMinusMenu();

        brickShape = puzzleBrickInfo.shape;

        typeSprite.PlayAnim((int)puzzleBrickInfo.type);
        shapeSprite.PlayAnim(brickShape);

        RefreshLabel(puzzleBrickInfo);
    }

    public void RefreshLabel(PUZZLEBRICK_INFO puzzleBrickInfo)
    {
        // Appending an empty string turns the integer quantity into the label's text.
        quantityText.text = puzzleBrickInfo.quantity + "";
    }


    public void DisplayPlusMinusMenu()
    {
        plusMinusMenu.SetActive(true);       
    }

    public void HidePlusMinusMenu()
    {
        plusMinusMenu.SetActive(false);        
    }

    void TogglePlusMinusMenu()
    {
            if(plusMinusMenu.activeSelf)
            {
                HidePlusMinusMenu();
                // Stops CheckForClickOutside along with any other coroutine running on this
                // component.
                StopAllCoroutines();
            }
            else
            {
                DisplayPlusMinusMenu();                
                StartCoroutine(CheckForClickOutside());
                S_LevelEditor.instance().SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
            }
    
    }

    public void PlusPressed()
    {
        levelEditorScript.CurrentPuzzleListItemPlus();
    }

    public void MinusPressed()
    {
        levelEditorScript.CurrentPuzzleListItemMinus();
    }

    public void MainPressed()
    {
        // Ignored while a brick is in hand, so the quantity menu cannot open mid-placement.
        if(S_Brick_Manager.instance().IsBrickInHand() == false)
        {
            levelEditorScript.SetCurrentListItemToChangeQuantity(this);

            TogglePlusMinusMenu();
        }
    }


    public void SetOver()
    {
        // Hover frames sit 7 after the idle frames; shape 2 shows frame 9.
        shapeSprite.PlayAnim(7 + brickShape);

        Color tempColor = typeSprite.color;
        tempColor.a = 1.0f;
        typeSprite.SetColor(tempColor);
    }

    public void SetIdle()
    {
        shapeSprite.PlayAnim(brickShape);

        Color tempColor = typeSprite.color;
        tempColor.a = 0.5f;
        typeSprite.SetColor(tempColor);
    }

    IEnumerator CheckForClickOutside()
    {
        // Runs until the menu is hidden, and TogglePlusMinusMenu also stops it when closing.
        while (plusMinusMenu.activeSelf)
        {
        if (Input.GetMouseButtonDown(0))
        {
            // A left click on nothing, or on a collider whose grandparent has no list item, closes
            // the menu; a click on another row's element outside this menu only dims this row.
            Collider clickedCollider = S_LevelEditor.instance().GetGuiElementColliderFromClick();
            bool selfCollider = false;
                if (clickedCollider == puzzleItemCollider)
                    selfCollider = true;

            //Did not click on any UI-Element or Max-/Min-Calues
            if (clickedCollider == null)
            {
                    if (!selfCollider)
                        SetIdle();
                    
                TogglePlusMinusMenu();
            }
                else if(clickedCollider.transform.parent.parent.gameObject.GetComponent<S_PuzzleBrickListItem>() == null)
                {
                    if (!selfCollider)
                        SetIdle();

                    TogglePlusMinusMenu();
                }
            else if(!selfCollider && clickedCollider.transform.parent != plusMinusMenu.transform)
                {
                    SetIdle();
                }
        }
        else if(Input.GetMouseButtonDown(1))
        {
            // A right click anywhere closes the menu, and the row is dimmed unless the click
            // landed on the row itself.
            Collider clickedCollider = S_LevelEditor.instance().GetGuiElementColliderFromClick();
            bool selfCollider = false;
                if (clickedCollider == puzzleItemCollider)
                    selfCollider = true;

            if(selfCollider == false)
                SetIdle();

            TogglePlusMinusMenu();
        }
        yield return StartCoroutine(WaitForFrame());
        }
    }
}
