/*
 * An electric tile on which every touch electrocutes the mouse. A side touch spawns the touch
 * particle half a unit back along the mouse's x direction and returns ELECTROCUTE_TOUCH. Every
 * other touch spawns it one unit above and returns ELECTROCUTE_FALL. On destruction the tile moves
 * the plate if it carries it, and if it is in water it switches that water off and reports itself
 * to the brick.
 */
using UnityEngine;

public class S_VoltageBrickTile : S_BrickTile 
{
	[SerializeField]
	private S_VoltageBrick p_voltageBrickScript;

	[SerializeField]
	private GameObject p_voltageParticleLoop;

  [SerializeField]
  private bool p_linkedToPlate;

  public override S_Mouse.MouseState OnMouseTouch(S_ArrayElement.MouseTouch touchType, 
                                                  S_Mouse mouseScript)
  {
  	Vector3 pos = Vector3.zero;
  	switch(touchType)
  	{
    		// For example, a direction x of 1 puts the particle 0.5 units left of the tile centre.
    		case S_ArrayElement.MouseTouch.TOUCH_SIDE:
  			//INICIALIZAR PARTICULAS MUERTE
  			pos = p_thisTransform.position - new Vector3(mouseScript.GetDirection().x * 0.5f, 0f, 0f);
  			Instantiate(p_voltageBrickScript.GetTouchParticle(), pos, Quaternion.identity);
  			return S_Mouse.MouseState.ELECTROCUTE_TOUCH;
    	default:
  			//INICIALIZAR PARTICULAS MUERTE
  			pos = p_thisTransform.position + Vector3.up;
  			Instantiate(p_voltageBrickScript.GetTouchParticle(), pos, Quaternion.identity);
  			return S_Mouse.MouseState.ELECTROCUTE_FALL;
  	}
  }

  /// <summary>
  /// The looping particle is destroyed together with the tile.
  /// </summary>
  private void OnDestroy()
  {
    Destroy(p_voltageParticleLoop);
  }

  public override void DestroyTileNoEffects()
  {
    // This tile carries the plate, so the brick must reattach the plate to another tile.
    if(p_linkedToPlate)
    {
      p_voltageBrickScript.StartRepositionCoroutine();
    } 

    // Switching the water off spreads through connected liquid. The brick then reports this tile
    // to the manager at frame end.
    if(p_liquidStatus == InLiquid.IN_WATER) 
    {
      if(S_Brick_Manager.instance().liquidElements[(int)arrayIndex.x, 
                                                   (int)arrayIndex.y] != null)
      {
        S_Brick_Manager.instance().liquidElements[(int)arrayIndex.x,
                                                  (int)arrayIndex.y].SetIsElectric(false);

        p_voltageBrickScript.StartTileDeletedCoroutine(this);
      }
    }

    base.DestroyTileNoEffects();
  }

  public void SetLinkedToPlate(bool isLinked)
  {
    p_linkedToPlate = isLinked;
  }
}
