/*
 * One grid cell of a brick. A tile keeps its offset from the brick's main tile for each rotation,
 * and uses it to find its array cell and world position. It also manages an extra focus material
 * in the renderer's second slot, which acid takes over while the tile is in acid. Destroying a
 * tile spawns debris, clears its array cell and removes it from the brick's tile list. The last
 * tile removed destroys the whole brick.
 */
using Holoville.HOTween;
using UnityEngine;

public class S_BrickTile : S_ArrayElement {

    [SerializeField]
    protected S_Brick p_Brick;
    protected Vector2 p_TileOffset;
    [SerializeField]
    protected GameObject p_brickDestroyObject;

    private Renderer p_tileRenderer;

    /// <summary>
    /// Set to IN_ACID by AcidUpdate; anything else can reset it through SetLiquidStatus to end the
    /// acid countdown.
    /// </summary>
    public InLiquid p_liquidStatus;
    /// <summary>
    /// Seconds of acid exposure left. It starts from the global setting in Awake and is not
    /// refilled when the tile leaves acid.
    /// </summary>
    private float p_tileDurability;
    public enum InLiquid {
        NONE,
        IN_WATER,
        IN_ACID
    }

    public enum TileDestroyType {
        REMOVE,
        DESTROY,
        DESTROY_BY_ACID,
        EXPLODE,
        CRUMBLED
    }

    /// <summary>
    /// Indexed by the brick's rotation index, so it needs one entry per rotation. Entries default
    /// to zero and are meant to be set per tile in the inspector.
    /// </summary>
    [SerializeField]
    protected Vector2[] p_TileOffsetArray = new Vector2[4] { 
    new Vector2(0f, 0f),
    new Vector2(0f, 0f),
    new Vector2(0f, 0f),
    new Vector2(0f, 0f) };

    /// <summary>
    /// p_Brick must already be assigned, because the offset is read from its rotation index here.
    /// </summary>
    public virtual void Awake() {
        p_tileDurability = S_GlobalVariables.instance().tileDurability;
        elementType = S_ArrayElement.Type.BRICK_TILE;
        SetTileOffsetFromRotationIndex(p_Brick.p_rotationIndex);

        p_tileRenderer = renderer;
    }

    /// <summary>
    /// Replaces the material list with the base material plus focusMaterial. While in acid, the
    /// second slot holds the acid pulse, so nothing changes.
    /// </summary>
    public virtual void AddFocusMaterial(Material focusMaterial) {
        if(p_liquidStatus != InLiquid.IN_ACID) {
            Material[] fixedMaterialList = new Material[] { p_tileRenderer.materials[0], focusMaterial };
            p_tileRenderer.materials = fixedMaterialList;
        }
    }

    public void RemoveFocusMaterial() {
        if(p_liquidStatus != InLiquid.IN_ACID) {
            Material[] materialList = new Material[] { p_tileRenderer.materials[0] };
            p_tileRenderer.materials = materialList;
        }
    }

    /// <summary>
    /// Alpha is 0.15 per step; intensity 3 gives 0.45. Nothing happens when no second material is
    /// present.
    /// </summary>
    public virtual void SetFocusMaterialIntensity(int intensity) {
        if(p_tileRenderer.materials.Length > 1) {
            Color focusMaterialColor = p_tileRenderer.materials[1].color;
            focusMaterialColor.a = 0.15f * intensity;
            p_tileRenderer.materials[1].color = focusMaterialColor;
        }
    }

    protected virtual void DestroyMode_BrickFocus() {
        p_Brick.SetBrickToDestroy(1);
        p_Brick.SetCursorOnMouseOver(1);
    }

    protected virtual void DestroyMode_BrickFocusRight() {
        p_Brick.SetBrickToDestroy(2);
        p_Brick.SetCursorOnMouseOver(2);
    }

    private void DeleteFromArray(TileDestroyType howDestroyed) {
        p_Brick.DestroyBrick(howDestroyed);
    }

    /// <summary>
    /// Refreshes the offset from the brick's current rotation before returning it. GetArrayIndex
    /// below uses the cached offset without refreshing it.
    /// </summary>
    public Vector2 GetTileOffset() {
        SetTileOffsetFromRotationIndex(p_Brick.p_rotationIndex);
        return p_TileOffset;
    }

    public Vector2 GetArrayIndex() {
        return p_Brick.GetMainTileIndex() + p_TileOffset;
    }

    /// <summary>
    /// Sets the tile offset in relation to main brick tile.
    /// </summary>
    /// <param name="offsetIndex">Offset index base on Brick p_TileOffsetArray.</param>
    public void SetTileOffsetFromRotationIndex(int offsetIndex) {
        p_TileOffset = p_TileOffsetArray[offsetIndex];
    }

    /// <summary>
    /// Sets the tile translate from its rotation in relation to main tile.
    /// </summary>
    /// <param name="mainBrickTransform">Main brick transform component.</param>
    public void SetTranslateFromRotation(Transform mainBrickTransform) {
        // Non-main tiles first snap to the main tile's position and then add their offset. The
        // main tile adds its offset to its own current position.
        if(this != p_Brick.GetMainTile()) {
            p_thisTransform.position = mainBrickTransform.position;
        }

        Vector2 tileOffset = GetTileOffset();
        p_thisTransform.position += new Vector3(tileOffset.x, tileOffset.y, 0);

        p_thisTransform.localRotation = p_Brick.GetRotation();
    }

