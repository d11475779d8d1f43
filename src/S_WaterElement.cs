/*
 * A water cell that can carry electricity. After a delay, a touch splashes the mouse, or
 * electrocutes it if the water is electric, but only when no liquid lies above the cell.
 * SetIsElectric floods the value through neighbouring liquid cells. Only cells with no liquid
 * above show the electric particle. At quality level 0, outside the editor, the cell's mesh joins
 * the manager's combined water mesh.
 */
using UnityEngine;
using System.Collections;

public class S_WaterElement : S_LiquidElement
{
	[SerializeField]
	private GameObject p_electricParticlePrefab;

	private GameObject p_electricParticleObject;
	public bool p_isElectric = false;

	public override IEnumerator OnLiquidTouch(float timeToWait, S_Mouse mouseScript)
  {
    //waitimeoutofthisframe
    yield return StartCoroutine(WaitForTime(timeToWait));

    // Only the top cell of a column reacts, and a null mouseScript does nothing.
    if (mouseScript != null && !brickManager.CheckIfLiquidElementOnIndex(
      arrayIndex + Vector2.up))
    {
      if (!p_isElectric)
      {
        mouseScript.MouseJumpedIntoWater(0f);
        InstantiateSplashEffect();
      }
      else
      {
        mouseScript.ChangeState(S_Mouse.MouseState.ELECTROCUTE_FALL);
      }
    }
  }
  
  public override void SetMesh(bool hideRenderer = true)
  {
    base.SetMesh(hideRenderer);

		// The old combined entry is removed before the mesh is added again, so each cell has one
		// entry.
		if(QualitySettings.GetQualityLevel() < 1 && !brickManager.isEditor)
		{
			if(liquidMeshAdded)
			{
				RemoveFromCombinedWaterMesh();
			}
				else
			{
				liquidMeshAdded = true;
			}
			
			p_combinedLiquidMeshInstance = brickManager.AddWaterMesh(p_liquidMesh.sharedMesh,
                                                               p_liquidTransform);
			p_liquidRenderer.enabled = !hideRenderer;
		}
  }

	private void RemoveFromCombinedWaterMesh()
	{
		brickManager.RemoveWaterMesh(p_combinedLiquidMeshInstance);
	}

  public override void InstantiateSplashEffect()
  {
    Instantiate(p_liquidParticle, p_thisTransform.position + new Vector3(0f, 0.5f, 0f), Quaternion.identity);
		AudioController.Play("MouseTouchesWater");
  }

  public override void ResetIsElectric()
  {
    p_isElectric = false;
    VisualizeElectricity();
  }

  public override void SetIsElectric(bool valueToSet)
  {
    // This early return ends the flood. For example, A sets true and calls B, B sets true and
    // calls A, and A returns because it is already true.
    if(p_isElectric == valueToSet)
    return;

    p_isElectric = valueToSet;

    Vector2 right = arrayIndex + Vector2.right;
    Vector2 left = arrayIndex - Vector2.right;
    Vector2 up = arrayIndex + Vector2.up;
    Vector2 down = arrayIndex - Vector2.up;

    if(brickManager.CheckIfLiquidElementOnIndex(right))
    {
      brickManager.GetLiquidElement(right).SetIsElectric(valueToSet);
    }

    if(brickManager.CheckIfLiquidElementOnIndex(left))
    {
      brickManager.GetLiquidElement(left).SetIsElectric(valueToSet);
    }

    // Only a cell with no liquid above calls VisualizeElectricity, so the particle appears only at
    // the surface.
    if(brickManager.CheckIfLiquidElementOnIndex(up))
    {
      brickManager.GetLiquidElement(up).SetIsElectric(valueToSet);
    }
    else
    {
      VisualizeElectricity();
    }

    if(brickManager.CheckIfLiquidElementOnIndex(down))
    {
      brickManager.GetLiquidElement(down).SetIsElectric(valueToSet);
    }
  }

  public override bool GetIsElectric()
  {
    return p_isElectric;
  }

  private void VisualizeElectricity()
  {
    if(p_isElectric)
    {
      // An existing particle is reused; the null check stops duplicates.
      if(p_electricParticleObject == null)
      {
        p_electricParticleObject = 
          Instantiate(p_electricParticlePrefab, 
                      p_thisTransform.position + (Vector3.up * 0.5f), 
                      Quaternion.identity) as GameObject;

        p_electricParticleObject.transform.parent = p_thisTransform;
      }
    }
    else
    {
      Destroy(p_electricParticleObject);
    }
  }

  public override void RemoveFromArray()
  {
		if(liquidMeshAdded)
		{
			RemoveFromCombinedWaterMesh();
		}
		
		base.RemoveFromArray();
  }

  /// <summary>
  /// ResetIsElectric only clears this cell and does not spread to its neighbours, unlike
  /// SetIsElectric(false). The particle is handled before the cell leaves the array.
  /// </summary>
  public override void DestroyObject()
  {
    ResetIsElectric(); 
    RemoveFromArray();
  }
}
