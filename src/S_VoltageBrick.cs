/*
 * An electric brick that keeps an upright plate attached to a tile and electrifies water its tiles
 * touch. CheckIfTilesInLiquid sets each tile's liquid status and starts the acid coroutine on acid
 * cells. It then electrifies the first water element it found. When the brick is destroyed, the
 * manager gets its tiles through VoltageBrickTilesInWaterDestroyed. Single deleted tiles are
 * collected and reported at frame end. The plate moves to the first remaining tile one fixed frame
 * after the tile carrying it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_VoltageBrick : S_Brick
{
  [SerializeField]
  protected Transform p_plateTransform;

  [SerializeField]
  protected GameObject p_touchParticle;

  private List<S_BrickTile> p_deletedTiles;

  public GameObject GetTouchParticle()
  {
    return p_touchParticle;
  }

  public override void InsertIntoActiveField(
		BrickStatus newStatus = BrickStatus.JUST_CREATED, 
		bool updateStats = false)
  {
    if(!S_Brick_Manager.instance().isEditor && updateStats)
    {
    	S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_ELECTRIC_BUILDED, 1);
    }
    base.InsertIntoActiveField(newStatus, updateStats);
  }
	
  protected override void OnBrickRotation()
  {
    // The plate keeps identity rotation, so it stays upright when the brick turns.
    p_plateTransform.rotation = Quaternion.identity;
  }

  public override void StartRepositionCoroutine()
  {
    StartCoroutine(RepositionPlate());
  }

  public void StartTileDeletedCoroutine(S_VoltageBrickTile voltageBrickTile)
  {
    // The list is created on first use. Each deleted tile is appended, then a coroutine reports
    // the list after the frame ends.
    if(p_deletedTiles == null)
    {
      p_deletedTiles = new List<S_BrickTile>();
    }

    p_deletedTiles.Add(voltageBrickTile);
    StartCoroutine(VoltageBrickTileDeleted()); 
  }

  public override void CheckIfTilesInLiquid()
  {
    Vector2 index;
    List<S_LiquidElement> voltageLiquidElements = new List<S_LiquidElement>();

    foreach(S_BrickTile tile in p_brickTileList)
    {
      index = tile.GetArrayIndex();
      S_LiquidElement liquidElement = brickManagerScript.GetLiquidElement(index);
      if(liquidElement != null)
      { 
        if(liquidElement.elementType == S_ArrayElement.Type.ACID_ELEMENT)
        {
          StartCoroutine(tile.AcidUpdate()); 
        }
        else
        {
          tile.SetLiquidStatus(S_BrickTile.InLiquid.IN_WATER);
          voltageLiquidElements.Add(liquidElement);
        }
      }
      else
      {
        tile.SetLiquidStatus(S_BrickTile.InLiquid.NONE);
      }
    }

    // Only the first water element is electrified. SetIsElectric on water spreads to neighbouring
    // liquid cells, so one call reaches a connected body.
    if(voltageLiquidElements.Count > 0)
    {
      voltageLiquidElements[0].SetIsElectric(true);
    }
  }

  public override void DeleteBrickFromArrayNoEffects()
  {
    // The manager is called before the base removal, so it gets the tile list as it stands
    // beforehand.
    brickManagerScript.VoltageBrickTilesInWaterDestroyed(p_brickTileList);
    base.DeleteBrickFromArrayNoEffects();
  }

  public override void DestroyBrick(S_BrickTile.TileDestroyType howDestroyed)
  {
    brickManagerScript.VoltageBrickTilesInWaterDestroyed(p_brickTileList);
    base.DestroyBrick(howDestroyed);
  }

  public IEnumerator RepositionPlate()
  {
    yield return StartCoroutine(WaitForFixedFrame());
    // After waiting, the plate is parented to whichever tile is first at that moment. That tile is
    // marked as linked, so its own destruction moves the plate again.
    p_plateTransform.parent = p_brickTileList[0].GetTransform();
    p_plateTransform.localPosition = Vector3.zero;
    (p_brickTileList[0] as S_VoltageBrickTile).SetLinkedToPlate(true);
  }

  public IEnumerator VoltageBrickTileDeleted()
  {
    yield return StartCoroutine(WaitForFrameEnd());
    
    brickManagerScript.VoltageBrickTilesInWaterDestroyed(p_deletedTiles);
  }
}
