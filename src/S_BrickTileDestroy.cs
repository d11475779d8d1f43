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

    public void BreakToParts(Vector3 explodeParams) {
        float b = explodeParams[0];
        float p = explodeParams[1];
        float r = explodeParams[2];

        foreach(Rigidbody item in rigidbodies) {
            item.isKinematic = false;
            item.WakeUp();
        }

        foreach(Rigidbody item in rigidbodies) {
            item.AddExplosionForce(Random.Range(b, p), this.transform.position + Vector3.forward, 1.5f, r);
        }

        StartCoroutine(Disappear());
    }

    public void BreakToPartsNoForce() {
        foreach(Rigidbody item in rigidbodies) {
            item.isKinematic = false;
            item.WakeUp();
        }

        foreach(Rigidbody item in rigidbodies) {
            item.AddExplosionForce(500f, this.transform.position - Vector3.forward, 1.5f, 0f);
        }

        StartCoroutine(Disappear());
    }

    private System.Collections.IEnumerator Disappear() {
        float startTime = 0f;
        float scale = 1f;

        while(startTime < 3f) {
            scale = Mathf.Lerp(1f, 0f, startTime / 3f);
            Vector3 scaleVector = new Vector3(scale, scale, scale);

            foreach(Transform trans in transforms) {
                trans.localScale = scaleVector;
            }

            yield return StartCoroutine(WaitForFrameEnd());
            startTime += Time.deltaTime;
        }

        Destroy(this.gameObject);
    }
}
