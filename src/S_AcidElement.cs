/*
 * Acid liquid cell that kills a touching mouse after a delay unless another liquid lies directly
 * above it. At the lowest quality level outside the editor, it also merges its mesh into the brick
 * manager's shared acid mesh.
 */
using UnityEngine;
using System.Collections;

public class S_AcidElement : S_LiquidElement 
{
	public override IEnumerator OnLiquidTouch(float timeToWait, S_Mouse mouseScript )
	{
		// The delay comes first, so the check below sees the grid as it is after the wait; the
		// mouse may have been destroyed in the meantime, hence the null test.
		yield return StartCoroutine(WaitForTime(timeToWait));

		// Only the topmost acid cell kills. For arrayIndex (3,2) the cell (3,3) is checked, and
		// any liquid there spares the mouse.
		if( mouseScript != null && !brickManager.CheckIfLiquidElementOnIndex( arrayIndex + Vector2.up ) )
		{
			mouseScript.DieAndIncreaseStats( S_Mouse.MouseDeath.BY_ACID, true, true);
            InstantiateSplashEffect();
        }
	}

    public override void SetMesh( bool hideRenderer = true)
    {
        base.SetMesh(hideRenderer);

        if (QualitySettings.GetQualityLevel() < 1 && !brickManager.isEditor)
        {
            // Removing the previous entry before adding again keeps one combined-mesh entry per
            // element when SetMesh runs more than once.
            if (liquidMeshAdded)
            {
                RemoveFromCombinedAcidMesh();
            }
            else
            {
                liquidMeshAdded = true;
            }
            p_combinedLiquidMeshInstance = brickManager.AddAcidMesh(p_liquidMesh.sharedMesh, p_liquidTransform);
            p_liquidRenderer.enabled = !hideRenderer;
        }
    }

    private void RemoveFromCombinedAcidMesh()
    {
        brickManager.RemoveAcidMesh(p_combinedLiquidMeshInstance);
    }
    public override void RemoveFromArray()
    {
        // Leaves the shared acid mesh before the base clears the grid slot.
        if (liquidMeshAdded)
            RemoveFromCombinedAcidMesh();

        base.RemoveFromArray();
    }

    public override void InstantiateSplashEffect()
    {
        Instantiate(p_liquidParticle, p_thisTransform.position + new Vector3( 0f, 0.5f, 0f), Quaternion.identity );
        AudioController.Play("MouseTouchesAcid");
    }
}
