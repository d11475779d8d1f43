/*
 * Stages a feature brick's reveal: the brick drops in beside the cheese, glows until clicked, then
 * flies up with a spinning glare and shows a dialogue box with labels. Start places the brick,
 * starts the drop coroutine and the looping glow tween, and hides the dialogue box by zeroing its
 * alpha. Clicking runs PickUp once, since PickUp removes the collider it checks for. PickUp's
 * tweens end in ShowLabels, which switches input to the blueprint mapping. Hide later reverses the
 * dialogue fade, shrinks the brick and destroys both objects.
 */
using Holoville.HOTween;
using UnityEngine;

public class S_BrickPresenter : S_Mono {

    /// <summary>
    /// Button mapping applied in Start, and again after the ANIMA cutscene ends.
    /// </summary>
    public S_ButtonMapping presenterMapping;
    /// <summary>
    /// Button mapping applied by ShowLabels once the dialogue box has faded in.
    /// </summary>
    public S_ButtonMapping bluePrintMapping;

    // Feature number
    public int featureNumber;
    /// <summary>
    /// Only ANIMA takes the cutscene branch in PickUp; all other types share the delayed-dialogue
    /// branch.
    /// </summary>
    public FeatureType thisType;

    // Feature tutorial element
    public Transform thisTransform;
    public GameObject impactParticle;
    public Renderer glareRenderer;
    public Transform glareTransform;
    public Renderer brickRenderer;

    public S_GUI_SpriteElement dialogueBoxSpriteScript;

    public Transform okButtonTransform;
    public Renderer[] labelRenderers;

    public Animation p_Animation;
    public UIButton dismissButton;

    private Transform dialogueBoxTransform;
    private Color dialogueBoxMaterialColor;

    public enum FeatureType {
        ANIMA,
        BOMB,
        JELLY,
        CRUMBLING,
        EXPLODING,
        ELECTRIC,
        INDESTRUCTIBLE,
        WATER,
        ACID,
        MOVING,
        RAT
    }

    // Feature presenter vars
    public Color glareCurrentColor = new Color(0.5f,0.5f,0.5f,0f);
    public Color glareFinalColor = new Color(0.5f,0.5f,0.5f,0.35f);

    public float brickGlowAlpha = 1f;
    public bool changeColorOfRenderer = true;

    /// <summary>
    /// Uses whichever of cheeseX - 2 and cheeseX + 2 is nearer world x = 0. For example, with
    /// cheeseX = 3 the candidates are 1 and 5, so the brick goes to x = 1, at y 8 and z 15.
    /// </summary>
    private void Start() {
        glareCurrentColor = glareRenderer.material.GetColor("_TintColor");

        float cheeseX = S_Cheese.instance().GetWorldPosition().x;

        float leftDir = cheeseX - 2f;
        float rightDir = cheeseX + 2f;

        if(Mathf.Abs(leftDir) < Mathf.Abs(rightDir)) {
            thisTransform.position = new Vector3(leftDir, 8f, 15f);
        } else {
            thisTransform.position = new Vector3(rightDir, 8f, 15f);
        }

        StartCoroutine(DropNewBrick());

        // The color tween gets the id "BrickGlow" so PickUp can stop it with HOTween.Kill. Loops
        // of -1 with Yoyo makes it pulse until then.
        if(changeColorOfRenderer) {
            HOTween.To(brickRenderer.material, 1f, new TweenParms()
            .Prop("color", new Color(0.5f, 0.5f, 0.5f, brickGlowAlpha))
            .Id("BrickGlow")
            .Ease(EaseType.EaseInSine)
            .Loops(-1, LoopType.Yoyo)); 
        }

        // The original color is cached before alpha is set to 0, so PickUp can fade back to it.
        dialogueBoxTransform = dialogueBoxSpriteScript.elementTransform;
        dialogueBoxMaterialColor = dialogueBoxSpriteScript.renderer.material.color;
        dialogueBoxSpriteScript.renderer.material.color = new Color(dialogueBoxMaterialColor.r, dialogueBoxMaterialColor.g, dialogueBoxMaterialColor.b, 0f);

        presenterMapping.SetThisButtonMapping();
    }

    public void InstantiateBrickImpactParticleOnTilePosition(Vector3 newBrickPosition) {
        Instantiate(impactParticle, newBrickPosition - Vector3.up * 1.5f, Quaternion.identity);
        Instantiate(impactParticle, newBrickPosition - Vector3.up * 1.5f - Vector3.right, Quaternion.identity);
    }