    public S_Brick GetBrick() {
        return p_Brick;
    }

    public virtual void OnInsertToActiveField() {

    }

    /// <summary>
    /// The debris copies this tile's material. Dry tiles burst with the brick's explode force;
    /// tiles in water or acid use the fixed, no-force break.
    /// </summary>
    public virtual void OnTileDestroy(TileDestroyType howDestroyed) {
        GameObject destroyObject = Instantiate(p_brickDestroyObject, p_thisTransform.position, p_thisTransform.rotation) as GameObject;

        S_BrickTileDestroy destroyScript = destroyObject.GetComponent<S_BrickTileDestroy>();
        destroyScript.Init(p_tileRenderer.material);

        p_Brick.InstantiateDestroySound(howDestroyed);
        p_Brick.InstantiateDestroyParticle(p_thisTransform.position - Vector3.forward, howDestroyed);

        if(p_liquidStatus == InLiquid.NONE) {
            destroyScript.BreakToParts(p_Brick.p_explodeForce);
        } else {
            destroyScript.BreakToPartsNoForce();
        }
    }

    /// <summary>
    /// Destroys the tile and deals with all effects and arrays.
    /// </summary>
    public virtual bool DestroyTile(TileDestroyType howDestroyed) {
        OnTileDestroy(howDestroyed);
        DestroyTileNoEffects();
        return true;
    }

    /// <summary>
    /// Stopping coroutines first ends any acid or crumble countdown, so it cannot destroy the tile
    /// twice.
    /// </summary>
    public virtual void DestroyTileNoEffects() {
        StopAllCoroutines();

        Vector2 mainTileIndex = p_Brick.GetMainTileIndex();
        int tileX = (int)(mainTileIndex.x + p_TileOffset.x);
        int tileY = (int)(mainTileIndex.y + p_TileOffset.y);

        // Ghost bricks never occupy the array. Even for placed bricks, the cell is cleared only if
        // it holds a brick tile, so other element types are left in place.
        if(p_Brick.GetStatus() != S_Brick.BrickStatus.GHOST) {

            S_ArrayElement arrayElement = S_Brick_Manager.instance().GetArrayIndex(tileX, tileY);

            if(arrayElement != null) {
                if(arrayElement.elementType == Type.BRICK_TILE) {
                    S_Brick_Manager.instance().InsertIntoArray(tileX, tileY, null);
                }
            }
        }

        renderer.enabled = false;

        p_Brick.p_brickTileList.Remove(this);

        // The last tile hands off to the brick's own destruction. Otherwise only the collider and
        // this component are removed, leaving the hidden GameObject.
        if(p_Brick.p_brickTileList.Count == 0) {
            p_Brick.DestroyBrick(TileDestroyType.REMOVE);
        } else {
            Destroy(collider);
            Destroy(this);
        }
    }

    /// <summary>
    /// The brick's focus material is tinted red at 0.75 alpha. HOTween.From then animates it from
    /// transparent red back to that color, with an endless yoyo that makes it pulse.
    /// </summary>
    public virtual void AddAcidFocusMaterial() {
        Material[] focusMaterialList = new Material[] { p_tileRenderer.materials[0], p_Brick.GetFocusMaterial() };
        focusMaterialList[1].color = new Color(1f, 0f, 0f, 0.75f);

        p_tileRenderer.materials = focusMaterialList;

        Color focusMaterialOriginalColor = new Color(1f, 0f, 0f, 0f);

        HOTween.From(renderer.materials[1], 0.75f, new TweenParms()
            .Prop("color", focusMaterialOriginalColor)
            .Ease(EaseType.EaseInOutSine)
            .Loops(-1, LoopType.Yoyo));
    }

    /// <summary>
    /// The first call marks the tile IN_ACID and drains durability by frame time. With 2 s of
    /// durability, the tile is destroyed after about 2 s of staying in acid. If the status changes
    /// first, the pulse is removed and the remaining durability is kept. Calls while already in
    /// acid just wait one frame.
    /// </summary>
    public virtual System.Collections.IEnumerator AcidUpdate() {
        if(p_liquidStatus != InLiquid.IN_ACID) {

            p_liquidStatus = InLiquid.IN_ACID;

            AddAcidFocusMaterial();

            while(p_tileDurability > 0f && p_liquidStatus == InLiquid.IN_ACID) {
                yield return StartCoroutine(WaitForFrameEnd());
                p_tileDurability -= Time.deltaTime;
            }

            if(p_liquidStatus == InLiquid.IN_ACID) {
                DestroyTile(TileDestroyType.DESTROY_BY_ACID);
            } else {
                RemoveFocusMaterial();
            }
        } else {
            yield return StartCoroutine(WaitForFrameEnd());
        }
    }

    public Renderer GetTileRenderer() {
        return p_tileRenderer;
    }

    public float GetTileDurability() {
        return p_tileDurability;
    }

    public void SetTileDurability(float valueToSet) {
        p_tileDurability = valueToSet;
    }

    public void SetLiquidStatus(InLiquid statusToSet) {
        p_liquidStatus = statusToSet;
    }

    public InLiquid GetLiquidStatus() {
        return p_liquidStatus;
    }

}
