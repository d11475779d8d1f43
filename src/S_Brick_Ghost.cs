using UnityEngine;

/// <summary>
/// Preview of where the held brick would land. It snaps to the brick's grid index, waits
/// p_ghostTimeToFall, then slides down to the floor index.
/// </summary>
public class S_Brick_Ghost : S_Mono {

    [SerializeField]
    private Transform p_thisTransform;
    [SerializeField]
    private S_Brick p_Brick;

    private float p_timeFromIndexChange;

    private Vector2 p_ghostIndex = Vector2.zero;
    private Vector2 p_oldGhostIndex = Vector2.zero;

    private S_Brick_Manager p_brickManagerScript;

    private Vector2 p_floorIndex;
    private Vector3 p_floorPosition;

    private float p_floorLerpTime;
    private float p_floorLerpDuration;

    private Vector3 p_ghostLerpStartPosition;

    private bool p_resetGhost = false;
    private bool update = false;

    /* Main ghost method to move him.
     * Calculates brick index.
     * Checks if the ghost index moved (compare to old index) more than 0.5f :
     * if moved, resets the timer and sets the new index to the ghost
     * else, increases the timer.
     * After timer expired, calculates the floor position and lerps the ghost movement.
     */
    protected override void UpdateGhost() {
        S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();

        p_ghostIndex = brickManagerScript.CalculateBrickIndex(p_Brick);

        // A change of at least one cell, or a forced reset, re-snaps the ghost and restarts the
        // wait.
        if(Mathf.Abs(Vector2.Distance(p_oldGhostIndex, p_ghostIndex)) > 0.5f || p_resetGhost) {

            if(p_resetGhost) {
                p_resetGhost = false;
            }

            p_timeFromIndexChange = 0f;

            brickManagerScript.SetPositionWithIndex(p_ghostIndex, p_thisTransform);
            p_thisTransform.position = p_thisTransform.position + Vector3.forward * 0.1f;

            // The lerp start sits a further 0.1 forward, 0.2 in total from the snapped position.
            p_ghostLerpStartPosition = p_thisTransform.position + Vector3.forward * 0.1f;

            p_oldGhostIndex = p_ghostIndex;

            p_floorLerpTime = 0;
            p_floorLerpDuration = 0;

            // The floor index is computed once per index change and reused until the next change.
            p_floorIndex = brickManagerScript.CheckFloorPositionForGhost(p_Brick, p_ghostIndex);
        } else {
            if(p_timeFromIndexChange >= S_GlobalVariables.instance().p_ghostTimeToFall) {
                if(p_floorLerpTime < p_floorLerpDuration) {
                    p_thisTransform.position = Vector3.Lerp(p_ghostLerpStartPosition, p_floorPosition, p_floorLerpTime / p_floorLerpDuration);
                    p_floorLerpTime += Time.deltaTime;
                } else {
                    p_floorLerpTime = 0f;
                    p_floorLerpDuration = 0f;
                    p_thisTransform.position = p_floorPosition;

                    p_timeFromIndexChange = 0;
                }
            } else {
                p_timeFromIndexChange += Time.deltaTime;

                if(p_timeFromIndexChange >= S_GlobalVariables.instance().p_ghostTimeToFall) {
                    p_floorPosition = brickManagerScript.CalculateBrickPosition(p_floorIndex, p_thisTransform) + Vector3.forward * 0.1f;

                    p_floorLerpTime = 0f;
                    p_floorLerpDuration = 0f;

                    // Duration is rows to fall times p_ghostFallSpeed; 5 rows at 0.05 give 0.25 s.
                    // A floor equal to the current row gives 0, and the ghost snaps on the next
                    // frame.
                    p_floorLerpDuration = (p_ghostIndex.y - p_floorIndex.y) * S_GlobalVariables.instance().p_ghostFallSpeed;
                }
            }
        }
    }

    public void StartIndexUpdate() {
        // The flag keeps a second update loop from being started.
        if(!update) {
            StartNormalUpdate();
            update = true;
        }
    }

    public void StopIndexUpdate() {
        StopAllCoroutines();
        update = false;
    }

    /// <summary>
    /// Starts the enumerator for ghost update.
    /// </summary>
    protected override void OnEnable() {
        // The update loop only starts once a brick is assigned.
        if(p_Brick) {
            StartIndexUpdate();
        }
    }

    /// <summary>
    /// Stops the coroutine.
    /// </summary>
    protected override void OnDisable() {
        StopIndexUpdate();
    }

    public void SetBrick(S_Brick brick) {
        p_Brick = brick;
    }

    /// <summary>
    /// Resets the ghost to its previous state.
    /// </summary>
    public void ResetGhost() {
        // Forces a re-snap even when the index has not changed.
        p_resetGhost = true;
        UpdateGhost();
    }
}
