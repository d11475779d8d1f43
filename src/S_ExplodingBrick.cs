/*
 * A brick that, once armed, counts down through its counter materials and then explodes, killing
 * nearby mice and rats and breaking tiles of other bricks around its own tiles. Arming comes from
 * a mouse touching a tile or from a tile being destroyed, and it starts ArmBomb, which hands off
 * to the self-restarting ExplodeEffects ticks; elapsedTime is the one timer shared by both. The
 * companion S_ExplodingBrickArea draws the danger zone, and MapExplodeArea refreshes it a physics
 * step later and then runs a loop that flags threatened mice and rats. Explode and DestroyBrick
 * call each other, so p_explodeStarted is what stops the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_ExplodingBrick : S_Brick
{
	/// <summary>
	/// Set once in ArmBomb and never cleared, so arming happens only once; it also keeps the area
	/// on screen when the brick stops being the one selected for destruction.
	/// </summary>
	bool p_armed = false;
    /// <summary>
    /// Set at the start of Explode; it ends the danger-mark loop and makes a second Explode call
    /// return at once.
    /// </summary>
    bool p_explodeStarted = false;
    [SerializeField]
    S_ExplodingBrickArea p_explodingAreaScript;
    [HideInInspector]
    public int p_explodeStep = 0;
    [SerializeField]
    protected Renderer p_counterRenderer;
	[SerializeField]
	protected Transform p_counterTransform;
	[SerializeField]
	protected Material[] p_counterMaterials = new Material[4];
	[SerializeField]
	Color p_startColor;

	/// <summary>
	/// Keeps a single UpdateMiceExclamationMarks loop running even when MapExplodeArea is started
	/// many times.
	/// </summary>
	bool updatingExclamationMarks = false;

	/// <summary>
	/// Shared by the arm fade and every tick wait, and reset to 0 after each, so only one of those
	/// waits may run at a time.
	/// </summary>
	public float elapsedTime = 0f;

    // S_Brick functions
    public override void SetStatus(BrickStatus newStatus)
    {
        // Returning on an unchanged status stops the landing sound and particles from playing
        // twice.
        if (newStatus == status)
        {
            return;
        }

        // Only a fall that ends after the level has loaded counts as a landing; an armed brick
        // remaps its area because its tiles have moved.
        if (newStatus == BrickStatus.ACTIVE && status == BrickStatus.FALLING && brickManagerScript.GetLevelLoaded())
        {
			AudioController.Play("BrickPutted");
			InstantiateAndSetBrickImpactParticle();
			if (p_armed)
            {
				StartMapExplodeAreaCoroutine();
            }
        }

        status = newStatus;

        if (status == BrickStatus.ACTIVE || status == BrickStatus.JUST_CREATED)
        {
            CheckIfTilesInLiquid();
        }
    }

    // Own functions
    public IEnumerator ArmBomb()
    {
        if(!p_armed)
        {
            p_armed = true;
            // At the usual step 0 this puts the first countdown material on the counter before the
            // fade starts.
            p_counterRenderer.material = p_counterMaterials[p_explodeStep];
            AudioController.Play("BrickExplodingArm");

            float tweenDuration = 0.5f;
            Color counterStartColor = p_counterRenderer.material.color;
            Color counterEndColor = Color.white;
            StartMapExplodeAreaCoroutine();

            // Timeline from step 0: a 0.5 s fade to white, a tick that moves to step 1, then a
            // tick each second showing materials 1, 2 and 3, with Explode on the last one, about
            // 3.5 s in all.
            if (p_explodeStep == 0)
            {
                while (elapsedTime < tweenDuration)
                {
                    Color newCounterColor = Color.Lerp(counterStartColor, counterEndColor, elapsedTime / tweenDuration);
                    p_counterRenderer.material.color = newCounterColor;
                    yield return StartCoroutine(WaitForFrameEnd());
                    elapsedTime += Time.deltaTime;
                }
                p_counterRenderer.material.color = counterEndColor;
                elapsedTime = 0f;
            }
            else
            {
                // If the step is already past 0 when arming, a plain one-second wait replaces the
                // fade.
                while (elapsedTime < 1f)
                {
                    yield return StartCoroutine(WaitForFrameEnd());
                    elapsedTime += Time.deltaTime;
                }
                elapsedTime = 0f;
            }
            StartCoroutine(ExplodeEffects());
        }
    }

	public override void InsertIntoActiveField(BrickStatus newStatus = BrickStatus.JUST_CREATED, bool updateStats = false)
	{
		// The build stat is counted only outside the editor and only when the caller asks for it.
		if (!S_Brick_Manager.instance().isEditor && updateStats)
		{
			S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_EXPLODING_BUILDED, 1);
		}
		base.InsertIntoActiveField(newStatus, updateStats);
	}

	public override void StartRepositionCoroutine()
    {
        StartCoroutine(RepositionCounter());
    }

    /// <summary>
    /// Used when the tile that carries the counter is destroyed, so the counter moves to a
    /// surviving tile and the bomb arms.
    /// </summary>
    public void StartRepositionAndArmCoroutine()
    {
        StartCoroutine(RepositionCounter());
        StartCoroutine(ArmBomb());
    }

    public void StartArmCoroutine()
    {
        StartCoroutine(ArmBomb());
    }

    /// <summary>
    /// Waits a fixed frame so the tile list no longer holds the destroyed tile, then parents the
    /// counter to the first tile, which must be an S_ExplodingBrickTile, and marks it linked so its
    /// own destruction moves the counter again.
    /// </summary>
    public IEnumerator RepositionCounter()
    {
        yield return StartCoroutine(WaitForFixedFrame());
        p_counterTransform.parent = p_brickTileList[0].GetTransform();
        p_counterTransform.localPosition = Vector3.zero;
        (p_brickTileList[0] as S_ExplodingBrickTile).SetLinkedToCounter(true);
    }

    public override void SetBrickToDestroy(int intensity)
    {
        base.SetBrickToDestroy(intensity);
        // Selecting the brick for destruction shows its explosion area.
        StartMapExplodeAreaCoroutine();
    }

    public override void RemoveAsABrickToDestroy()
    {
        base.RemoveAsABrickToDestroy();

        // An unarmed brick hides its area when deselected; the -1 makes the next CheckIfCreateArea
        // rebuild, and all mice and rats lose their danger mark. An armed brick keeps both.
        if (!p_armed)
        {
            p_explodingAreaScript.NumberOfTilesWhenCreated = -1;
            p_explodingAreaScript.DeleteExplodingArea();

            S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
            List<S_Mouse> mouseList = brickManagerScript.GetMouseList();
            List<S_Rat> ratList = brickManagerScript.GetRatList();

            for (int i = mouseList.Count - 1; i > -1; i--)
            {
                mouseList[i].MouseInDanger(false);
            }

            for (int i = ratList.Count - 1; i > -1; i--)
            {
                ratList[i].MouseInDanger(false);
            }
        }
    }

    // Exploding Area functions
    public void StartMapExplodeAreaCoroutine()
    {
        StartCoroutine(MapExplodeArea());
    }

    IEnumerator MapExplodeArea()
    {
        // Waiting a physics step lets tile positions settle before the area is checked; in the
        // editor no danger marks are shown.
        yield return new WaitForFixedUpdate();
        p_explodingAreaScript.CheckIfCreateArea();

        if (!brickManagerScript.isEditor)
        {
            StartCoroutine(UpdateMiceExclamationMarks());
        }
    }

    IEnumerator UpdateMiceExclamationMarks()
    {
        if (!updatingExclamationMarks)
        {
            updatingExclamationMarks = true;
            S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
            List<S_Mouse> mouseList = brickManagerScript.GetMouseList();
            List<S_Rat> ratList = brickManagerScript.GetRatList();

            // Re-checks every fixed update until the explosion starts or the area is deleted. Mice
            // on the reel, eating or heading to cheese are neither flagged nor cleared, matching
            // the states Explode spares; rats are not filtered by state.
            while (!p_explodeStarted && p_explodingAreaScript.IsCreated())
            {
                {
                    for (int i = mouseList.Count - 1; i > -1; i--)
                    {
                        if (mouseList[i].GetCurrentState() != S_Mouse.MouseState.ON_REEL
                            && mouseList[i].GetCurrentState() != S_Mouse.MouseState.EAT
                            && mouseList[i].GetCurrentState() != S_Mouse.MouseState.MOVE_TO_CHEESE)
                        {
                            if (CheckIfMouseExplodes(mouseList[i].GetIndexPosition()))
                            {
                                mouseList[i].MouseInDanger(true);
                            }
                            else
                            {
                                mouseList[i].MouseInDanger(false);
                            }
                        }
                    }
                }

                {
                    for (int i = ratList.Count - 1; i > -1; i--)
                    {
                        if (CheckIfMouseExplodes(ratList[i].GetIndexPosition()))
                        {
                            ratList[i].MouseInDanger(true);
                        }
                        else
                        {
                            ratList[i].MouseInDanger(false);
                        }
                    }
                }

                yield return new WaitForFixedUpdate();
            }
            updatingExclamationMarks = false;
        }
    }

    public void Explode()
    {
        if (p_explodeStarted)
        {
            return;
        }

        p_explodeStarted = true;
        S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
        List<S_Mouse> mouseList = brickManagerScript.GetMouseList();
        List<S_Rat> ratList = brickManagerScript.GetRatList();

        // KILL PREY
        if (mouseList != null)
        {
            // Walking backwards keeps the loop valid if a death removes that entry from the list.
            for (int i = mouseList.Count - 1; i > -1; i--)
            {
                if (CheckIfMouseExplodes(mouseList[i].GetIndexPosition())
                    && mouseList[i].GetCurrentState() != S_Mouse.MouseState.ON_REEL
                    && mouseList[i].GetCurrentState() != S_Mouse.MouseState.MOVE_TO_CHEESE
                    && mouseList[i].GetCurrentState() != S_Mouse.MouseState.EAT)
                {
                    mouseList[i].DieAndIncreaseStats(S_Mouse.MouseDeath.BY_EXPLODING_BRICK);
                }
            }
        }

        if (ratList != null)
        {
            for (int i = ratList.Count - 1; i > -1; i--)
            {
                if (CheckIfMouseExplodes(ratList[i].GetIndexPosition()))
                {
                    ratList[i].DieAndIncreaseStats(S_Mouse.MouseDeath.BY_EXPLODING_BRICK);
                }
            }
        }

        // EXPLODE
        List<S_BrickTile> tilesToDestroy = new List<S_BrickTile>();
        S_ArrayElement elementToAdd = null;
        // Collects each distinct tile of another brick in the eight cells around any of this
        // brick's tiles; a tile at (3,4) checks (2,5) through (4,3).
        foreach (S_BrickTile tile in p_brickTileList)
        {
            foreach (Vector2 surroundingIndex in p_explodingAreaScript.GetSurroundingIndexes())
            {
                elementToAdd = brickManagerScript.GetArrayIndex(surroundingIndex + tile.GetArrayIndex());
                if (elementToAdd != null && elementToAdd.elementType == S_ArrayElement.Type.BRICK_TILE 
                    && !tilesToDestroy.Contains(elementToAdd as S_BrickTile) 
                    && (elementToAdd as S_BrickTile).GetBrick() != this)
                {
                    tilesToDestroy.Add(elementToAdd as S_BrickTile);
                }
			}
		}
        List<S_Brick> otherBricksDestroyed = new List<S_Brick>();
        // Once DestroyTile returns false for a tile, its brick goes on the list and its remaining
        // tiles in range are skipped; while it returns true, each tile in range of that brick is
        // tried.
        foreach (S_BrickTile tileToDestroy in tilesToDestroy)
        {
            S_Brick brickToDestroy = tileToDestroy.GetBrick();
            if (!otherBricksDestroyed.Contains(brickToDestroy))
            {
                if (!tileToDestroy.DestroyTile(S_BrickTile.TileDestroyType.EXPLODE))
                {
                    otherBricksDestroyed.Add(brickToDestroy);
                }
            }
		}
        // DestroyBrick calls Explode again, which returns at once because the flag is already set.
        DestroyBrick(S_BrickTile.TileDestroyType.EXPLODE);
	}

    /// <summary>
    /// Step 0 keeps the material set in ArmBomb; later ticks show the material for the current
    /// step.
    /// </summary>
    IEnumerator ExplodeEffects()
    {
        AudioController.Play("BrickExplodingTick");

        if (p_explodeStep > 0)
        {
            p_counterRenderer.material = p_counterMaterials[p_explodeStep];
        }

        if (p_explodeStep == 3)
        {
            Explode();
            yield return null;
        }
        else
        {
            p_explodeStep++;
            while (elapsedTime < 1f)
            {
                yield return StartCoroutine(WaitForFrameEnd());
                elapsedTime += Time.deltaTime;
            }
            elapsedTime = 0f;
            StartCoroutine(ExplodeEffects());
        }
    }

    /// <summary>
    /// A radius of 1.5 covers the tile's own cell and its eight neighbours, diagonals included
    /// (about 1.41), but not cells two away (distance 2).
    /// </summary>
    private bool CheckIfMouseExplodes(Vector2 mouseIndex)
    {
        foreach (S_BrickTile tile in p_brickTileList)
        {
            if (Vector2.Distance(tile.GetArrayIndex(), mouseIndex) <= 1.5f)
            {
                return true;
            }
        }
        return false;
    }

	public override void DestroyBrick(S_BrickTile.TileDestroyType howDestroyed)
	{
		// In the editor the brick is removed without exploding.
		if (!S_Brick_Manager.instance().isEditor)
		{
			Explode();
		}
		base.DestroyBrick(howDestroyed);
	}

	protected override	void OnBrickRotation()
	{
		// Keeps the counter upright whatever rotation the brick has.
		p_counterTransform.rotation = Quaternion.identity;
	}

    public bool GetIsArmed()
    {
        return p_armed;
    }
}
