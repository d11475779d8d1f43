/*
 * Marks a rat at an array index in the editor; right-clicking it asks the brick manager to remove
 * it.
 */
using UnityEngine;

public class S_RatEditor : S_Mono {

    public Vector2 arrayIndex;

    private void SetArrayIndex(Vector2 index)
    {
        arrayIndex = index;
    }

    void OnMouseOver()
    {
        if(Input.GetMouseButtonDown(1))
        {
            S_Brick_ManagerEditor.instance().RemoveRat(this);
        }
    }
}
