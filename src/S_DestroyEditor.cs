/*
 * Clicked while the level editor is in destroy mode, the object passes itself to the brick
 * manager's RemoveDestroy.
 */
using UnityEngine;

public class S_DestroyEditor : S_Mono {

    public Vector2 arrayIndex;

    void OnMouseDown()
    {
        if (S_LevelEditor.instance().GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.DESTROY_MODE)
            S_Brick_ManagerEditor.instance().RemoveDestroy(this);
    }
}
