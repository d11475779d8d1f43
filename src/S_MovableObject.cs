/*
 * Places an editor object on the brick manager's grid and lets the user carry it with the mouse.
 * PickUp marks the object selected and registers it as the level editor's current movable object.
 * It also switches the editor to MOVE, sets the tile ghost to this object's type and starts
 * FollowMouse. Each frame, FollowMouse turns the cursor into an array index and passes it to the
 * overridable MoveToIndex. A left click off the GUI removes the object if any covered cell is out
 * of bounds, or drops it if the editor allows interaction; a right click always removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_MovableObject : S_Mono
{
    public enum ObjectType
    {
        REEL,
        CHEESE
    }

    [SerializeField]
    protected Transform p_thisTransform;
    [SerializeField]
    protected Vector3 p_positionOffset;
    [SerializeField]
    protected int p_moveOffset;

    public ObjectType type;

    private bool selected;
    private S_Brick_ManagerEditor editorScript;
    public Vector2 offset;

    private bool justPicked = true;
    /// <summary>
    /// Set through SetPickUpAtStartFlag before Start runs, so a freshly spawned object is picked up
    /// at once and follows the mouse.
    /// </summary>
    private bool pickUpAtStart;

    /// <summary>
    /// Offsets added to p_arrayIndex to get every cell the object covers; the bounds and liquid
    /// checks test each one.
    /// </summary>
    protected Vector2[] allIndexes;
    protected Vector2 p_arrayIndex;

    public virtual void Start() 
	{
        selected = false;
        // Cached here because FollowMouse and CheckIfOutOfBounds read editorScript, so they rely
        // on Start having run first.
        editorScript = S_Brick_ManagerEditor.instance();

        if (pickUpAtStart)
            PickUp();
    }

    public void Init(Vector2 index)
    {
        p_arrayIndex = index;
        p_thisTransform.position = S_Brick_ManagerEditor.instance().CalculateBrickPosition(p_arrayIndex, p_thisTransform) - p_positionOffset;
    }
    

    void OnMouseDown()
    {
        if (S_LevelEditor.instance().currentEditorStatus == S_LevelEditor.EditorStatus.INTERACT)
            PickUp();
    }

    public void Move(Vector2 moveVector)
    {
        Vector2 newIndex = p_arrayIndex + moveVector;
      
        // Rejects the step silently unless the new cell stays inside the array; with width 10 and
        // p_moveOffset 1, x = 8 passes (8 + 1 < 10) but x = 9 does not.
        if(newIndex.x > -1f && newIndex.y > -1f && newIndex.y < S_Brick_ManagerEditor.instance().GetArrayHeight() && newIndex.x + p_moveOffset < S_Brick_ManagerEditor.instance().GetArrayWidth())
        {
            Init(newIndex);
        }
    }

    protected void Reset()
    {
        // Clamps an index past the right edge; with width 10 and p_moveOffset 1, x = 12 becomes 10
        // - 1 - 1 = 8.
        if (p_arrayIndex.x >= S_Brick_ManagerEditor.instance().GetArrayWidth())
        {
            p_arrayIndex.x = S_Brick_ManagerEditor.instance().GetArrayWidth() - 1 - p_moveOffset;
        }

        p_thisTransform.position = S_Brick_ManagerEditor.instance().CalculateBrickPosition(p_arrayIndex, p_thisTransform) - p_positionOffset;
    }

    public void PickUp()
    {
        if (!selected)
        {
            selected = true;
            StartCoroutine(FollowMouse());
            S_LevelEditor.instance().currentMovableObject = this;
            S_LevelEditor.instance().SetCurrentEditorStatus(S_LevelEditor.EditorStatus.MOVE);
            justPicked = true;

            if(type == ObjectType.CHEESE)
                S_LevelEditor.instance().tileGhostScript.SetGhostType(S_TileGhost.GhostType.CHEESE);
            else
                S_LevelEditor.instance().tileGhostScript.SetGhostType(S_TileGhost.GhostType.REEL);
        }
    }

    public void Drop()
    {
        if(selected)
        {
            S_LevelEditor.instance().currentMovableObject = null;
            S_LevelEditor.instance().SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
            selected = false;
            S_LevelEditor.instance().tileGhostScript.SetGhostType(S_TileGhost.GhostType.NORMAL);
        }
    }

    IEnumerator FollowMouse()
    {

        Vector3 mousePos = Vector3.zero;
        Vector3 worldMousePos = Vector3.zero;
        Vector2 mouseIndex = Vector2.zero;
        Vector2 objectIndex = Vector2.zero;
        Vector2 moveVector = Vector2.zero;

        // The yield comes before the first input check, so the press that started PickUp through
        // OnMouseDown is not also read as the drop click.
        yield return StartCoroutine(WaitForFrame());

        // The loop ends when Drop clears selected; Remove ends it by destroying the object, which
        // stops its coroutines.
        while (selected)
        {
            //Place on Mouse Position
            mousePos = Input.mousePosition;
            // Sets the distance in front of cameraLayer2 at which the screen point is projected
            // into the world.
            mousePos.z = 16f;
            worldMousePos = editorScript.cameraLayer2.ScreenToWorldPoint(mousePos);
            mouseIndex = editorScript.CalculateIndex(worldMousePos);

            MoveToIndex(mouseIndex);

            if (Input.GetMouseButtonDown(0))
            {
                if (!S_LevelEditor.instance().IsCursorOnGUI())
                {
                    if(CheckIfOutOfBounds())
                        Remove();
                    else if(S_LevelEditor.instance().CanInteract())
                        Drop();

                }
            }
            else if(Input.GetMouseButtonDown(1))
            {
                // A right click discards the object even when it sits in a valid cell.
                Remove();
            }

            yield return StartCoroutine(WaitForFrame());
        }
    }

    public void Remove()
    {
        S_LevelEditor.instance().SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
        S_LevelEditor.instance().tileGhostScript.SetGhostType(S_TileGhost.GhostType.NORMAL);
        // Moves p_arrayIndex off the grid before destruction, so anything still holding the object
        // no longer sees it on a real cell.
        ResetIndex();

        Destroy(gameObject);
    }

    /// <summary>
    /// Left empty here; subclasses override it to place themselves at the cell under the cursor.
    /// </summary>
    public virtual void MoveToIndex(Vector2 arrayIndex)
    {
        
    }

    public void SetPickUpAtStartFlag(bool pickUpAtStart)
    {
        this.pickUpAtStart = pickUpAtStart;
    }

    /// <summary>
    /// Returns true at the first covered cell the editor reports out of bounds; an empty allIndexes
    /// gives false.
    /// </summary>
    public virtual bool CheckIfOutOfBounds()
    {
        for (int i = 0; i < allIndexes.Length; i++)
        {
            if (editorScript.CheckIfIndexOutOfBounds(p_arrayIndex + allIndexes[i]))
                return true;
        }

        return false;
    }

    public Vector2[] GetAllIndexes()
    {
        return allIndexes;
    }

    public virtual void ResetIndex()
    {
        p_arrayIndex = new Vector2(-666, -666);
    }

    /// <summary>
    /// Same scan as CheckIfOutOfBounds, but it asks the brick manager whether any covered cell
    /// holds a liquid element.
    /// </summary>
    public bool CheckIfInLiquid()
    {
        for (int i = 0; i < allIndexes.Length; i++)
        {
            if (S_Brick_ManagerEditor.instance().CheckIfLiquidElementOnIndex(p_arrayIndex + allIndexes[i]))
                return true;
        }

        return false;
    }

    public void DestroyMovableObject()
    {
        Destroy(gameObject);
    }

    public Vector2 GetArrayPosition()
    {
        return p_arrayIndex;
    }
}
