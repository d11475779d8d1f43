/*
 * A tile that crumbles after being touched from above by mice. Each touch is recorded as a step,
 * and a new touch counts only if it comes from a different mouse or the same mouse has moved
 * since. Two counted touches start a countdown that destroys the tile. The undo system can restore
 * the touch count and remaining time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records a mouse and its move count at the moment it touched the tile.
/// </summary>
public struct CrumbleStep {
    private S_Mouse mouseScript;
    private int mouseMoveTimes;

    public CrumbleStep(S_Mouse _mouseScript) {
        mouseScript = _mouseScript;
        mouseMoveTimes = mouseScript.GetMovesNumber();
    }

    /// <summary>
    /// Returns false only for the same mouse with an unchanged move count. A mouse standing still
    /// on the tile therefore never adds a second step.
    /// </summary>
    public bool ifDifferent(S_Mouse mouse) {
        if(mouseScript.Equals(mouse)) {
            if(mouse.GetMovesNumber() != mouseMoveTimes) {
                return true;
            }

            return false;
        }
        return true;
    }
}

public class S_CrumblingBrickTile : S_BrickTile {

    [SerializeField]
    private S_CrumblingBrick p_crumblingBrickScript;

    [HideInInspector]
    public int currentTouchCount = 0;

    [HideInInspector]
    public List<CrumbleStep> crumbleSteps;

    public float timeToCrumble = 0.75f;

    public override void Awake() {
        base.Awake();

        crumbleSteps = new List<CrumbleStep>();
    }

    public override S_Mouse.MouseState OnMouseTouch(MouseTouch touchType, S_Mouse mouseScript) {
        switch(touchType) {
            case MouseTouch.TOUCH_UP:
                // Touches count only while the countdown has not started (timeToCrumble still
                // 0.75) and fewer than three are recorded.
                if(timeToCrumble > 0.74f && currentTouchCount < 3) {
                    if(crumbleSteps.Count == 0) {
                        crumbleSteps.Add(new CrumbleStep(mouseScript));
                        currentTouchCount++;
                    } else if(crumbleSteps[crumbleSteps.Count - 1].ifDifferent(mouseScript)) {
                        crumbleSteps.Add(new CrumbleStep(mouseScript));
                        currentTouchCount++;
                    }
                }

                // Once two touches have counted, a countdown that is already running makes the
                // tile crumble at once; otherwise the countdown starts. Below two, the material
                // switches to the stage for the current count. For example, the first touch uses
                // material 1.
                if(currentTouchCount >= 2) {
                    if(timeToCrumble < 0.75f) {
                        DestroyTile(TileDestroyType.CRUMBLED);
                    } else {
                        StartCoroutine(DestroyTileRegular());
                    }
                } else {
                    renderer.material = p_crumblingBrickScript.GetCrumblingBrickMaterial(currentTouchCount);
                    AudioController.Play("BrickCrumble");
                }
                break;
        }

        return base.OnMouseTouch(touchType, mouseScript);
    }

    /// <summary>
    /// Drains timeToCrumble by frame time. From 0.75, the tile crumbles about 0.75 s after the
    /// second touch.
    /// </summary>
    public System.Collections.IEnumerator DestroyTileRegular() {
        while(timeToCrumble > 0f) {
            yield return StartCoroutine(WaitForFrame());
            timeToCrumble -= Time.deltaTime;
        }

        base.DestroyTile(TileDestroyType.CRUMBLED);
    }

    /// <summary>
    /// The saved step is applied only to a tile with no touches yet. A countdown that was partly
    /// run when saved is resumed from the saved remaining time.
    /// </summary>
    public void LoadCrumblingFromUndo(int crumbleStep, float _timeToCrumble) {
        if(currentTouchCount <= 0) {
            currentTouchCount = crumbleStep;
            renderer.material = p_crumblingBrickScript.GetCrumblingBrickMaterial(currentTouchCount);
        }

        timeToCrumble = _timeToCrumble;

        if(timeToCrumble < 0.75f) {
            StartCoroutine(DestroyTileRegular());
        }
    }
}