    /// <summary>
    /// The move is relative, so the brick ends 12 units below where Start put it. Particles and
    /// sound wait for the tween to finish.
    /// </summary>
    public System.Collections.IEnumerator DropNewBrick() {
        yield return StartCoroutine(
            HOTween.To(thisTransform, 0.75f, new TweenParms()
                .Prop("position", new Vector3(0f, -12f, 0f), true)
                .Ease(EaseType.EaseInSine)).
            WaitForCompletion());

        InstantiateBrickImpactParticleOnTilePosition(thisTransform.position);

        AudioController.Play("BrickPutted");
    }

    #region Pick Up Tutorial Element Enumerator
    void OnMouseEnter() {
        S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
    }

    /// <summary>
    /// The only coroutine starter with an early guard is PickUp itself: after the first run
    /// destroys the collider, later calls do nothing.
    /// </summary>
    void StartPickUpCoroutine() {
        StartCoroutine(PickUp());
    }

    /// <summary>
    /// Order matters: the collider is destroyed first so later clicks skip the body, and the glow
    /// tween is killed before the color is set so the tween cannot overwrite it.
    /// </summary>
    System.Collections.IEnumerator PickUp() {
        if(collider != null) {
            if(p_Animation != null) {
                // Sets every clip to play once, so any looping idle animation stops after its
                // current cycle.
                foreach(AnimationState state in p_Animation) {
                    state.wrapMode = WrapMode.Once;
                }
            }

            Destroy(collider);
            HOTween.Kill("BrickGlow");
            if (changeColorOfRenderer) {
                brickRenderer.material.color = new Color(1f, 1f, 1f, brickGlowAlpha);
            }

            S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);

            S_Brick_Manager.instance().ShowOverlay(0.5f, 1f);

            // Detaches the box so the brick's flight does not carry it along, then records its
            // position before the sprite is initialised.
            dialogueBoxTransform.parent = null;
            Vector3 dialogueBoxPosition = dialogueBoxTransform.position;

            dialogueBoxSpriteScript.gameObject.SetActive(true);
            dialogueBoxSpriteScript.InitSpriteElement();

            // Polls each frame until the sprite reports it is initialised; the box is moved only
            // after that.
            while(!dialogueBoxSpriteScript.IsInititated()) {
                yield return new WaitForEndOfFrame();
            }

            dialogueBoxTransform.position = new Vector3(
                dialogueBoxPosition.x,
                dialogueBoxPosition.y + 1000f,
                dialogueBoxPosition.z);

            // Viewport y of 3 is three viewport heights up, outside the visible 0–1 range. The
            // extra 15 units forward matches the z depth Start used.
            Camera brickCamera = S_Brick_Manager.instance().GetBrickCamera();
            Vector3 screenCenter = brickCamera.ViewportToWorldPoint(
                new Vector3(0.5f, 3f, brickCamera.nearClipPlane)) + Vector3.forward * 15f;

            AudioController.Play("NewFeature");

            HOTween.To(thisTransform, 1.5f, new TweenParms()
                .Prop("position", screenCenter)
                .Ease(EaseType.EaseInOutSine));

            // The rotation is relative and Incremental, so each 1.5 s loop adds another 90 degrees
            // and the glare keeps spinning.
            HOTween.To(glareTransform, 1.5f, new TweenParms()
                .Prop("localRotation", Quaternion.Euler(new Vector3(0f, 0f, 90f)), true)
                .Loops(-1, LoopType.Incremental)
                .Ease(EaseType.Linear));

            HOTween.To(this, 0.5f, new TweenParms()
                .Prop("glareCurrentColor", glareFinalColor)
                .Ease(EaseType.EaseInOutSine)
                .OnUpdate(SetGlareColor));

            // This fade-out waits 1.5 s, so it starts after the 0.5 s fade-in and returns the
            // glare to alpha 0.
            HOTween.To(this, 0.5f, new TweenParms()
                .Prop("glareCurrentColor", new Color(0.5f, 0.5f, 0.5f, 0f))
                .Ease(EaseType.EaseInOutSine)
                .Delay(1.5f)
                .OnUpdate(SetGlareColor));

            yield return new WaitForSeconds(1.2f);

            // In the ANIMA branch, input is blocked and audio is faded before the cutscene plays.
            // The brick moves to layer 9 while the video runs and returns to layer 22 after it,
            // along with input, cursor and mappings. Only then does the dialogue fade in, with a
            // shorter delay than in the other branch.
            if(thisType == FeatureType.ANIMA) {
                S_VideoManager videoPlayerScript = S_VideoManager.instance();
                UIManager.instance.blockInput = true;

                S_MusicController.instance().FadeOutCurrentMusic(1f);
                AudioController.PauseCategory("SFX", 1f);

                yield return new WaitForSeconds(1.5f);

                videoPlayerScript.PlayVideoOnSameScene(S_VideoManager.VideoType.CUTSCENE);

                yield return new WaitForSeconds(0.4f);

                S_Helper.MoveToLayerRecursively(brickRenderer.transform, 9);

                while(videoPlayerScript.GetIsPlayingMovie()) {
                    yield return new WaitForEndOfFrame();
                }

                presenterMapping.SetThisButtonMapping();
                AudioController.UnpauseCategory("SFX", 0.5f);
                S_MusicController.instance().FadeInCurrentMusic(0.5f);

                S_Helper.MoveToLayerRecursively(brickRenderer.transform, 22);

                UIManager.instance.blockInput = false;
                S_CursorManager.instance().ShowCursor();
                S_Brick_Manager.instance().SetGameButtonMapping();

                yield return new WaitForSeconds(0.5f);

                HOTween.To(dialogueBoxSpriteScript.renderer.material, 1f, new TweenParms()
                    .Prop("color", dialogueBoxMaterialColor)
                    .OnComplete(ShowLabels));

                HOTween.To(okButtonTransform, 1f, new TweenParms()
                    .Delay(2f)
                    .Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f)));

