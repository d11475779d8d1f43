/*
 * Drives the editor's tile ghost. The ghost type decides how many of ghostTileTransforms render,
 * and EnableInput and DisableInput tint all of them green or red. Hide switches every renderer;
 * unhiding reapplies the stored type so the right subset returns.
 */
using UnityEngine;

public class S_TileGhost : S_Mono {

    public enum GhostType
    {
        REEL,
        CHEESE,
        NORMAL
    };

    /// <summary>
    /// NORMAL shows entry 0, CHEESE shows entries 0 and 1, and REEL shows all, so CHEESE needs at
    /// least two entries.
    /// </summary>
    public Transform[] ghostTileTransforms;
    /// <summary>
    /// Starts true, so EnableInput does nothing until DisableInput has run once.
    /// </summary>
    [HideInInspector]public bool inputEnabled;

    /// <summary>
    /// Remembered so that Hide(false) can restore the matching subset of tiles.
    /// </summary>
    GhostType currentGhostType;

	// Use this for initialization
	void Start () {
        inputEnabled = true;

        SetGhostType(GhostType.NORMAL);
	}


    public void SetGhostType(GhostType ghostType)
    {
        currentGhostType = ghostType;

        switch(currentGhostType)
        {
            case GhostType.CHEESE:
                SetCheeseGhost();
                break;
            case GhostType.REEL:
                SetReelGhost();
                break;
            case GhostType.NORMAL:
                SetNormalGhost();
                break;
        }
    }

    void SetNormalGhost()
    {
        ghostTileTransforms[0].renderer.enabled = true;

        for (int i = 1; i < ghostTileTransforms.Length; i++)
            ghostTileTransforms[i].renderer.enabled = false;
    }

    void SetCheeseGhost()
    {
        ghostTileTransforms[0].renderer.enabled = true;
        ghostTileTransforms[1].renderer.enabled = true;

        for (int i = 2; i < ghostTileTransforms.Length; i++)
            ghostTileTransforms[i].renderer.enabled = false;
    }

    void SetReelGhost()
    {
        for (int i = 0; i < ghostTileTransforms.Length; i++)
            ghostTileTransforms[i].renderer.enabled = true;
    }

    public void SetMaterialColor(Color newColor)
    {
        for (int i = 0; i < ghostTileTransforms.Length; i++)
        {
            // The alpha is forced to 0.4 on every pass, so the caller's alpha never applies.
            newColor.a = 0.4f;
            ghostTileTransforms[i].renderer.material.SetColor("_Color", newColor);
        }
    }

    public void EnableInput()
    {
        if(!inputEnabled)
        {
            inputEnabled = true;
            SetMaterialColor(Color.green);
        }
    }
    public void DisableInput()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SetMaterialColor(Color.red);
        }
    }

    public void Hide(bool hide)
    {
        for (int i = 0; i < ghostTileTransforms.Length; i++)
            ghostTileTransforms[i].renderer.enabled = !hide;

        if (!hide)
            SetGhostType(currentGhostType);
    }
}
