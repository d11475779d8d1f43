/*
 * Animates a tile's debris. Init gives every fragment renderer the tile's material, and one of the
 * two Break methods lets each rigidbody fall freely and pushes it outward. Both then shrink all
 * listed transforms to nothing over three seconds and destroy the debris object.
 */
using UnityEngine;

public class S_BrickTileDestroy : S_Mono {

    public Rigidbody[] rigidbodies;
    public Renderer[] renderers;
    public Transform[] transforms;

    public void Init(Material brickTileMaterial) {
        foreach(Renderer thisRenderer in renderers) {
            thisRenderer.material = brickTileMaterial;
        }
    }

    /// <summary>
    /// The vector is read as (minimum force, maximum force, upwards modifier). For example, (300,
    /// 600, 1) pushes each part with a random force between 300 and 600, from one unit forward of
    /// the center, within a 1.5 radius.
    /// </summary>
    public void BreakToParts(Vector3 explodeParams) {
        float minForce = explodeParams[0];
        float maxForce = explodeParams[1];
        float upwardsModifier = explodeParams[2];

        // Parts are made non-kinematic and woken before any force is added, since kinematic bodies
        // ignore added forces.
        foreach(Rigidbody item in rigidbodies) {
            item.isKinematic = false;
            item.WakeUp();
        }

        foreach(Rigidbody item in rigidbodies) {
            item.AddExplosionForce(Random.Range(minForce, maxForce), this.transform.position + Vector3.forward, 1.5f, upwardsModifier);
        }

        StartCoroutine(Disappear());
    }

    public void BreakToPartsNoForce() {
        foreach(Rigidbody item in rigidbodies) {
            item.isKinematic = false;
            item.WakeUp();
        }

        foreach(Rigidbody item in rigidbodies) {
            // Uses a fixed force of 500 with no upward lift, from a point one unit behind the
            // center instead of in front.
            item.AddExplosionForce(500f, this.transform.position - Vector3.forward, 1.5f, 0f);
        }

        StartCoroutine(Disappear());
    }

    /// <summary>
    /// Scale falls linearly from 1 to 0 over 3 s; at 1.5 s every part is at half size.
    /// </summary>
    private System.Collections.IEnumerator Disappear() {
        float elapsedTime = 0f;
        float scale = 1f;

        while(elapsedTime < 3f) {
            scale = Mathf.Lerp(1f, 0f, elapsedTime / 3f);
            Vector3 scaleVector = new Vector3(scale, scale, scale);

            foreach(Transform trans in transforms) {
                trans.localScale = scaleVector;
            }

            yield return StartCoroutine(WaitForFrameEnd());
            elapsedTime += Time.deltaTime;
        }

        Destroy(this.gameObject);
    }
}