                AudioController.Play("BluePrint", AudioController.GetCategoryVolume("SFX"), 0f, 0f);
            } else {
                // Without a cutscene, the dialogue fades in 2 s after this point, the OK button
                // grows in at 4 s, and the sound plays with a 1.5 s delay.
                HOTween.To(dialogueBoxSpriteScript.renderer.material, 1f, new TweenParms()
                    .Delay(2f)
                    .Prop("color", dialogueBoxMaterialColor)
                    .OnComplete(ShowLabels));

                HOTween.To(okButtonTransform, 1f, new TweenParms()
                    .Delay(4f)
                    .Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f)));

                AudioController.Play("BluePrint", AudioController.GetCategoryVolume("SFX"), 1.5f, 0f);
            }

            int featuresAlreadyUnlocked = S_StatsManager.instance().GetStat(S_StatsManager.StatTypes.FEATURES_UNLOCKED);
            // The stat only ever rises. If five features are already unlocked and this brick is
            // number 3, nothing is written.
            if(featuresAlreadyUnlocked < featureNumber) {
                StartCoroutine(S_StatsManager.instance().SetStat(S_StatsManager.StatTypes.FEATURES_UNLOCKED, featureNumber, true, true));
            }
        }
    }
    #endregion

    void OnMouseDown() {
        StartCoroutine(PickUp());
    }

    void ShowLabels() {
        for(int i = 0; i < labelRenderers.Length; i++) {
            labelRenderers[i].enabled = true;
        }
        bluePrintMapping.SetThisButtonMapping();
    }

    void OnMouseExit() {
        S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
    }

    void SetGlareColor() {
        glareRenderer.material.SetColor("_TintColor", glareCurrentColor);
    }

    /// <summary>
    /// The dialogue fade starts 0.3 s in, alongside the 0.5 s shrink. After the shrink, the
    /// dialogue object goes at once, and the brick's own object goes 0.4 s later, once the overlay
    /// hide has started.
    /// </summary>
    System.Collections.IEnumerator Hide() {
        HOTween.To(dialogueBoxSpriteScript.renderer.material, 0.5f, new TweenParms()
            .Delay(0.3f)
            .Prop("color", new Color(1f,1f,1f,0f)));

        yield return StartCoroutine(
            HOTween.To(thisTransform, 0.5f, new TweenParms()
            .Prop("localScale", Vector3.zero)
            .Ease(EaseType.EaseInBack))
            .WaitForCompletion());

        Destroy(dialogueBoxSpriteScript.gameObject);
        S_Brick_Manager.instance().HideOverlay(0.35f);
        Destroy(gameObject, 0.4f);
    }

    void StartHideCoroutine() {
        // Disabling the dismiss collider first stops a second click from starting Hide again while
        // it runs.
        dismissButton.collider.enabled = false;
        StartCoroutine(Hide());
    }
}
