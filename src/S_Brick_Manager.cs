/*
 * Runs a single puzzle level of a grid game. It parses the level XML into a width-by-10 grid of
 * static, liquid and brick-tile elements, spawns mice, rats, stars, destroy tokens, the reel and
 * the cheese, and carries the level from loading through play, undo and game over. Init calls
 * InitArrays and LoadLevelFromFile, then starts Update_GlobalFall, which polls CheckIfFall for
 * every active brick. Public methods such as InsertIntoArray, InsertIntoLiquidArray, the Add…Mesh
 * methods and AddToMouseArray let spawned objects register in the grids, merged meshes and lists.
 * Undo pushes S_LevelState snapshots in SaveCurrentLevelState and pops them in LoadLastLevelState,
 * while flags such as levelLoaded, loadingLastState and gameOverCoroutineStarted gate which player
 * actions are accepted.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

/// <summary>
/// One instance is expected per scene: Awake keeps the first one as the static Instance returned by
/// instance() and destroys later copies. Subclasses can hook in through the virtual Awake, Start,
/// InitArrays, InstantiateCageElements, Update_GlobalFall, InstantiateCheese, InstantiateReel and
/// list-management methods.
/// </summary>
public class S_Brick_Manager : S_Mono
{		
    #region Public variables
    /// <summary>
    /// Only Puzzle is passed on in this class, to musicControllerScript.InitGame at the end of
    /// Init.
    /// </summary>
    public enum GameMode
    {
        Arcade,
        Puzzle
    }

    /// <summary>
    /// Result of CheckIndex. FALLING_BRICK means the cell holds a tile whose brick status is
    /// FALLING. LIQUID_OBSTACLE means a water or acid element sits in p_arrayElements itself. BRICK
    /// covers both settled brick tiles and every other non-liquid element, such as static blocks.
    /// </summary>
    public enum IndexStatus
    {
        FREE,
        BRICK,
        FALLING_BRICK,
        OUT_OF_BOUNDS,
        LIQUID_OBSTACLE
    }

    public enum ShakeType
    {
        HORIZONTAL,
        VERTICAL,
        RANDOM_SPHERE
    }

    /// <summary>
    /// Two slots filled by InstantiateMachineParts: slot 0 for the machine at column 0 and slot 1
    /// for the one at the last column. Each slot holds the last child Animation found under that
    /// machine, and PlayMachineAnimations and SetEnviromentAnimationSpeed set its speed.
    /// </summary>
    public Animation[] p_machineAnimations = new Animation[2];

    /// <summary>
    /// Both stay -1 unless Awake finds a premade level. Init builds the shown number as levelNumber
    /// + 1 + worldNumber * 20, so level 4 of world 1 shows 25. Several checks single out
    /// levelNumber + worldNumber == 0, which for premade levels is level 0 of world 0.
    /// </summary>
    public int levelNumber = -1;
    public int worldNumber = -1;
    /// <summary>
    /// Half-cell shift that CalculateBrickPosition adds, so objects sit at cell centres rather than
    /// at cell corners.
    /// </summary>
    protected Vector2 p_TransformOffset = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// InitArrays widens levels narrower than this to this width. Only wider levels get camera
    /// dragging, the minimap and a drag range in InitCameraValues.
    /// </summary>
    [SerializeField]
    protected const int p_minArrayWidth = 15;
    /// <summary>
    /// Fixed number of rows. Row 0 is the bottom row, and CheckIfFall treats it as ground.
    /// </summary>
    [SerializeField]
    protected const int p_arrayHeight = 10;
    protected TextAsset levelXML;
    /// <summary>
    /// gameButtonMapping is active during play. The pause, options, win, game-over and
    /// editor-game-over mappings are swapped in by their matching panels, and each switch goes
    /// through SetThisButtonMapping.
    /// </summary>
    [SerializeField]
    private S_ButtonMapping gameButtonMapping;
    [SerializeField]
    private S_ButtonMapping pauseButtonMapping;

    [SerializeField]
    private S_ButtonMapping optionsButtonMapping;
    [SerializeField]
    private S_ButtonMapping winPanelButtonMapping;
    [SerializeField]
    private S_ButtonMapping gameOverPanelButtonMapping;
    [SerializeField]
    private S_ButtonMapping gameOverEditorButtonMapping;

    /// <summary>
    /// Indexed by shape + 7 * type in both level-loading paths and in InstantiateBrick. Shape 3 of
    /// type 2 uses entry 17, so each type occupies a block of seven entries.
    /// </summary>
    [SerializeField]
    protected GameObject[] p_brickPrefabs;

    /// <summary>
    /// Looked up by index through GetStaticElementMesh. The frame and liquid arrays below are read
    /// the same way through GetLiquidFrameMesh and GetLiquidElementMesh.
    /// </summary>
    [SerializeField]
    protected Mesh[] p_staticMeshes;
    [SerializeField]
    protected Mesh[] p_frameMeshes;
    [SerializeField]
    protected Mesh[] p_liquidMeshes;
    /// <summary>
    /// Indexed by the integer value of the FeatureType named in the level's feature node, so its
    /// order has to follow that enum.
    /// </summary>
    [SerializeField]
    private GameObject[] p_featurePrefabs;
    /// <summary>
    /// Level XML numbers screens from 1, so screen 1 is entry 0 here.
    /// </summary>
    [SerializeField]
    protected GameObject[] p_screenPrefabs;
    [SerializeField]
    protected GameObject reelPrefab;
    [SerializeField]
    protected GameObject cheesePrefab;

    [SerializeField]
    protected GameObject starPrefab;
    [SerializeField]
    protected GameObject ratPrefab;
    [SerializeField]
    protected GameObject destroyCollectiblePrefab;
    [SerializeField]
    protected GameObject mousePrefab;
    [SerializeField]
    protected GameObject invisibleWallLeft;
    [SerializeField]
    protected GameObject invisibleWallRight;
    [SerializeField]
    protected GameObject waterElementPrefab;
    [SerializeField]
    protected GameObject acidElementPrefab;
    [SerializeField]
    protected GameObject p_pointOfInterestParticlePrefab;

    /// <summary>
    /// Targets of CombineMeshes. The static mesh is rebuilt after the solid elements load; the
    /// liquid-frame, water and acid meshes are rebuilt in OptimizeLiquidMeshes. Water and acid are
    /// merged and cleared only when the QualitySettings level is 0.
    /// </summary>
    [SerializeField]
    protected MeshFilter p_staticElementMergedMesh;
    [SerializeField]
    protected MeshFilter p_liquidFrameMergedMesh;
    [SerializeField]
    protected MeshFilter p_waterElementMergedMesh;
    [SerializeField]
    protected MeshFilter p_acidElementMergedMesh;

    /// <summary>
    /// Grid indexed [column, row] with row 0 at the bottom; null means a free cell. It holds static
    /// elements and brick tiles, and CheckIndex also recognises water and acid types here.
    /// </summary>
    protected S_ArrayElement[,] p_arrayElements;
    [HideInInspector]
    public S_LiquidElement[,] liquidElements;

    // Assets
    protected GameObject solidElementPrefab;
    protected GameObject cageLeftPrefab;
    protected GameObject cageRightPrefab;
    protected GameObject[] machinePrefabs;
    /// <summary>
    /// The two spawned machines. They survive level changes, and InstantiateMachineParts rebuilds
    /// them only when the grid's left edge has moved.
    /// </summary>
    private GameObject[] machineGameObjects;

    // Lists
    protected List<S_Brick> p_activeBrickArray;
    /// <summary>
    /// Undo stack. SaveCurrentLevelState appends, LoadLastLevelState removes the last entry, and
    /// ClearAll empties it when a level is reset.
    /// </summary>
    public List<S_LevelState> levelStates = new List<S_LevelState>();
    /// <summary>
    /// The order in this list defines next and previous for HighlightNextBrick and PickUpNextBrick.
    /// </summary>
    public List<S_BrickButton> brickButtons = new List<S_BrickButton>();
    /// <summary>
    /// One list per merged mesh, filled through the Add…Mesh methods and trimmed through the
    /// Remove…Mesh methods. Each entry stores the element's world matrix at the moment it was
    /// added.
    /// </summary>
    protected List<CombineInstance> p_staticElementMeshes;
    protected List<CombineInstance> p_liquidFrameElementMeshes;
    protected List<CombineInstance> p_waterElementMeshes;
    protected List<CombineInstance> p_acidElementMeshes;
    protected List<S_Mouse> p_mouseArray;
    protected List<S_Rat> p_ratArray;
    protected List<S_Star> p_stars;
    protected List<S_DestroyCollectible> p_destroyCollectibles;

    protected Vector2 cheeseStartIndex;
    /// <summary>
    /// Distance from the middle cage to the first side cage. InstantiateCageElements adds 15 units
    /// for each further cage.
    /// </summary>
    protected float sideCageDistance = 22.5f;

    protected List<GameObject> p_screens;
    protected List<S_Brick.BrickType> arcadebrickTypes;
    /// <summary>
    /// Column count read from the level XML and raised to at least p_minArrayWidth.
    /// </summary>
    protected int p_arrayWidth;

    /// <summary>
    /// The brick the player is holding, or null. actualBrickScript is its S_Brick;
    /// InstantiateBrick, SetBrickInHand, CancelBrickBuilding and InsertIntoArray(S_Brick) set or
    /// clear it alongside the object.
    /// </summary>
    protected GameObject actualBrick;
    private S_Brick actualBrickScript;
    /// <summary>
    /// p_activeBrickBtn is the button the held brick came from, used by
    /// ReturnBrickFromActiveButton. p_highlightedBrickBtn is the button that next/previous
    /// navigation starts from.
    /// </summary>
    protected S_BrickButton p_activeBrickBtn;
    public S_BrickButton p_highlightedBrickBtn;

    /// <summary>
    /// Derived rather than counted: UpdateStarLabel sets it to numberOfStarsAtStart minus the stars
    /// still in p_stars.
    /// </summary>
    protected int p_starsCollected;

    protected bool p_arcadeWaitingForBrick;
    protected GameObject p_arcadeButton;
    private float timeToSpawnArcadeBrick;

    /// <summary>
    /// Remaining destroy charges: the level's destroyTimes entry plus collected tokens, minus
    /// bricks destroyed. ChangeDestroyMode also accepts destroyAvailable, which the cooldown tween
    /// sets true when it completes.
    /// </summary>
    private int destroyTimes;
    private bool destroyAvailable;
    /// <summary>
    /// While true, the destroy-mode coroutine started by StartUpdateDestroyMode keeps polling;
    /// setting it false ends that loop on its next frame. p_brickToDestroy and its transform are
    /// the focused brick, set through SetBrickToDestroy.
    /// </summary>
    protected bool p_destroyMode;
    protected S_Brick p_brickToDestroy;
    protected Transform p_brickToDestroyTransform;
    [SerializeField]
    protected GameObject p_destroyTimesCounter;
    [SerializeField]
    protected TextMesh p_destroyTimesCounterLabel;

    /// <summary>
    /// Used for brick raycasts, for projecting the mouse into the world and for placing particles
    /// over GUI elements.
    /// </summary>
    [SerializeField]
    protected Camera p_brickCamera;
    [SerializeField]
    protected Transform p_mainCameraTransform; // for whatever reason it's not a camera
    /// <summary>
    /// Leftmost and rightmost camera positions, set in InitCameraValues. CheckDragTranslation keeps
    /// dragging between their x values.
    /// </summary>
    protected Vector3 p_mainCameraStartPosition;
    protected Vector3 p_mainCameraEndPosition;

    protected S_Grid gridScript;
    /// <summary>
    /// gridHalfXpos and gridHalfYpos are the world coordinates of the grid's lower-left corner: the
    /// centre minus half the width and half the height. CalculateBrickPosition adds indices to
    /// them.
    /// </summary>
    protected float arrayHalfWidth;
    protected float arrayHalfHeight;
    protected float gridHalfXpos;
    protected float gridHalfYpos;

    // for UI panels
    [SerializeField]
    protected UIBistateInteractivePanel p_toolsPanel;
    [SerializeField]
    protected UIBistateInteractivePanel p_infoPanel;
    [SerializeField]
    protected GameObject p_miniMapPanelObject;
    [SerializeField]
    protected UIBistateInteractivePanel p_gameOverPanel;
    [SerializeField]
    protected UIBistateInteractivePanel p_winPanel;
    [SerializeField]
    protected UIBistateInteractivePanel p_pauseMenuOverlay;
    [SerializeField]
    protected UIPanel p_pauseButtons;
    [SerializeField]
    protected UIPanel p_optionsButtons;

    public S_ActiveControl quitToMenuControl;
    public S_GUI_TextMeshElement quitToMenuTextMeshScript;

    /// <summary>
    /// Shown instead of the win or game-over panel whenever the level is not a premade one.
    /// </summary>
    [SerializeField]
    protected UIBistateInteractivePanel p_gameOverEditorModePanel;

    [SerializeField]
    protected UIButton p_undoButton;
    [SerializeField]
    protected UIStateToggleBtn p_pauseToggleBtn;
    [SerializeField]
    protected UIStateToggleBtn p_activePauseToggleBtn;
    [SerializeField]
    protected GameObject p_activePauseDisabledObject;
    [SerializeField]
    protected GameObject p_speedDisabledObject;
    [SerializeField]
    protected UIStateToggleBtn p_destroyToggleBtn;
    [SerializeField]
    protected UIStateToggleBtn p_speedToggleBtn;
    [SerializeField]
    protected UIButton p_playButton;
    [SerializeField]
    protected UIButton p_nextLevelButton;
    /// <summary>
    /// Cached in Awake, mostly as each button's parent. These roots are what gets shown, hidden and
    /// scaled, while the buttons themselves carry state and colliders.
    /// </summary>
    private GameObject p_speedToggleBtnRoot;
    private GameObject p_destroyToggleBtnRoot;
    private GameObject p_playButtonRoot;
    private GameObject p_activePauseButtonRoot;
    private GameObject p_undoButtonRoot;
    private GameObject p_nextLevelButtonRoot;

    /// <summary>
    /// Parsed level XML. Init parses it on a fresh load and reuses it on a repeat, so repeating
    /// replays the same document.
    /// </summary>
    protected XmlDocument p_levelDoc;

    /// <summary>
    /// Ease curves for the first camera move away from the old level and for the last move into the
    /// new one in SmoothTransitionToNextLevel.
    /// </summary>
    [SerializeField]
    private AnimationCurve transitionStartCurve;
    [SerializeField]
    private AnimationCurve transitionEndCurve;

    /// <summary>
    /// Anchor for the side cages and for the transition's fallback positions at ±22.5.
    /// </summary>
    [SerializeField]
    protected Transform p_middleCageTransform;

    /// <summary>
    /// Animations whose speed follows the time scale. InitArrays rebuilds this list from
    /// assetsHolder, and InstantiateMachineParts extends it with machine root animations.
    /// </summary>
    [SerializeField]
    private List<Animation> p_backgroundAnimations;
    /// <summary>
    /// Created by InstantiateCageElements only for widths of 30 or more. While these are still
    /// null, SmoothTransitionToNextLevel uses fixed positions instead.
    /// </summary>
    protected GameObject[] p_leftCageElements; // tree
    protected GameObject[] p_rightCageElements; // moon

    #region Post processing
    [SerializeField]
    protected GrayscaleEffect activePauseEffect;
    [SerializeField]
    protected SunShafts sunShaftsScript;
    [SerializeField]
    private ScreenOverlay screenOverlayScript;
    #endregion
    #endregion

    #region Private variables

    /// <summary>
    /// Set only through SetActivePause, which also passes the state to the mice, rats, bricks and
    /// reel.
    /// </summary>
    public bool isActivePause;
    /// <summary>
    /// When true, OptimizeLiquidMeshes sets the element meshes but skips building the merged liquid
    /// meshes.
    /// </summary>
    public bool isEditor = false;
    /// <summary>
    /// Loop flag and re-entry guard of Update_GlobalFall. A new loop starts only while it is false,
    /// and clearing it ends the running loop after its current wait.
    /// </summary>
    protected bool checkingGravity;
    /// <summary>
    /// Set at the end of GameOver's presentation. It blocks a second presentation and is checked by
    /// EndLevel and ReturnToMainMenu.
    /// </summary>
    private bool levelEnded;
    /// <summary>
    /// Set as GameOver begins. From then on, active pause, speed changes and destroy mode are
    /// refused.
    /// </summary>
    private bool gameOverCoroutineStarted;
    /// <summary>
    /// False while Init runs and during the transition. The play button, ReleaseMice and destroy
    /// mode wait for it, and SmoothTransitionToNextLevel keeps scrolling until it turns true.
    /// </summary>
    private bool levelLoaded;
    /// <summary>
    /// Set by LoadNextLevel and cleared at the end of SmoothTransitionToNextLevel. While it is set,
    /// Init skips the cat, camera, brick holder and interface steps, which the transition runs
    /// itself after the camera arrives.
    /// </summary>
    private bool transitioningToNextLevel;
    /// <summary>
    /// Remembers 3x speed, so HidePauseMenu and SetActivePause can restore the time scale and the
    /// speed button.
    /// </summary>
    private bool speedUp;
    protected Camera[] allCameras;

    public TextMesh levelNumberLabel;
    public TextMesh starCounterLabel;
    public TextMesh miceCounterLabel;
    /// <summary>
    /// numberOfStarsAtStart starts at 0 and ShowStars counts it up as each star appears, so it
    /// equals the star total only after the intro. If it is zero at game over, the summary prefab
    /// without the star animation is used. numberOfMiceAtStart is the size of p_mouseArray right
    /// after loading.
    /// </summary>
    private int numberOfStarsAtStart;
    private int numberOfMiceAtStart;

    /// <summary>
    /// While this presenter object exists, GameOver waits and the repeat and pause buttons do
    /// nothing.
    /// </summary>
    public GameObject p_newFeaturePresenter;
    private GameObject p_newFeaturePresenterPrefab;
    /// <summary>
    /// Created in GameOver and destroyed by ClearSummaryScreen, which ClearAll calls.
    /// </summary>
    private GameObject p_summaryScreen;
    private S_SummaryScreen p_summaryScreenScript;
    [SerializeField]
    private GameObject p_summaryScreenPrefab;
    [SerializeField]
    private GameObject p_summaryScreenNoAnimaPrefab;
    #endregion

    #region Reference variables
    /// <summary>
    /// The first instance wins in Awake; other code reads it through instance().
    /// </summary>
    protected static S_Brick_Manager Instance;
    protected S_LevelLoader p_levelLoaderScript;
    private S_Cheese cheeseScript;
    private S_MusicController musicControllerScript;
    private S_Reel reelScript;
    private S_SaveManager saveManagerScript;
    #endregion

    #region Private variables
    /// <summary>
    /// True from Start until the first Init completes. During that first load, solids and bricks
    /// are built in one frame; later loads use the coroutine versions, which spread the work over
    /// several frames.
    /// </summary>
    private bool firstLevelAfterSceneLoad;
    /// <summary>
    /// Last pitch set on the piston loop by PlayMachineAnimations.
    /// </summary>
    private int desiredMachineAudioPitch;
    /// <summary>
    /// True while an undo restore is running. It blocks active pause, a second undo and the win
    /// check in UpdateMiceLabel.
    /// </summary>
    private bool loadingLastState;
    /// <summary>
    /// Control flag and last reading of GetTransformSpeed.
    /// </summary>
    private bool checkingTransformSpeed;
    private Vector3 checkedTransformSpeed;
    #endregion

    /// <summary>
    /// Turning active pause on needs a loaded level with the cheese out and no game over,
    /// transition or undo in progress. Turning it off is accepted whenever it is on.
    /// </summary>
    public void ToggleActivePause()
    {
        if (!isActivePause && !gameOverCoroutineStarted && !transitioningToNextLevel
            && levelLoaded && !loadingLastState && cheeseScript.p_cheeseOut)
        {
            SetActivePause(true);
        }
        else if (isActivePause)
        {
            SetActivePause(false);
        }
    }

    public void SetActivePause(bool setActivePauseTo)
    {
        // The on/off sound plays only when the state actually changes. Everything below runs on
        // every call, so passing the current value again re-applies it.
        if (setActivePauseTo != isActivePause)
        {
            if (setActivePauseTo)
            {
                AudioController.Play("ActivePauseOn");
            }
            else
            {
                AudioController.Play("ActivePauseOff");
            }
        }

        isActivePause = setActivePauseTo;
        activePauseEffect.enabled = setActivePauseTo;

        reelScript.ToggleActivePause(isActivePause);
        SetEnviromentAnimationSpeed(isActivePause);

        // Mice, rats and bricks are each told the new state. These are the lists that InitArrays
        // rebuilds and the Add… methods fill.
        foreach (S_Mouse curMouse in p_mouseArray)
        {
            curMouse.SetActivePause(isActivePause);
        }

        foreach (S_Rat curRat in p_ratArray)
        {
            curRat.SetActivePause(isActivePause);
        }

        foreach (S_Brick curBrick in p_activeBrickArray)
        {
            curBrick.SetActivePause(isActivePause);
        }

        if (isActivePause)
        {
            p_activePauseToggleBtn.SetToggleState(1);
            // Stops the gravity loop after its current wait. The resume branch starts a fresh
            // Update_GlobalFall, which runs only if this flag is false again.
            checkingGravity = false;
            // The speed toggle is disabled, reset and hidden while paused; on resume it is
            // restored to match speedUp.
            p_speedToggleBtn.controlIsEnabled = false;
            p_speedToggleBtn.collider.enabled = false;
            p_speedDisabledObject.SetActive(true);
            p_speedToggleBtn.SetToggleState(0);
            p_speedToggleBtnRoot.SetActive(false);
        }
        else
        {
            p_speedToggleBtnRoot.SetActive(true);
            p_speedToggleBtn.controlIsEnabled = true;
            p_speedToggleBtn.collider.enabled = true;
            p_speedDisabledObject.SetActive(false);
            p_activePauseToggleBtn.SetToggleState(0);
            // Restarting gravity here relies on the pause branch having cleared checkingGravity.
            // If the loop is still running, the new coroutine exits at once.
            StartCoroutine(Update_GlobalFall());

            if (speedUp)
            {
                p_speedToggleBtn.SetToggleState(1);
            }
            else
            {
                p_speedToggleBtn.SetToggleState(0);
            }
        }
    }

    protected virtual void Awake()
    {
        // In the editor, level data comes only from S_LevelLoader. Without one, the scene returns
        // to the main menu and this object is destroyed.
        if (Application.isEditor && (S_LevelLoader.instance() == null))
        {
            ReturnToMainMenu();
            Destroy(gameObject);
        }

        p_levelLoaderScript = S_LevelLoader.instance();
        // Level identity is copied only for premade levels; custom and editor levels keep -1 for
        // both numbers.
        if (p_levelLoaderScript.playingPremadeLevel)
        {
            worldNumber = p_levelLoaderScript.GetWorldNumber();
            levelNumber = p_levelLoaderScript.GetLevelNumber();
            levelXML = p_levelLoaderScript.GetLevelXML();
        }
        // Singleton rule: a second manager destroys its own GameObject and leaves the existing
        // Instance in place.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        LoadPrefabsForCurrentWorld();
        // Each cached root is the button's parent, except for the next-level button, which is its
        // own root. The scene hierarchy has to keep that layout.
        p_speedToggleBtnRoot = p_speedToggleBtn.transform.parent.gameObject;
        p_destroyToggleBtnRoot = p_destroyToggleBtn.transform.parent.gameObject;
        p_playButtonRoot = p_playButton.transform.parent.gameObject;
        p_undoButtonRoot = p_undoButton.transform.parent.gameObject;
        p_nextLevelButtonRoot = p_nextLevelButton.gameObject;
        p_activePauseButtonRoot = p_activePauseToggleBtn.transform.parent.gameObject;
    }

    public void SetGameButtonMapping()
    {
        gameButtonMapping.SetThisButtonMapping();
    }
    /// <summary>
    /// The quit button is relabelled and rewired depending on how the level was launched. From the
    /// editor it returns to editing; otherwise it calls ReturnToMainMenu, with a label for premade
    /// or custom levels. methodToInvoke holds a method name, so renaming either target breaks the
    /// button.
    /// </summary>
    protected virtual void Start()
    {
        SetGameButtonMapping();

        firstLevelAfterSceneLoad = true;

        gridScript = S_Grid.instance();
        musicControllerScript = S_MusicController.instance();
        if (S_LevelLoader.instance().playingFromEditor)
        {
            quitToMenuTextMeshScript.localsKey = "returnToEdit";
            quitToMenuControl.textLabel.text = S_Locals.instance.GetCurrentLanguageString("returnToEdit");
            UIButton curButton = (UIButton)quitToMenuControl.p_control;
            curButton.methodToInvoke = "ReturnToEditorFromButton";
        }
        else
        {
            if (S_LevelLoader.instance().playingPremadeLevel)
            {
                quitToMenuTextMeshScript.localsKey = "quitToMenu";
                quitToMenuControl.textLabel.text = S_Locals.instance.GetCurrentLanguageString("quitToMenu");
            }
            else
            {
                quitToMenuTextMeshScript.localsKey = "returnToEditorList";
                quitToMenuControl.textLabel.text = S_Locals.instance.GetCurrentLanguageString("returnToEditorList");
            }

            UIButton curButton = (UIButton)quitToMenuControl.p_control;
            curButton.methodToInvoke = "ReturnToMainMenu";
        }


        // Init runs as a coroutine because loading yields between steps and waits on other
        // coroutines.
        StartCoroutine(Init());
    }

    /// <summary>
    /// Copies the world-specific prefabs and the merged-mesh material from assetsHolder once; a
    /// non-null solidElementPrefab shows that this has already run.
    /// </summary>
    protected void LoadPrefabsForCurrentWorld()
    {
        if (solidElementPrefab == null)
        {
            solidElementPrefab = assetsHolder.StaticElement;
            cageLeftPrefab = assetsHolder.CageLeftPrefab;
            cageRightPrefab = assetsHolder.CageRightPrefab;
            machinePrefabs = assetsHolder.MachinePrefabs;

            p_staticElementMergedMesh.renderer.material = assetsHolder.MergedMeshMaterial;
        }
    }
    /// <summary>
    /// Builds or rebuilds the level. With repeat true, the same document is replayed: static and
    /// liquid elements stay, sun shafts cover the rebuild, and bricks snap in instead of animating.
    /// The order is: reset state and UI, set up arrays, load level contents, fetch the new cheese
    /// and reel, start gravity, then mark levelLoaded and reveal stars and destroy points.
    /// </summary>
    private IEnumerator Init(bool repeat = false)
    {
        levelLoaded = false;
        isActivePause = false;
        activePauseEffect.enabled = isActivePause;
        sunShaftsScript.enabled = false;

        if (p_levelLoaderScript.playingPremadeLevel)
        {
            // Example: world 1, level 4 gives 4 + 1 + 1 * 20 = 25.
            levelNumberLabel.text = S_Locals.instance.GetCurrentLanguageString("levelLabel") + 
                                    (levelNumber + 1 + worldNumber * 20).ToString();
        }
        else
        {
            levelNumberLabel.text = p_levelLoaderScript.currentLevelName;
        }

        InitAllCameras();

        if (!repeat)
        {
            // Only a fresh load re-parses the XML string from the level loader; repeats reuse
            // p_levelDoc.
            p_levelDoc = new XmlDocument();
            p_levelDoc.LoadXml( p_levelLoaderScript.currentLevelToLoadXmlString);
        }
        else
        {
            yield return StartCoroutine(ShowShafts());
        }

        string mode = p_levelDoc.GetElementsByTagName("level")[0].Attributes[0].Value;
        SetUndoButtonEnabled(false);
        // InitArrays has to run before loading, since loading fills the grids and lists it
        // creates.
        InitArrays(repeat);

        // Per-level flags are reset here. The gravity flag has to be false so Update_GlobalFall
        // can start its loop later in this method.
        gameOverCoroutineStarted = false;
        levelEnded = false;
        checkingGravity = false;
        p_destroyMode = false;
        p_brickToDestroyTransform = null;
        p_pauseToggleBtn.SetToggleState(0);
        p_speedToggleBtn.SetToggleState(0);
        // Time scale and speed state return to normal before loading, so a repeat after 3x play
        // starts at normal speed.
        Time.timeScale = 1f;

        SetEnviromentAnimationSpeed(false);
        speedUp = false;
        S_MiniMap.instance().ClearIcons();
        p_gameOverPanel.Dismiss();
        p_winPanel.Dismiss();
        p_pauseMenuOverlay.Dismiss();
        p_pauseButtons.Dismiss();
        p_gameOverEditorModePanel.Dismiss();
        p_optionsButtons.Dismiss();

        // The cheese and reel singletons are read only after loading, because ClearAll destroyed
        // the previous ones and the level load spawns new ones.
        yield return StartCoroutine(LoadLevelFromFile(repeat));
        cheeseScript = S_Cheese.instance();
        reelScript = S_Reel.instance();
        StartManagePlayAndSpeedButtonCoroutine();
        DisableActivePauseButton();

        // During a transition, these steps run later in SmoothTransitionToNextLevel, after the
        // camera has reached the new level.
        if (!transitioningToNextLevel)
        {
            S_Cat.instance().SetState(S_Cat.CatState.SHOW, repeat);
            InitCameraValues(repeat);

            if (S_Settings.Instance.tutorialsDisabled)
            {
                if (repeat)
                {
                    S_BrickHolder.instance().BringBricksInstantly();
                }
                else
                {
                    StartCoroutine(S_BrickHolder.instance().BringBricks());
                }
            }
            else
            {
                // With tutorials on, the bricks are not brought in for level 0 of world 0, where
                // levelNumber + worldNumber is 0. Custom levels have -1 + -1 and do get bricks.
                if (levelNumber + worldNumber != 0)
                {
                    if (repeat)
                    {
                        S_BrickHolder.instance().BringBricksInstantly();
                    }
                    else
                    {
                        StartCoroutine(S_BrickHolder.instance().BringBricks());
                    }
                }
            }

            StartCoroutine(InitInterface());
        }

        // Reset to 0 because ShowStars counts it up again as the stars appear.
        numberOfStarsAtStart = 0;
        numberOfMiceAtStart = p_mouseArray.Count;
        p_destroyTimesCounterLabel.text = "0";

        UpdateStarAndMiceLabels();
        StopMachineAnimations();
        StartCoroutine(Update_GlobalFall());

        // Hides the destroy button only when the level has no charges and no tokens;
        // CheckIfDestroyToggleButtonActive handles the other states.
        if (!IsDestroyAvailableInLevel())
        {
            GetDestroyButtonRoot().SetActive(false);
        }
        p_speedDisabledObject.SetActive(false);

        // A repeat fades the sun shafts back out. A fresh load hides the loading panel and waits
        // half a second before enabling play.
        if (repeat)
        {
            yield return StartCoroutine(HideShafts());
        }
        else
        {
            p_levelLoaderScript.HideLoadingPanel();
            yield return StartCoroutine(WaitForTime(0.5f));
        }

        levelLoaded = true;
        // The tools panel stays hidden in the first level while tutorials are on.
        if (levelNumber != 0 || worldNumber != 0 || S_Settings.Instance.tutorialsDisabled)
        {
            RevealToolsPanel();
        }
        firstLevelAfterSceneLoad = false;

        // SFX were paused during the transition scroll, so they are resumed before the music
        // starts.
        AudioController.UnpauseCategory("SFX");
        musicControllerScript.InitGame(GameMode.Puzzle, repeat);

        // Stars and destroy points are revealed last. During a transition,
        // SmoothTransitionToNextLevel reveals them after its final camera move.
        if (!transitioningToNextLevel)
        {
            yield return StartCoroutine(ShowStars());
            yield return StartCoroutine(ShowDestroyPoints());
        }
    }

    /// <summary>
    /// The minimap is built first because placing the highlight needs it. Wide levels put the
    /// camera and the highlight at the left end (0); levels at minimum width centre the highlight
    /// (0.5).
    /// </summary>
    private IEnumerator InitInterface()
    {
        yield return StartCoroutine(S_MiniMap.instance().InitMiniMap(p_arrayWidth));
        if (p_arrayWidth > p_minArrayWidth)
        {           
            if (!transitioningToNextLevel)
            {
                S_Camera_Drag.instance().MoveCameraTo(0);
            }
            S_MiniMap.instance().SetHighlightPositionFromCameraDrag(0);
        }
        else
        {
            S_MiniMap.instance().SetHighlightPositionFromCameraDrag(0.5f);
        }

        RevealInfoPanel();
        RevealMiniMapPanel();
    }

    protected void InitAllCameras()
    {
        allCameras = p_mainCameraTransform.GetComponentsInChildren<Camera>();
    }

    /// <summary>
    /// Only wide levels get a drag range. 7.5 is half of p_minArrayWidth, so start and end are the
    /// centres of the leftmost and rightmost 15-unit spans: a grid at x 0 with localScale.x 40
    /// gives start -12.5 and end 12.5. Narrow levels disable dragging.
    /// </summary>
    protected void InitCameraValues(bool repeat)
    {
        if (IsCameraMoveAvailable())
        {
            S_Camera_Drag.instance().enabled = true;
            Transform gridTransform = gridScript.GetTransform();
            p_mainCameraStartPosition = new Vector3(gridTransform.position.x - gridTransform.localScale.x / 2 + 7.5f,
                                            p_mainCameraTransform.position.y,
                                            p_mainCameraTransform.position.z);
            // On a repeat, the camera snaps to the start position at once. The end position is
            // computed afterwards, from the same y and z.
            if (repeat)
            {
                p_mainCameraTransform.position = p_mainCameraStartPosition;
            }

            p_mainCameraEndPosition = new Vector3(gridTransform.position.x + gridTransform.localScale.x / 2 - 7.5f,
                                                  p_mainCameraTransform.position.y,
                                                  p_mainCameraTransform.position.z);
            S_Camera_Drag.instance().Init(this);
        }
        else
        {
            S_Camera_Drag.instance().enabled = false;
        }
    }
    /// <summary>
    /// Tears down the level's contents. With repeat true, the static and liquid grids and their
    /// merged meshes stay, and liquids only reset their electric state. Otherwise every grid
    /// element and merged mesh is cleared as well. Actors, bricks, collectibles, screens, music,
    /// brick holder, reel and cheese are cleared in both cases.
    /// </summary>
    private void ClearAll(bool repeat = false)
    {
        StopMachineAnimations();
        S_Camera_Drag.instance().StopUpdate();
        levelStates.Clear();

        int i = 0;
        int j = 0;

        if (!repeat)
        {
            // Loops count down from the last index, as do the list loops below. That way, an item
            // that removes itself from its list during the call does not shift the items still to
            // visit.
            i = p_arrayWidth - 1;
            for (; i > -1; i--)
            {
                j = p_arrayHeight - 1;
                for (; j > -1; j--)
                {
                    if (p_arrayElements[i, j] != null)
                    {
                        p_arrayElements[i, j].DestroyObject();
                    }

                    if (liquidElements[i, j] != null)
                    {
                        liquidElements[i, j].DestroyObject();
                    }
                }
            }
            p_staticElementMeshes.Clear();
            p_staticElementMergedMesh.sharedMesh.Clear();

            p_liquidFrameElementMeshes.Clear();
            p_liquidFrameMergedMesh.sharedMesh.Clear();

            // Water and acid merged meshes are built only at quality level 0, so they are cleared
            // only there too.
            if (QualitySettings.GetQualityLevel() < 1)
            {
                p_waterElementMeshes.Clear();
                p_waterElementMergedMesh.sharedMesh.Clear();

                p_acidElementMeshes.Clear();
                p_acidElementMergedMesh.sharedMesh.Clear();
            }

            // Clearing the feature prefab keeps the next level's GameOver from showing the
            // previous level's presenter.
            p_newFeaturePresenterPrefab = null;

            arcadebrickTypes.Clear();

            p_backgroundAnimations.Clear();
        }
        else
        {
            i = p_arrayWidth - 1;
            for (; i > -1; i--)
            {
                j = p_arrayHeight - 1;
                for (; j > -1; j--)
                {
                    if (liquidElements[i, j] != null)
                    {
                        liquidElements[i, j].ResetIsElectric();
                    }
                }
            }
        }

        ClearSummaryScreen();

        i = p_ratArray.Count - 1;
        for (; i > -1; i--)
        {
            p_ratArray[i].DestroyObject();
        }

        i = p_mouseArray.Count - 1;
        for (; i > -1; i--)
        {
            p_mouseArray[i].Clear();
        }
        // Mice are cleared one by one before the list itself is emptied; rats are destroyed the
        // same way.
        p_mouseArray.Clear();
        p_ratArray.Clear();

        i = p_activeBrickArray.Count - 1;
        for (; i > -1; i--)
        {
            p_activeBrickArray[i].DeleteImmediately();
        }
        p_activeBrickArray.Clear();

        i = p_stars.Count - 1;
        for (; i > -1; i--)
        {
            p_stars[i].DeleteObject();
        }
        p_stars.Clear();
        p_starsCollected = 0;
        p_destroyTimesCounterLabel.text = "0";

        i = p_destroyCollectibles.Count - 1;
        for (; i > -1; i--)
        {
            if (p_destroyCollectibles[i].gameObject)
            {
                Destroy(p_destroyCollectibles[i].gameObject);
            }
        }
        p_destroyCollectibles.Clear();

        i = p_screens.Count - 1;
        for (; i > -1; i--)
        {
            Destroy(p_screens[i]);
        }

        // The reel and cheese singletons are destroyed so the next load creates fresh ones, which
        // Init then reads.
        StartCoroutine(musicControllerScript.Clear(repeat));
        S_BrickHolder.instance().Clear();
        S_Reel.DestroyInstance();
        S_Cheese.DestroyInstance();
    }

    /// <summary>
    /// Restarts the level (repeat true) or moves to the one LoadNextLevel already selected. All
    /// running tweens are completed and all coroutines on this object are stopped first. This also
    /// kills the gravity loop with checkingGravity still true; Init resets that flag before
    /// restarting gravity.
    /// </summary>
    private void ReloadLevel(bool repeat)
    {
        HOTween.Complete();

        loadingLastState = false;

        if (p_destroyMode)
        {
            DisableDestroyMode();
        }

        StopAllCoroutines();

        // A repeat clears in place and re-inits. A next-level load leaves both clearing and Init
        // to the transition coroutine.
        if (repeat)
        {
            ClearAll(repeat);
            StartCoroutine(Init(true));
        }
        else
        {
            StartCoroutine(SmoothTransitionToNextLevel());
        }
    }

    public void ClearSummaryScreen()
    {
        if (p_summaryScreen)
        {
            p_summaryScreenScript = null;
            Destroy(p_summaryScreen);
        }
    }
    /// <summary>
    /// Scrolls the camera right through temporary cages while the next level loads. Three cages are
    /// spawned past the right side and the camera eases to the last one. Then clearing and Init
    /// start, and the camera keeps scrolling at the speed the ease ended with until levelLoaded
    /// turns true. Finally the camera jumps to the left of the new level and eases in, and the
    /// temporary cages are destroyed.
    /// </summary>
    private IEnumerator SmoothTransitionToNextLevel()
    {
        yield return StartCoroutine(S_BrickHolder.instance().HideBricks());

        levelLoaded = false;

        // Move the screen to the right to reveal the new level - we need to spawn new cages and reset the screen after
        int i = 0;
        float moveTime = 1.5f;
        List<GameObject> tempCageObjects = new List<GameObject>();

        Vector3 tempObjectsPos;
        if (p_rightCageElements != null)
        {
            // Arcade mode as a base, premade levels may differ
            tempObjectsPos = p_rightCageElements[p_rightCageElements.Length - 1].transform.position + new Vector3(15f, 0f, 0f);
        }
        else
        {
            // Without side cages, the first temporary cage goes at 22.5, where a first side cage
            // would sit.
            tempObjectsPos = new Vector3(22.5f, p_middleCageTransform.position.y, p_middleCageTransform.position.z);
        }

        while (i != 3)
        {
            // Mathf.Min(i, 1) keeps the first cage at the start position and spaces the next two
            // 15 apart. Starting from 22.5, the cages land at 22.5, 37.5 and 52.5.
            tempObjectsPos = tempObjectsPos + new Vector3(15f, 0f, 0f) * Mathf.Min(i, 1);
            tempCageObjects.Add(Instantiate(cageRightPrefab, tempObjectsPos, Quaternion.identity) as GameObject);
            i++;
        }

        // The camera's first target is the x of the last temporary cage.
        Vector3 firstCameraMovePos = new Vector3(tempObjectsPos.x, p_mainCameraTransform.position.y, p_mainCameraTransform.position.z);

        // GetTransformSpeed samples the camera's speed every frame during the ease. Its last
        // sample before stopping is the pace the scrolling keeps.
        StartCoroutine(GetTransformSpeed(p_mainCameraTransform));
        yield return StartCoroutine(HOTween.To(p_mainCameraTransform, moveTime,
                new TweenParms().Prop("position", firstCameraMovePos).Ease(transitionStartCurve)).WaitForCompletion());
        checkingTransformSpeed = false;
        // The sampled x is negative for rightward motion, so its absolute value is used.
        float speedInUnitsPerSecond = Mathf.Abs(checkedTransformSpeed.x);

        ClearAll(false);
        StartCoroutine(S_Cat.instance().Show(false));
        // Init starts here and runs alongside the scrolling. It sets levelLoaded when done, which
        // ends the loop below.
        StartCoroutine(Init());

        float unitsToTraverseInSingleStep = 15f;

        AudioController.PauseCategory("SFX", 0.4f);
        // Each step spawns a cage 15 units ahead and moves the camera 15 units from its current
        // position, taking 15 / speed seconds. At 20 units per second, a step takes 0.75 s.
        while (!levelLoaded)
        {
            tempObjectsPos = tempObjectsPos + new Vector3(unitsToTraverseInSingleStep, 0f, 0f);
            tempCageObjects.Add(Instantiate(cageRightPrefab, tempObjectsPos, Quaternion.identity) as GameObject);
            
            yield return StartCoroutine(HOTween.To(p_mainCameraTransform, unitsToTraverseInSingleStep / speedInUnitsPerSecond,
                new TweenParms().Prop("position", new Vector3(unitsToTraverseInSingleStep, 0, 0), true).Ease(EaseType.Linear)).WaitForCompletion());
        }
        AudioController.UnpauseCategory("SFX", 0.4f);
        // Three cages are then placed to the left of the new level, starting from its own left
        // cages if it has them, or from -22.5 otherwise. The camera then jumps to the leftmost
        // one.
        if (p_leftCageElements != null)
        {
            tempObjectsPos = p_leftCageElements[p_leftCageElements.Length - 1].transform.position - new Vector3(15f, 0f, 0f);
        }
        else
        {
            tempObjectsPos = new Vector3(-22.5f, p_middleCageTransform.position.y, p_middleCageTransform.position.z);
        }
        i = 0;
        while (i != 3)
        {
            tempObjectsPos = tempObjectsPos - new Vector3(15f, 0f, 0f) * Mathf.Min(i, 1);
            tempCageObjects.Add(Instantiate(cageLeftPrefab, tempObjectsPos, Quaternion.identity) as GameObject);
            i++;
        }

        p_mainCameraTransform.position = new Vector3(tempObjectsPos.x, p_mainCameraTransform.position.y, p_mainCameraTransform.position.z);
        InitCameraValues(false);
        Vector3 targetPos = Vector3.zero;
        // Wide levels end at the drag start; narrow ones end at the midpoint between start and
        // end.
        if (p_arrayWidth > p_minArrayWidth)
        {
            targetPos = p_mainCameraStartPosition;
            S_MiniMap.instance().SetHighlightPositionFromCameraDrag(0);
        }
        else
        {
            targetPos = (p_mainCameraStartPosition + p_mainCameraEndPosition) / 2;
        }

        yield return StartCoroutine(HOTween.To(p_mainCameraTransform, moveTime,
            new TweenParms().Prop("position", targetPos).Ease(transitionEndCurve)).WaitForCompletion());

        i = tempCageObjects.Count - 1;
        for (; i >= 0; i--)
        {
            Destroy(tempCageObjects[i]);
        }
        tempCageObjects.Clear();

        // Cleared only after the camera arrives. The cat, brick holder, interface and tools steps
        // that Init skipped run below.
        transitioningToNextLevel = false;
        
        StartCoroutine(S_BrickHolder.instance().BringBricks());
        S_Cat.instance().SetState(S_Cat.CatState.SHOW, false);
        StartCoroutine(InitInterface());
        RevealToolsPanel();
        yield return StartCoroutine(ShowStars());
        yield return StartCoroutine(ShowDestroyPoints());
    }
    /// <summary>
    /// Ignored while a feature presenter is open. Any held brick is destroyed and stats are saved
    /// before the reload.
    /// </summary>
    public void RepeatLevelFromButton()
    {
        if (p_newFeaturePresenter == null)
        {            
            gameButtonMapping.SetThisButtonMapping();
            HideToolsPanel();
            HideInfoPanel();
            HidePauseMenu();
            HideMiniMapPanel();
            p_winPanel.Dismiss();
            p_gameOverPanel.Dismiss();

            if (actualBrick)
            {
                actualBrickScript.DestroyBrick(S_BrickTile.TileDestroyType.DESTROY);
            }

            S_StatsInLevel.instance().SaveStats();
            ReloadLevel(true);
        }
    }
    /// <summary>
    /// Undo is refused once every mouse in the list has finished, which also holds for an empty
    /// list, and while the brick holder is moving. Pending moveBrickButtons tweens are completed
    /// before the undo starts.
    /// </summary>
    public void UndoFromButton()
    {
        bool allMiceFinished = true;
        foreach (S_Mouse curMouse in p_mouseArray)
        {
            if (!curMouse.HasFinishedLevel())
            {
                allMiceFinished = false;
                break;
            }
        }

        if (allMiceFinished)
        {
            return;
        }

        if (!S_BrickHolder.instance().moving)
        {
            HOTween.Complete("moveBrickButtons");
            StartCoroutine(UndoCoroutine());
        }
    }
    /// <summary>
    /// Freezes the game with time scale 0, pauses SFX and drops the music to a third of the set
    /// volume. Ignored while a feature presenter is open.
    /// </summary>
    public void ShowPauseMenu()
    {
        if (p_newFeaturePresenter == null)
        {
            Time.timeScale = 0f;
            AudioController.PauseCategory("SFX");
            AudioController.SetCategoryVolume("Music", S_Settings.Instance.GetMusicVolume() / 3f);
            S_Camera_Drag.instance().StopUpdate();
            p_pauseMenuOverlay.Reveal();
            p_pauseButtons.BringIn();
            pauseButtonMapping.SetThisButtonMapping();
        }
    }
    /// <summary>
    /// Restores the time scale to 3 or 1 according to speedUp and restarts the held brick's
    /// mouse-follow coroutine. Camera drag resumes only for wide levels.
    /// </summary>
    public void HidePauseMenu()
    {
        p_optionsButtons.Dismiss();
        p_pauseToggleBtn.SetToggleState("Normal");

        if (speedUp)
        {
            Time.timeScale = 3f;
        }
        else
        {
            Time.timeScale = 1f;
        }

        if (actualBrickScript != null)
        {
            StartCoroutine(actualBrickScript.Update_FollowMouse());
        }


        AudioController.UnpauseCategory("SFX");
        AudioController.SetCategoryVolume("Music", S_Settings.Instance.GetMusicVolume());
        p_pauseMenuOverlay.Dismiss();
        p_pauseButtons.Dismiss();
        if (p_arrayWidth > p_minArrayWidth)
        {
            S_Camera_Drag.instance().StartUpdate();
        }

        SetGameButtonMapping();
    }

    /// <summary>
    /// The options and pause button sets replace each other, and the button mapping follows
    /// whichever set is visible.
    /// </summary>
    public void ShowOptionsFromButton()
    {
        p_pauseButtons.Dismiss();
        p_optionsButtons.BringIn();
        optionsButtonMapping.SetThisButtonMapping();
    }

    public void HideOptionsFromButton()
    {
        p_pauseButtons.BringIn();
        p_optionsButtons.Dismiss();
        pauseButtonMapping.SetThisButtonMapping();
    }

    /// <summary>
    /// Advances levelNumber and asks the loader for that level. When SetLevelNumber returns false,
    /// the player goes back to the menu instead of transitioning. PistonLoop fades out over 2 s.
    /// </summary>
    private void LoadNextLevel()
    {
        p_winPanel.Hide();
        gameButtonMapping.SetThisButtonMapping();
        AudioController.Stop("PistonLoop", 2f);
        levelNumber += 1;
        if (Time.timeScale > 1.1f)
        {
            ChangeTimeScale();
        }
        if (p_levelLoaderScript.SetLevelNumber(levelNumber, true))
        {
            levelXML = p_levelLoaderScript.GetLevelXML();
            transitioningToNextLevel = true;
            ReloadLevel(false);
        }
        else
        {
            ReturnToMainMenu();
        }
    }

    /// <summary>
    /// Invoked by name through the quit button's methodToInvoke, which Start sets.
    /// </summary>
    public void ReturnToEditorFromButton()
    {
        gameButtonMapping.SetThisButtonMapping();
        p_levelLoaderScript.LoadCustomLevel(p_levelLoaderScript.currentLevelName, 0, S_LevelLoader.LoadType.EDIT);
    }

    /// <summary>
    /// On a fresh load, the width is read and clamped, the grid is initialised, and the grid arrays
    /// and mesh lists are created; a repeat keeps all of these. The actor, brick, collectible,
    /// screen and background animation lists are recreated on every call.
    /// </summary>
    protected virtual void InitArrays(bool repeat)
    {
        if (!repeat)
        {
            XmlNode size = p_levelDoc.GetElementsByTagName("width")[0];
            p_arrayWidth = int.Parse(size.Attributes[0].Value);
            // A width of 12 becomes 15; 40 stays 40.
            if (p_arrayWidth < p_minArrayWidth)
            {
                p_arrayWidth = p_minArrayWidth;
            }
            // gridScript.Init runs after p_arrayWidth is final and before the grid's position is
            // read below.
            gridScript.Init(this);

            // arrayHalfWidth uses float division, so 15 gives 7.5. arrayHalfHeight is 10 / 2 = 5.
            arrayHalfWidth = p_arrayWidth / 2f;
            arrayHalfHeight = p_arrayHeight / 2;

            // Lower-left corner: a grid at x 0 with width 15 gives gridHalfXpos -7.5, so column
            // 0's centre is -7.0 after the half-cell offset.
            gridHalfXpos = gridScript.GetTransform().position.x - arrayHalfWidth;
            gridHalfYpos = gridScript.GetTransform().position.y - arrayHalfHeight;

            arcadebrickTypes = new List<S_Brick.BrickType>();
            p_arrayElements = new S_ArrayElement[p_arrayWidth, p_arrayHeight];
            for (int i = 0; i < p_arrayWidth; i++)
            {
                for (int j = 0; j < p_arrayHeight; j++)
                {
                    p_arrayElements[i, j] = null;
                }
            }

            liquidElements = new S_LiquidElement[p_arrayWidth, p_arrayHeight];
            for (int i = 0; i < p_arrayWidth; i++)
            {
                for (int j = 0; j < p_arrayHeight; j++)
                {
                    liquidElements[i, j] = null;
                }
            }

            p_staticElementMeshes = new List<CombineInstance>();
            p_liquidFrameElementMeshes = new List<CombineInstance>();
            p_waterElementMeshes = new List<CombineInstance>();
            p_acidElementMeshes = new List<CombineInstance>();
        }

        p_activeBrickArray = new List<S_Brick>();
        p_mouseArray = new List<S_Mouse>();
        p_ratArray = new List<S_Rat>();
        p_stars = new List<S_Star>();
        p_destroyCollectibles = new List<S_DestroyCollectible>();
        p_screens = new List<GameObject>();

        // InstantiateMachineParts appends machine root animations after this rebuild.
        p_backgroundAnimations = new List<Animation>();
        p_backgroundAnimations.AddRange(assetsHolder.BackgroundAnimations);
    }

    /// <summary>
    /// Loads the level's contents in two passes over the levelElements children, then reads the
    /// puzzle data. The first pass fills the grids: solids, water and acid only on a fresh load,
    /// bricks every time, since ClearAll deleted them. After an end-of-frame wait, the second pass
    /// spawns the reel, mice, rats, stars, destroy tokens, cheese, screens and feature.
    /// </summary>
    private IEnumerator LoadLevelFromFile(bool repeat)
    {
        InstantiateCageElements();
        InstantiateMachineParts();

        XmlNode levelElements = p_levelDoc.GetElementsByTagName("levelElements")[0];

        foreach (XmlNode levelInfo in levelElements)
        {
            switch (levelInfo.Name)
            {
                case "solidElements":
                    if (!repeat)
                    {
                        if (firstLevelAfterSceneLoad)
                        {
                            InstantiateSolidElements(levelInfo);
                        }
                        else
                        {
                            yield return StartCoroutine(InstantiateSolidElementsCoroutine(levelInfo));
                        }
                    }
                    break;
                case "bricks":
                    if (firstLevelAfterSceneLoad)
                    {
                        InstantiateBrickInLevel(levelInfo);
                    }
                    else
                    {
                        yield return StartCoroutine(InstantiateBrickInLevelCoroutine(levelInfo));
                    }
                    break;
                case "waterElements":
                    if (!repeat)
                    {
                        InstantiateWaterElements(levelInfo);
                    }
                    break;
                case "acidElements":
                    if (!repeat)
                    {
                        InstantiateAcidElements(levelInfo);
                    }
                    break;
            }
        }

        // Everything from the first pass is in place before this wait, and the second pass starts
        // after it.
        yield return StartCoroutine(WaitForFrameEnd());

        // To ensure that the rat sensor will work right
        foreach (XmlNode levelInfo in levelElements)
        {                    
            switch (levelInfo.Name)
            {
                case "reel":
                    InstantiateReel(new Vector2(float.Parse(levelInfo.Attributes[0].Value),
                                                float.Parse(levelInfo.Attributes[1].Value)));
                    break;
                case "mice":
                    InstantiateMice(int.Parse(levelInfo.Attributes[0].Value));
                    break;
                case "rats":
                    InstantiateRats(levelInfo);
                    break;
                case "stars":
                    InstantiateStars(levelInfo);
                    break;
                case "destroys":
                    InstantiateDestroyCollectibles(levelInfo);
                    break;
                case "cheese":
                    InstantiateCheese(new Vector2(float.Parse(levelInfo.Attributes[0].Value),
                                                float.Parse(levelInfo.Attributes[1].Value)), false);
                    break;
                case "screens":
                    InstantiateScreen(levelInfo);
                    break;
                case "feature":
                    LoadNewFeaturePresenterPrefab(levelInfo);
                    break;
            }

            // These calls sit inside the second loop, so they run once per child node. Every node
            // reruns the tile-in-liquid check and, on a fresh load, the liquid mesh pass.
            foreach (S_Brick brick in p_activeBrickArray)
            {
                brick.CheckIfTilesInLiquid();
            }

            if (!repeat)
            {
                yield return StartCoroutine(OptimizeLiquidMeshes());
            }            
        }

        // Puzzle data: puzzleBricks fills the brick holder, and destroyTimes sets the charges
        // without updating the label; ShowDestroyPoints updates the label later.
        XmlNode puzzleData = p_levelDoc.GetElementsByTagName("puzzle")[0];
        foreach (XmlNode puzzleInfo in puzzleData)
        {
            switch (puzzleInfo.Name)
            {
                case "puzzleBricks":
                    yield return StartCoroutine(InstantiateBrickButtons(puzzleInfo));
                    break;
                case "destroyTimes":
                    SetDestroyTimes(puzzleInfo);
                    break;
            }
        }

        // Runs after both destroy tokens and charges are known, since the button's state depends
        // on both.
        CheckIfDestroyToggleButtonActive();
    }

    /// <summary>
    /// Places the two machines at column 0 and at the last column of row 0. If a machine already
    /// sits at column 0's x, both are kept and the method returns. Otherwise the old machines are
    /// destroyed and rebuilt. When machinePrefabs is not empty, it needs at least two entries.
    /// </summary>
    private void InstantiateMachineParts()
    {
        if (machinePrefabs.Length != 0)
        {

            if (machineGameObjects == null)
            {
                machineGameObjects = new GameObject[2];
            }

            if (machineGameObjects[0] != null)
            {
                // Mathf.Approximately compares the existing machine with column 0's x while
                // tolerating float rounding.
                if (Mathf.Approximately(machineGameObjects[0].transform.position.x, CalculateBrickPosition(Vector2.zero).x))
                {
                    return;
                }
                else
                {
                    foreach (GameObject curObject in machineGameObjects)
                    {
                        Destroy(curObject);
                    }
                }
            }
            for (int i = 0; i < 2; i++)
            {
                machineGameObjects[i] = Instantiate(machinePrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                Transform machineGameObjectTransform = machineGameObjects[i].transform;
                if (i == 0)
                {
                    machineGameObjectTransform.position = CalculateBrickPosition(Vector2.zero);
                }
                else
                {
                    machineGameObjectTransform.position = CalculateBrickPosition(new Vector2(p_arrayWidth - 1, 0));
                }

                Animation[] animations
                    = machineGameObjects[i].GetComponentsInChildren<Animation>();
                foreach (Animation anim in animations)
                {
                    // An Animation on the machine root joins the background animations. One on a
                    // child becomes the machine animation, and with several children the last one
                    // found is kept.
                    if (!anim.transform.Equals(machineGameObjectTransform))
                    {
                        p_machineAnimations[i] = anim;
                    }
                    else
                    {
                        p_backgroundAnimations.Add(anim);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Side cages are rebuilt only for widths of 30 or more, with width / 30 cages on each side: 45
    /// gives 1, 60 gives 2. Cage i sits 22.5 + 15 * i from the middle cage. Narrower levels leave
    /// the existing side cages as they are.
    /// </summary>
    protected virtual void InstantiateCageElements()
    {
        if (p_arrayWidth >= 30)
        {
            int amountNeeded = p_arrayWidth / 30;

            if (p_leftCageElements != null)
            {
                for (int i = 0; i < p_leftCageElements.Length; i++)
                {
                    Destroy(p_leftCageElements[i].gameObject);
                }
            }

            if (p_rightCageElements != null)
            {
                for (int i = 0; i < p_rightCageElements.Length; i++)
                {
                    Destroy(p_rightCageElements[i].gameObject);
                }
            }

            p_leftCageElements = new GameObject[amountNeeded];
            p_rightCageElements = new GameObject[amountNeeded];

            for (int i = 0; i < amountNeeded; i++)
            {
                p_leftCageElements[i] = Instantiate(cageLeftPrefab, p_middleCageTransform.position - Vector3.right * (sideCageDistance + 15f * i), Quaternion.identity) as GameObject;
                p_rightCageElements[i] = Instantiate(cageRightPrefab, p_middleCageTransform.position + Vector3.right * (sideCageDistance + 15f * i), Quaternion.identity) as GameObject;
            }
        }
    }
    /// <summary>
    /// Each solid receives Init with its index. A second pass sends SetMesh(true) once all solids
    /// exist. The merged mesh is then rebuilt from whatever AddStaticElementMesh has collected.
    /// </summary>
    private void InstantiateSolidElements(XmlNode solidElementsList)
    {
        GameObject staticElementObject;
        Vector2 solidElementArrayIndex;
        List<GameObject> staticElementsList = new List<GameObject>();

        foreach (XmlNode solidElementInfo in solidElementsList)
        {
            staticElementObject = Instantiate(solidElementPrefab) as GameObject;
            // Attributes 0 and 1 are the column and the row.
            solidElementArrayIndex.x = int.Parse(solidElementInfo.Attributes[0].Value);
            solidElementArrayIndex.y = int.Parse(solidElementInfo.Attributes[1].Value);

            staticElementObject.SendMessage("Init", solidElementArrayIndex);
            staticElementsList.Add(staticElementObject);
        }

        foreach (GameObject curGameObject in staticElementsList)
        {
            curGameObject.SendMessage("SetMesh", true);
        }

        p_staticElementMergedMesh.sharedMesh = new Mesh();
        p_staticElementMergedMesh.sharedMesh.CombineMeshes(p_staticElementMeshes.ToArray(), true, true);
    }

    /// <summary>
    /// Same result as InstantiateSolidElements, spread over frames. It yields after every
    /// levelLoadingStepCounter items, so with a counter of 10 and 35 solids it pauses after 10, 20
    /// and 30. The mesh pass walks the grid from the top-right instead of walking the spawned list.
    /// </summary>
    private IEnumerator InstantiateSolidElementsCoroutine(XmlNode solidElementsList)
    {
        List<GameObject> staticElementsList = new List<GameObject>();
        int stepCounter = 0;
        S_GlobalVariables globalVariables = S_GlobalVariables.instance();

        foreach (XmlNode solidElementInfo in solidElementsList)
        {
            GameObject staticElementObject = Instantiate(solidElementPrefab) as GameObject;
            Vector2 solidElementArrayIndex;
            solidElementArrayIndex.x = int.Parse(solidElementInfo.Attributes[0].Value);
            solidElementArrayIndex.y = int.Parse(solidElementInfo.Attributes[1].Value);

            staticElementObject.SendMessage("Init", solidElementArrayIndex);
            staticElementsList.Add(staticElementObject);

            stepCounter++;
            if (stepCounter == globalVariables.levelLoadingStepCounter)
            {
                stepCounter = 0;
                yield return null;
            }
        }

        stepCounter = 0;

        for (int i = p_arrayWidth - 1; i > -1; i--)
        {
            for (int j = p_arrayHeight - 1; j > -1; j--)
            {
                if (p_arrayElements[i, j] != null)
                {
                    p_arrayElements[i, j].SetMesh(true);
                    stepCounter++;

                    if (stepCounter == globalVariables.levelLoadingStepCounter)
                    {
                        stepCounter = 0;
                        yield return null;
                    }
                }
            }
        }

        p_staticElementMergedMesh.sharedMesh = new Mesh();
        p_staticElementMergedMesh.sharedMesh.CombineMeshes(p_staticElementMeshes.ToArray(), true, true);
    }

    /// <summary>
    /// Water elements only receive Init with their index; their meshes are set later in
    /// OptimizeLiquidMeshes. Acid elements below work the same way.
    /// </summary>
    private void InstantiateWaterElements(XmlNode waterElementsList)
    {
        GameObject waterElementObject;
        Vector2 waterElementArrayIndex;

        foreach (XmlNode waterElementInfo in waterElementsList)
        {
            waterElementObject = Instantiate(waterElementPrefab) as GameObject;
            waterElementArrayIndex.x = int.Parse(waterElementInfo.Attributes[0].Value);
            waterElementArrayIndex.y = int.Parse(waterElementInfo.Attributes[1].Value);

            waterElementObject.SendMessage("Init", waterElementArrayIndex);
        }
    }

    private void InstantiateAcidElements(XmlNode acidElementsList)
    {
        GameObject acidElementObject;
        Vector2 acidElementArrayIndex;

        foreach (XmlNode acidElementInfo in acidElementsList)
        {
            acidElementObject = Instantiate(acidElementPrefab) as GameObject;
            acidElementArrayIndex.x = int.Parse(acidElementInfo.Attributes[0].Value);
            acidElementArrayIndex.y = int.Parse(acidElementInfo.Attributes[1].Value);

            acidElementObject.SendMessage("Init", acidElementArrayIndex);
        }
    }

    // Liquid Meshes Optimization
    private IEnumerator OptimizeLiquidMeshes()
    {
        // Sets each liquid element's mesh, yielding every levelLoadingStepCounter elements. Then,
        // unless isEditor is set, it merges the frame meshes, plus the water and acid meshes at
        // quality level 0.
        int stepCounter = 0;
        for (int i = p_arrayWidth - 1; i > -1; i--)
        {
            for (int j = p_arrayHeight - 1; j > -1; j--)
            {
                if (liquidElements[i, j] != null)
                {
                    liquidElements[i, j].SetMesh(true);
                    stepCounter++;

                    if (stepCounter == S_GlobalVariables.instance().levelLoadingStepCounter)
                    {
                        stepCounter = 0;
                        yield return null;
                    }
                }
            }
        }
        if (!isEditor)
        {
            p_liquidFrameMergedMesh.sharedMesh = new Mesh();
            p_liquidFrameMergedMesh.sharedMesh.CombineMeshes(p_liquidFrameElementMeshes.ToArray(), true, true);

            if (QualitySettings.GetQualityLevel() < 1)
            {
                p_waterElementMergedMesh.sharedMesh = new Mesh();
                p_waterElementMergedMesh.sharedMesh.CombineMeshes(p_waterElementMeshes.ToArray(), true, true);

                p_acidElementMergedMesh.sharedMesh = new Mesh();
                p_acidElementMergedMesh.sharedMesh.CombineMeshes(p_acidElementMeshes.ToArray(), true, true);
            }
        }
    }

    /// <summary>
    /// Screens appear only while tutorials are on. Attribute values that do not parse as integers
    /// are skipped; valid ones are 1-based.
    /// </summary>
    private void InstantiateScreen(XmlNode stickerList)
    {
        if (!S_Settings.Instance.GetTutorialsDisabled())
        {
            GameObject screenObject;
            int screenNumber = 0;

            foreach (XmlNode screenInfo in stickerList)
            {
                if (int.TryParse(screenInfo.Attributes[0].Value, out screenNumber))
                {
                    // Screen 2 uses prefab index 1.
                    screenObject = Instantiate(p_screenPrefabs[screenNumber - 1]) as GameObject;
                    if (screenObject != null)
                    {
                        p_screens.Add(screenObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The attribute has to name a FeatureType; Enum.Parse throws on any other text. The prefab is
    /// only stored here, and GameOver instantiates it after a win.
    /// </summary>
    private void LoadNewFeaturePresenterPrefab(XmlNode newFeaturePresenterNode)
    {
        S_BrickPresenter.FeatureType curPresenterType
            = (S_BrickPresenter.FeatureType)(Enum.Parse(typeof(S_BrickPresenter.FeatureType),
                            newFeaturePresenterNode.Attributes[0].Value));
        int curFeatureIndex = (int)curPresenterType;
        p_newFeaturePresenterPrefab = p_featurePrefabs[curFeatureIndex];
    }

    /// <summary>
    /// Attributes are column, row, shape, type and rotation count. The prefab index is shape + 7 *
    /// type, and each rotation is one RotateTransform(false) step applied before the brick is
    /// inserted as ACTIVE.
    /// </summary>
    private void InstantiateBrickInLevel(XmlNode activeBricksList)
    {
        GameObject brickObject;
        XmlAttributeCollection brickInfo;
        Vector2 brickIndex;
        int prefabArrayIndex = 0;
        S_Brick brickScript;

        foreach (XmlNode brickNode in activeBricksList)
        {
            brickInfo = brickNode.Attributes;
            brickIndex = new Vector2(float.Parse(brickInfo[0].Value),
                                     float.Parse(brickInfo[1].Value));
            prefabArrayIndex = int.Parse(brickInfo[2].Value)
               + 7 * int.Parse(brickInfo[3].Value);
            brickObject = Instantiate(p_brickPrefabs[prefabArrayIndex]) as GameObject;
            brickScript = brickObject.GetComponent<S_Brick>();
            brickScript.SetMainTileIndexWithVector(brickIndex);
            brickScript.SetPrefabIndex(prefabArrayIndex);

            for (int i = 0; i < int.Parse(brickInfo[4].Value); i++)
            {
                brickScript.RotateTransform(false);
            }

            brickScript.InsertIntoActiveField(S_Brick.BrickStatus.ACTIVE);
        }
    }

    /// <summary>
    /// Same as InstantiateBrickInLevel(XmlNode), but it yields after each brick, creating one per
    /// frame.
    /// </summary>
    private IEnumerator InstantiateBrickInLevelCoroutine(XmlNode activeBrickList)
    {
        int prefabArrayIndex = 0;
        foreach (XmlNode brickNode in activeBrickList)
        {
            XmlAttributeCollection brickInfo = brickNode.Attributes;
            Vector2 brickIndex = new Vector2(float.Parse(brickInfo[0].
                                             Value), float.Parse(brickInfo[1].Value));

            prefabArrayIndex = (int.Parse(brickInfo[2].Value)) +
                (7 * int.Parse(brickInfo[3].Value));

            GameObject brickObject = Instantiate(p_brickPrefabs[prefabArrayIndex]) as GameObject;
            S_Brick brickScript = brickObject.GetComponent<S_Brick>();
            brickScript.SetMainTileIndexWithVector(brickIndex);
            brickScript.SetPrefabIndex(prefabArrayIndex);

            for (int i = 0; i < int.Parse(brickInfo[4].Value); i++)
            {
                brickScript.RotateTransform(false);
            }

            brickScript.InsertIntoActiveField(S_Brick.BrickStatus.ACTIVE);
            yield return null;
        }
    }

    /// <summary>
    /// Recreates a moving brick that was held when the snapshot was taken. It gets status AIR, is
    /// marked as already placed, has its ghost initialised and is put in hand and rotated before it
    /// starts following the mouse.
    /// </summary>
    private void InstantiateMovingBrickInHand(S_LevelState.MovingBrickInHandInfo movingBrickInHandStruct)
    {
        GameObject brickObject = Instantiate(p_brickPrefabs[movingBrickInHandStruct.prefabIndex]) as GameObject;
        S_MovingBrick brickScript = brickObject.GetComponent<S_MovingBrick>();
        brickScript.BrickManagerScript = this;
        brickScript.SetStatus(S_Brick.BrickStatus.AIR);
        brickScript.AlreadyPlacedInLevel = true;
        brickScript.InitGhost();
        SetBrickInHand(brickScript, brickObject);
        brickScript.InstantRotate(movingBrickInHandStruct.rotation);
        brickScript.StartUpdateFollowMouse();
    }

    /// <summary>
    /// Rebuilds one brick from an undo snapshot and keeps its BrickID, so LoadLastLevelState can
    /// match the held moving brick. Type-specific state is restored. Tiles saved as -1 are
    /// destroyed without effects, surviving tiles get their saved durability, and the brick is
    /// inserted as JUST_CREATED, then repositioned if any tile was lost.
    /// </summary>
    private void InstantiateBrickInLevel(S_LevelState.BrickInfo brickInfoStruct)
    {
        GameObject brickObject = Instantiate(p_brickPrefabs[brickInfoStruct.prefabIndex]) as GameObject;
        S_Brick brickScript = brickObject.GetComponent<S_Brick>();
        brickScript.BrickID = brickInfoStruct.brickScriptID;
        brickScript.SetMainTileIndexWithVector(brickInfoStruct.index);
        brickScript.SetPrefabIndex(brickInfoStruct.prefabIndex);

        for (int i = 0; i < brickInfoStruct.rotation; i++)
        {
            brickScript.RotateTransform(false);
        }

        if (brickScript.p_type == S_Brick.BrickType.EXPLODING)
        {   
            // The saved countdown x has to be above -4 for the bomb to be re-armed with its saved
            // step and elapsed time.
            if (brickInfoStruct.explosiveBrickCountDown.x > -4)
            {
                S_ExplodingBrick explosiveBrickScript = brickScript as S_ExplodingBrick;
                explosiveBrickScript.p_explodeStep = (int)brickInfoStruct.explosiveBrickCountDown.x;
                explosiveBrickScript.elapsedTime = brickInfoStruct.explosiveBrickCountDown.y;
                explosiveBrickScript.StartCoroutine(explosiveBrickScript.ArmBomb());
            }
        }        
        else if (brickScript.p_type == S_Brick.BrickType.CRUMBLING)
        {
            S_CrumblingBrickTile crumbleTileScript = null;
            for (int i = brickScript.p_brickTileList.Count - 1; i >= 0; i--)
            {
                // Only surviving tiles, those not saved as -1, get their crumble progress and
                // steps back.
                if (brickInfoStruct.tiles[i] != -1)
                {
                    crumbleTileScript
                        = brickScript.p_brickTileArray[i] as S_CrumblingBrickTile;
                    crumbleTileScript.LoadCrumblingFromUndo(brickInfoStruct.tiles[i], brickInfoStruct.timeToCrumble[i]);
                    crumbleTileScript.crumbleSteps = new List<CrumbleStep>(brickInfoStruct.tileCrumbleSteps[i]);
                }
            }
        }

        // break tiles to reposition brick and reinsert tiles that exist - adjust their durability
        int tileDestroyedCounter = 0;
        for (int i = brickScript.p_brickTileList.Count - 1; i >= 0; i--)
        {
            if (brickInfoStruct.tiles[i] == -1)
            {
                tileDestroyedCounter++;
                brickScript.p_brickTileArray[i].DestroyTileNoEffects();
            }
            else
            {
                brickScript.p_brickTileArray[i].SetTileDurability(brickInfoStruct.tilesDurability[i]);
                // A tile saved below full durability restarts its acid update.
                if (brickInfoStruct.tilesDurability[i] < 
                    S_GlobalVariables.instance().tileDurability)
                {
                    StartCoroutine(brickScript.p_brickTileArray[i].AcidUpdate());
                }
            }
        }

        brickScript.InsertIntoActiveField(S_Brick.BrickStatus.JUST_CREATED);
        brickScript.CheckIfTilesInLiquid();

        if (tileDestroyedCounter > 0)
        {
            brickScript.StartRepositionCoroutine();
        }

        // New bricks take on the current active pause state.
        brickScript.SetActivePause(isActivePause);
    }

    /// <summary>
    /// Records the start index, then broadcasts Init so the cheese and its children receive it.
    /// </summary>
    public virtual void InstantiateCheese(Vector2 arrayIndex, bool undo = false)
    {
        cheeseStartIndex = arrayIndex;
        GameObject cheeseObject = Instantiate(cheesePrefab) as GameObject;
        cheeseObject.BroadcastMessage("Init", arrayIndex);
    }

    private void InstantiateStars(XmlNode starsList)
    {
        foreach (XmlNode starInfo in starsList)
        {
            GameObject starObject = Instantiate(starPrefab) as GameObject;
            Vector2 tempIndex = new Vector2(int.Parse(starInfo.Attributes[0].Value),
                        int.Parse(starInfo.Attributes[1].Value));
            SetPositionWithIndex(tempIndex, starObject.transform);
            S_Star curStar = starObject.GetComponent<S_Star>();
            p_stars.Add(curStar);
            curStar.SetArrayIndex(tempIndex);
        }
        // Sorted by distance from the reel, so ShowStars reveals them in that order.
        p_stars.Sort(S_Star.CompareStarsByReelDistance);
    }

    private void InstantiateDestroyCollectibles(XmlNode destroyList)
    {
        foreach (XmlNode destroyInfo in destroyList)
        {
            GameObject destroyObject = Instantiate(destroyCollectiblePrefab) as GameObject;
            Vector2 tempIndex = new Vector2(int.Parse(destroyInfo.Attributes[0].Value),
                        int.Parse(destroyInfo.Attributes[1].Value));
            SetPositionWithIndex(tempIndex, destroyObject.transform);
            S_DestroyCollectible curDestroyCollectible = destroyObject.GetComponent<S_DestroyCollectible>();
            p_destroyCollectibles.Add(curDestroyCollectible);
            curDestroyCollectible.SetArrayIndex(tempIndex);
        }
        p_destroyCollectibles.Sort(S_DestroyCollectible.CompareDestroysByReelDistance);
    }

    /// <summary>
    /// Undo version: shows the star at once without effects and does not re-sort the list.
    /// </summary>
    private void InstantiateStarFromUndo(S_LevelState.StarInfo starInfo)
    {
        GameObject starObject = Instantiate(starPrefab) as GameObject;
       
        SetPositionWithIndex(starInfo.index, starObject.transform);
        S_Star curStar = starObject.GetComponent<S_Star>();
        p_stars.Add(curStar);
        curStar.SetArrayIndex(starInfo.index);
        curStar.ShowWithoutEffects();
    }

    private void InstantiateDestroyCollectibleFromUndo(S_LevelState.DestroyInfo destroyInfo)
    {
        GameObject destroyObject = Instantiate(destroyCollectiblePrefab) as GameObject;

        SetPositionWithIndex(destroyInfo.index, destroyObject.transform);
        S_DestroyCollectible curDestroy = destroyObject.GetComponent<S_DestroyCollectible>();
        p_destroyCollectibles.Add(curDestroy);
        curDestroy.SetArrayIndex(destroyInfo.index);
    }

    public virtual void InstantiateReel(Vector2 arrayIndex)
    {
        GameObject reelObject = Instantiate(reelPrefab) as GameObject;
        Transform reelObjectTransform = reelObject.transform;
        SetPositionWithIndex(arrayIndex, reelObjectTransform);
        // The reel is lifted 0.375 and pushed 1 along z from its cell centre.
        reelObjectTransform.position += new Vector3(0, 0.375f, 1);
        reelObject.SendMessage("Init", arrayIndex);
    }

    /// <summary>
    /// Only creates the mice. This method neither places them nor adds them to p_mouseArray, which
    /// is filled through AddToMouseArray.
    /// </summary>
    private void InstantiateMice(int miceNum)
    {
        for (int i = 0; i < miceNum; i++)
        {
            GameObject mouseObject = Instantiate(mousePrefab) as GameObject;
        }
    }

    /// <summary>
    /// Rats are placed by SetIndexPosition using the column and row attributes.
    /// </summary>
    private void InstantiateRats(XmlNode ratsList)
    {
        foreach (XmlNode ratInfo in ratsList)
        {
            GameObject ratObject = Instantiate(ratPrefab) as GameObject;
            S_Rat curRat = ratObject.GetComponent<S_Rat>();
            curRat.SetIndexPosition(new Vector2(int.Parse(ratInfo.Attributes[0].Value), int.Parse(ratInfo.Attributes[1].Value)));
        }
    }

    //PUZZLE
    private void SetDestroyTimes(XmlNode destroyInfo)
    {
        // XML overload: sets the count without touching the label.
        destroyTimes = int.Parse(destroyInfo.Attributes[0].Value);
    }
    public int GetDestroyTimes()
    {
        return destroyTimes;
    }

    /// <summary>
    /// Each child gives a shape, a type and a quantity. Its position in the list becomes the spawn
    /// number passed to the brick holder, and one entry is added per frame.
    /// </summary>
    private IEnumerator InstantiateBrickButtons(XmlNode puzzleInfo)
    {
        int spawnNumber = 0;
        int shape = 0;
        int type = 0;
        int quantity = 0;
        S_BrickHolder brickHolderScript = S_BrickHolder.instance();
        foreach (XmlNode brickButtonsInfo in puzzleInfo)
        {
            shape = int.Parse(brickButtonsInfo.Attributes[0].Value);
            type = int.Parse(brickButtonsInfo.Attributes[1].Value);
            quantity = int.Parse(brickButtonsInfo.Attributes[2].Value);

            brickHolderScript.AddBrickToSpawn(shape, type, quantity, spawnNumber);

            spawnNumber++;
            yield return null;
        }
    }

    /// <summary>
    /// Puts a new brick in hand. Panels hide, a brick taken from a button goes back to it, and any
    /// old held object is destroyed before the prefab at shape + 7 * type is created. With a source
    /// button, the highlight is cleared and the button recorded; without one, the highlight
    /// reference is dropped. The brick then starts its update, and the grid mask is refreshed.
    /// </summary>
    public void InstantiateBrick(int brickNum, int brickTypeInt, S_BrickButton brickBtn = null, int rotation = 0)
    {
        HideToolsPanel();
        HideMiniMapPanel();
        ReturnBrickFromActiveButton();

        if (actualBrick != null)
        {
            Destroy(actualBrick);
        }

        actualBrick = Instantiate(p_brickPrefabs[brickNum + brickTypeInt * 7]) as GameObject;
        actualBrickScript = actualBrick.GetComponent<S_Brick>();

        if (brickBtn != null)
        {
            if (p_highlightedBrickBtn)
            {
                p_highlightedBrickBtn.Highlight(false);
            }
            actualBrickScript.SetBrickOriginButton(brickBtn);
            p_activeBrickBtn = brickBtn;
        }
        else
        {
            if (brickButtons.Count > 0)
            {
                p_highlightedBrickBtn = null;
            }
        }

        actualBrickScript.SetPrefabIndex(brickNum + brickTypeInt * 7);
        actualBrickScript.InitAndStartUpdate(this);
        gridScript.SetBrickCircleMask();

        if (rotation != 0)
        {
            actualBrickScript.InstantRotate(rotation);
        }
    }

    public void SetBrickInHand(S_Brick brickScript, GameObject brickObject)
    {
        actualBrickScript = brickScript;
        actualBrick = brickObject;
        gridScript.SetBrickCircleMask();
    }

    /// <summary>
    /// Called when a brick is placed. The source button's quantity is raised by one only around
    /// SaveCurrentLevelState, so the snapshot records the count from before this brick was taken. A
    /// button left at 2 after picking saves 3, and undo puts it back to 3. Without a source button,
    /// the first button is highlighted.
    /// </summary>
    public virtual void OnInsertBrickToArray(S_Brick insertedBrick)
    {
        S_BrickButton insertedBrickButton = insertedBrick.GetBrickOriginButton();

        if (insertedBrickButton != null)
        {
            insertedBrickButton.brickQuantity += 1;
            SaveCurrentLevelState();
            insertedBrickButton.brickQuantity -= 1;

            insertedBrickButton.Highlight(true);
        }
        else
        {
            if (brickButtons.Count > 0)
            {
                brickButtons[0].Highlight(true);
            }
        }

        RevealToolsPanel();
        RevealMiniMapPanel();
    }

    /// <summary>
    /// Drops the held brick without placing it and clears the active button.
    /// </summary>
    public void CancelBrickBuilding()
    {
        Destroy(actualBrick);
        actualBrickScript = null;
        gridScript.SetBrickCircleMask();

        ResetActiveToggleBtn();
    }

    /// <summary>
    /// Clears each in-range cell at the given tiles' indices that holds any brick tile; static and
    /// liquid entries stay.
    /// </summary>
    public virtual void DeleteBrickFromArray(List<S_BrickTile> p_brickTileList)
    {
        foreach (S_BrickTile curTile in p_brickTileList)
        {
            Vector2 curTileIndex = curTile.GetArrayIndex();
            S_ArrayElement curArrayElement = GetArrayIndex(curTileIndex);
            if (curArrayElement != null && curArrayElement.elementType == S_ArrayElement.Type.BRICK_TILE)
            {
                if (!CheckIfIndexOutOfBounds(curTileIndex))
                {
                    p_arrayElements[(int)curTileIndex.x, (int)curTileIndex.y] = null;
                }
            }
        }
    }

    public void RemoveBrickFromActiveBrickList(S_Brick brick)
    {
        p_activeBrickArray.Remove(brick);
    }
    public void RemoveStarFromList(S_Star star)
    {
        p_stars.Remove(star);
    }

    public void RemoveDestroyCollectibleFromList(S_DestroyCollectible destroy)
    {
        p_destroyCollectibles.Remove(destroy);
    }

    public void SetPositionWithIndex(Vector2 index, Transform brickTransform)
    {
        brickTransform.position = CalculateBrickPosition(index, brickTransform);
    }

    /// <summary>
    /// Converts an index to a world-space cell centre: gridHalfXpos + x + 0.5 and gridHalfYpos + y
    /// + 0.5, with z at activeZ. With the corner at (-7.5, -5), index (3, 2) gives (-4, -2.5).
    /// </summary>
    public Vector3 CalculateBrickPosition(Vector2 index, Transform brickTransform)
    {
        return new Vector3(gridHalfXpos + index.x + p_TransformOffset.x, gridHalfYpos + index.y + p_TransformOffset.y,
                                        S_GlobalVariables.instance().activeZ);
    }

    public Vector3 CalculateBrickPosition(Vector2 index)
    {
        return new Vector3(gridHalfXpos + index.x + p_TransformOffset.x, gridHalfYpos + index.y + p_TransformOffset.y,
                                        S_GlobalVariables.instance().activeZ);
    }

    public void SetBrickIndex(S_Brick brick)
    {
        brick.SetMainTileIndexWithVector(CalculateBrickIndex(brick));
    }

    public Vector2 CalculateBrickIndex(S_Brick brick)
    {
        return CalculateIndex(brick.GetWorldPosition());
    }

    /// <summary>
    /// Converts a world position to a grid index. x is shifted by half the width, plus 0.5 for odd
    /// widths (width 15 adds 7.5, width 30 adds 15), and y is shifted by 5.5. Flooring positive
    /// values and ceiling the rest truncates toward zero, so -0.4 maps to 0 and -1.4 to -1; callers
    /// still have to range-check the result.
    /// </summary>
    public Vector2 CalculateIndex(Vector3 position)
    {
        int curX = 0;
        int curY = 0;
        float posX;

        if ((p_arrayWidth % 2) == 1)
        {
            posX = position.x + p_arrayWidth / 2 + 0.5f;
        }
        else
        {
            posX = position.x + p_arrayWidth / 2;
        }

        float posY = position.y + 5.0f + 0.5f;

        if (posX > 0)
        {
            curX = Mathf.FloorToInt(posX);
        }
        else
        {
            curX = Mathf.CeilToInt(posX);
        }

        if (posY > 0)
        {
            curY = Mathf.FloorToInt(posY);
        }
        else
        {
            curY = Mathf.CeilToInt(posY);
        }

        return new Vector2(curX, curY);
    }

    /// <summary>
    /// Kills each mouse that has not finished as a player-caused death, unless the level has
    /// already ended.
    /// </summary>
    private void EndLevel()
    {
        if (!levelEnded)
        {
            for (int i = p_mouseArray.Count - 1; i > -1; i--)
            {
                if (!p_mouseArray[i].HasFinishedLevel())
                {
                    p_mouseArray[i].DieAndIncreaseStats(S_Mouse.MouseDeath.BY_PLAYER, true, false);
                }
            }
        }
    }

    /// <summary>
    /// Ends the level once per load. It drops any held brick and destroy mode, hides the tools and
    /// minimap, returns to normal speed and creates the summary screen. On a win, the camera moves
    /// toward the cheese, a pending feature presenter is shown and awaited, and the end music is
    /// waited out; on a loss, only the music is awaited. Then levelEnded is set, the matching end
    /// panel appears, and premade wins are saved.
    /// </summary>
    public IEnumerator GameOver(bool success)
    {
        if (!gameOverCoroutineStarted)
        {
            gameOverCoroutineStarted = true;
            if (!levelEnded)
            {
                #region Clear the Brick In Hand Before Showing Cat
                if (actualBrick)
                {
                    actualBrickScript.DestroyBrick(S_BrickTile.TileDestroyType.DESTROY);
                }
                if (p_destroyMode)
                {
                    DisableDestroyMode();
                }
                StartCoroutine(S_BrickHolder.instance().HideBricks());
                HideToolsPanel();
                HideInfoPanel();
                HideMiniMapPanel();
                SetNormalSpeed();
                S_Camera_Drag.instance().StopUpdate();
                S_MiniMap.instance().gameObject.SetActive(false);
                #endregion

                Vector3 summaryScreenStartWorldPosition = cheeseScript.GetWorldPosition() + new Vector3(10, 0, 0);
                summaryScreenStartWorldPosition.z = 10;
                // If no stars were revealed at the start, the summary without the star animation
                // is used.
                if (numberOfStarsAtStart == 0)
                {
                    p_summaryScreen = Instantiate(p_summaryScreenNoAnimaPrefab) as GameObject;
                }
                else
                {
                    p_summaryScreen = Instantiate(p_summaryScreenPrefab) as GameObject;
                }
                p_summaryScreenScript = p_summaryScreen.GetComponent<S_SummaryScreen>();
                p_summaryScreenScript.SetLevelSummary(p_starsCollected, p_mouseArray.Count);

                S_StatsInLevel.instance().SaveStats();
                
                if (success)
                {
                    if (p_arrayWidth > p_minArrayWidth)
                    {
                        // The cheese column as a fraction of the width: column 30 of 60 gives 0.5.
                        StartCoroutine(S_Camera_Drag.instance().MoveCameraSmoothTo(cheeseScript.GetArrayIndex().x / (float)p_arrayWidth, EaseType.EaseInOutSine));
                    }

                    if (p_newFeaturePresenterPrefab != null)
                    {
                        // Waits for the camera to stop and then for the player to close the
                        // presenter before handling music and panels.
                        while (S_Camera_Drag.instance().IsMovingSmooth())
                        {
                            yield return StartCoroutine(WaitForFrame());
                        }
                        // New feature presenter appears here
                        p_newFeaturePresenter = Instantiate(p_newFeaturePresenterPrefab) as GameObject;

                        while (p_newFeaturePresenter != null)
                        {
                            yield return StartCoroutine(WaitForFrame());
                        }
                        gameButtonMapping.SetThisButtonMapping();

                        StartCoroutine(musicControllerScript.LevelEndedCoroutine(success));
                        while (musicControllerScript.IsPlayingArcadeMusic())
                        {
                            yield return StartCoroutine(WaitForFrame());
                        }
                    }
                    else
                    {
                        StartCoroutine(musicControllerScript.LevelEndedCoroutine(success));
                        while (musicControllerScript.IsPlayingArcadeMusic() || S_Camera_Drag.instance().IsMovingSmooth())
                        {
                            yield return StartCoroutine(WaitForFrame());
                        }
                    }
                }
                else
                {
                    StartCoroutine(musicControllerScript.LevelEndedCoroutine(success));
                    while (musicControllerScript.IsPlayingArcadeMusic())
                    {
                        yield return StartCoroutine(WaitForFrame());
                    }
                }
                
                S_Cat.instance().ParentToCamera(false);
                StartCoroutine(ShowNextLevelButton(false));
                levelEnded = true;

                if (success)
                {
                    p_summaryScreenScript.BringIn();
                    if (!p_levelLoaderScript.playingPremadeLevel)
                    {
                        // The end-panel mapping switches after 1.6 s of scaled time, which
                        // SetNormalSpeed has already returned to 1.
                        StartCoroutine(SetEndPanelButtonMappingAfterTime(1.6f, gameOverEditorButtonMapping));
                        p_gameOverEditorModePanel.Reveal();
                    }
                    else
                    {
                        StartCoroutine(SetEndPanelButtonMappingAfterTime(1.6f, winPanelButtonMapping));
                        p_winPanel.Reveal();
                        if (saveManagerScript == null)
                        {
                            saveManagerScript = S_SaveManager.instance;
                        }
                        saveManagerScript.SavePuzzleLevel(this);
                    }
                    S_Cat.instance().SetState(S_Cat.CatState.WIN, false);
                }
                else
                {
                    if (!p_levelLoaderScript.playingPremadeLevel)
                    {
                        StartCoroutine(SetEndPanelButtonMappingAfterTime(1.6f, gameOverEditorButtonMapping));
                        p_gameOverEditorModePanel.Reveal();
                    }
                    else
                    {
                        StartCoroutine(SetEndPanelButtonMappingAfterTime(1.6f, gameOverPanelButtonMapping));
                        p_gameOverPanel.Reveal();
                    }
                    S_Cat.instance().SetState(S_Cat.CatState.LOOSE, false);
                }
            }
        }
    }

    private IEnumerator SetEndPanelButtonMappingAfterTime(float time, S_ButtonMapping mappingToSet)
    {
        yield return new WaitForSeconds(time);
        mappingToSet.SetThisButtonMapping();
    }

    /// <summary>
    /// Ignored until the level is loaded. It enables the active pause button and takes an undo
    /// snapshot except in the first level. It then releases the mice one interval apart: with an
    /// interval of 0.5, the delays are 0, 0.5, 1.0 and so on.
    /// </summary>
    public void ReleaseMice()
    {
        if (levelLoaded)
        {
            EnableActivePauseButton();

            if (levelNumber + worldNumber != 0)
            {
                SaveCurrentLevelState();
            }

            for (int i = 0; i < p_mouseArray.Count; i++)
            {
                p_mouseArray[i].ChangeStateWithDelay(S_Mouse.MouseState.BEFORE_JUMP_OFF_REEL,
                    S_GlobalVariables.instance().mouseReleaseInterval * i);
            }
        }
    }

    /// <summary>
    /// Reveals stars in sorted order, counting numberOfStarsAtStart up and refreshing the label
    /// each time. Before the next star it waits 0.4 s if that star is on screen, or one frame if
    /// not. Once the cheese has left No_Cheese, the waits drop to zero.
    /// </summary>
    IEnumerator ShowStars(float delayTime = 1f)
    {
        if (p_stars.Count > 0)
        {
            float waitTime = 0.4f;
            for (int i = 0; i < p_stars.Count; i++)
            {
                p_stars[i].Show();
                numberOfStarsAtStart++;
                UpdateStarLabel();
                if (i < p_stars.Count - 1)
                {
                    if (p_stars[i + 1].GetRenderer().isVisible)
                    {
                        yield return StartCoroutine(WaitForTime(waitTime));
                    }
                    else
                    {
                        yield return StartCoroutine(WaitForFrame());
                    }

                    if (cheeseScript.GetCheeseState() != S_Level_Info.CheeseState.No_Cheese)
                    {
                        waitTime = 0;
                    }
                }
                else
                {
                    yield return StartCoroutine(WaitForFrame());
                }
            }
        }
    }
    /// <summary>
    /// Plays the collect animation, sets the label to the charge count and then resets the button
    /// state. Nothing happens when there are no charges.
    /// </summary>
    IEnumerator ShowDestroyPoints(float delayTime = 0.5f)
    {
        if (destroyTimes > 0)
        {
            yield return StartCoroutine(WaitForTime(delayTime));
            StartCoroutine(PlayDestroyButtonCollectAnimation(0.5f, false));
            yield return StartCoroutine(WaitForTime(0.2f));
            AudioController.Play("DestroyPointsIncrease");
            p_destroyToggleBtn.SetToggleState("Active");
            p_destroyTimesCounterLabel.text = destroyTimes.ToString();
            yield return StartCoroutine(WaitForTime(0.7f));
            p_destroyToggleBtn.SetToggleState("Normal");
            yield return StartCoroutine(WaitForTime(0.1f));
            CheckIfDestroyToggleButtonActive();
        }
    }

    /// <summary>
    /// Once no mouse is still ON_REEL, the reel is told to dump its speed.
    /// </summary>
    public void MouseJumpedOfReel()
    {
        foreach (S_Mouse curMouse in p_mouseArray)
        {
            if (curMouse.GetCurrentState() == S_Mouse.MouseState.ON_REEL)
            {
                return;
            }
        }

        reelScript.StartDumpingSpeed(0f);
    }

    public void SpawnInvisibleWall(Vector2 mouseIndex)
    {
        GameObject invisibleWall;
        // A mouse at column 0 gets the left wall; a mouse at any other column gets the right one.
        if (mouseIndex.x == 0)
        {
            invisibleWall = Instantiate(invisibleWallLeft) as GameObject;
            invisibleWall.transform.position = CalculateBrickPosition(mouseIndex);
        }
        else
        {
            invisibleWall = Instantiate(invisibleWallRight) as GameObject;
            invisibleWall.transform.position = CalculateBrickPosition(mouseIndex);
        }
    }

    private void StartUpdateDestroyMode(bool leftButtonPressed)
    {
        p_destroyMode = true;
        S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);

        if (leftButtonPressed)
        {
            StartCoroutine(Update_DestroyMode());
        }
        else
        {
            StartCoroutine(Update_DestroyModeRightButton());
        }
    }

    /// <summary>
    /// Projects the mouse to a depth of 16 units in front of the brick camera, converts that point
    /// to an index and classifies the cell.
    /// </summary>
    public IndexStatus GetCurrentMousePositionIndexStatus()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = 16f;

        Vector2 posInArray = CalculateIndex(p_brickCamera.ScreenToWorldPoint(mousePos));

        return CheckIndex(posInArray);
    }

    /// <summary>
    /// Left-button destroy mode, one pass per frame while p_destroyMode holds. The pointer is
    /// ignored while it is over the GUI layer. A brick hit is resolved to a root: the hit itself if
    /// it has no parent, its grandparent if it has one, otherwise its parent. A new root clears the
    /// old focus and sends DestroyMode_BrickFocus to the hit. Holding Select brightens the focused
    /// brick, and releasing it destroys that brick and counts the stat.
    /// </summary>
    private IEnumerator Update_DestroyMode()
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("Layer_1_Bricks");
        LayerMask guiMask = 1 << LayerMask.NameToLayer("GUI");
        Camera guiCamera = S_GUIManager.instance().guiCamera;

		while (p_destroyMode)
		{
            Ray guiRay = guiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit guiRayHit;
            if (!Physics.Raycast(guiRay, out guiRayHit, Mathf.Infinity, guiMask))
            {
                Ray ray = p_brickCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit rayHit;
                if (Physics.Raycast(ray, out rayHit, Mathf.Infinity, mask))
                {
                    Transform rayHitTransform;
                    if (rayHit.transform.parent == null)
                    {
                        rayHitTransform = rayHit.transform;
                    }
                    else if (rayHit.transform.parent.parent != null)
                    {
                        rayHitTransform = rayHit.transform.parent.parent;
                    }
                    else
                    {
                        rayHitTransform = rayHit.transform.parent;
                    }

                    // p_brickToDestroyTransform is the transform the focused brick registered
                    // through SetBrickToDestroy; a mismatch means the pointer has moved to another
                    // brick.
                    if (!rayHitTransform.Equals(p_brickToDestroyTransform))
                    {
                        if (p_brickToDestroy)
                        {
                            p_brickToDestroy.RemoveAsABrickToDestroy();
                            p_brickToDestroy = null;
                            p_brickToDestroyTransform = null;
                        }
                        rayHit.transform.SendMessage("DestroyMode_BrickFocus", SendMessageOptions.DontRequireReceiver);
                    }

                    if (Input.GetButton("Select") || Input.GetButton("SelectMouse"))
                    {
                        if (p_brickToDestroy)
                        {
                            p_brickToDestroy.SetFocusMaterialIntensity(2);
                            p_brickToDestroy.SetCursorOnMouseOver(2);
                        }
                    }
                    else if (Input.GetButtonUp("Select") || Input.GetButtonUp("SelectMouse"))
                    {
                        if (p_brickToDestroy)
                        {
                            BrickDestroyed(p_brickToDestroy);
                            S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_DESTROYED, 1);
                        }
                    }
                }
                else
                {
                    // Missing every brick drops the focus and shows the idle cursor.
                    if (p_brickToDestroy)
                    {
                        p_brickToDestroy.RemoveAsABrickToDestroy();
                        p_brickToDestroy = null;
                        p_brickToDestroyTransform = null;
                    }
                    S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);
                }
            }
			yield return null;
		}
	}

    /// <summary>
    /// Right-button variant. Focus works the same but sends DestroyMode_BrickFocusRight. Releasing
    /// the right button over a focused brick destroys it. Released with no focused brick, over
    /// empty field or over the GUI, it calls ChangeDestroyMode, which ends destroy mode because it
    /// is active.
    /// </summary>
    private IEnumerator Update_DestroyModeRightButton()
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("Layer_1_Bricks");
        LayerMask guiMask = 1 << LayerMask.NameToLayer("GUI");
        Camera guiCamera = S_GUIManager.instance().guiCamera;
        while (p_destroyMode)
        {
            Ray guiRay = guiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit guiRayHit;
            if (!Physics.Raycast(guiRay, out guiRayHit, Mathf.Infinity, guiMask))
            {
                Ray ray = p_brickCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit rayHit;
                if (Physics.Raycast(ray, out rayHit, Mathf.Infinity, mask))
                {
                    Transform rayHitTransform;
                    if (rayHit.transform.parent == null)
                    {
                        rayHitTransform = rayHit.transform;
                    }
                    else if (rayHit.transform.parent.parent != null)
                    {
                        rayHitTransform = rayHit.transform.parent.parent;
                    }
                    else
                    {
                        rayHitTransform = rayHit.transform.parent;
                    }

                    if (!rayHitTransform.Equals(p_brickToDestroyTransform))
                    {
                        if (p_brickToDestroy)
                        {
                            p_brickToDestroy.RemoveAsABrickToDestroy();
                            p_brickToDestroy = null;
                            p_brickToDestroyTransform = null;
                        }
                        rayHit.transform.SendMessage("DestroyMode_BrickFocusRight", SendMessageOptions.DontRequireReceiver);
                    }
                    if (Input.GetMouseButtonUp(1))
                    {
                        if (p_brickToDestroy)
                        {
                            BrickDestroyed(p_brickToDestroy);
                            S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_DESTROYED, 1);
                        }
                        else
                        {
                            ChangeDestroyMode(true);
                        }
                    }
                }
                else
                {
                    S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);
                    if (p_brickToDestroy)
                    {
                        p_brickToDestroy.RemoveAsABrickToDestroy();
                        p_brickToDestroy = null;
                        p_brickToDestroyTransform = null;
                    }
                    if (Input.GetMouseButtonUp(1))
                    {
                        ChangeDestroyMode();
                    }
                }
            }
            else
            {
                S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);
                if (Input.GetMouseButtonUp(1))
                {
                    ChangeDestroyMode();
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Gravity loop. Every half fallTime, each active brick is checked. A brick that should fall
    /// gets its Update_Fall started unless it is already falling, and the held brick's ghost is
    /// recomputed because the floor may have changed. Bricks that rest are set ACTIVE. A second
    /// call while the loop is running only yields once.
    /// </summary>
    protected virtual IEnumerator Update_GlobalFall()
    {
        if (!checkingGravity)
        {
            checkingGravity = true;
            S_GlobalVariables globalVariables = S_GlobalVariables.instance();
            while (checkingGravity){
                for (int i = 0; i < p_activeBrickArray.Count; i++)
                {
                    // CheckIfFall also sets the brick's status itself; the SetStatus calls here
                    // repeat that outcome.
                    if(CheckIfFall(p_activeBrickArray[i]))
                    {
                        if(!p_activeBrickArray[i].IsFalling())
                        {
                            StartCoroutine(p_activeBrickArray[i].Update_Fall());
                        }
                        p_activeBrickArray[i].SetStatus(S_Brick.BrickStatus.FALLING);
                        if (actualBrick != null)
                        {
                            actualBrickScript.ResetGhost(true, actualBrickScript.GetRotation());
                        }
                    }
                    else
                    {
                        p_activeBrickArray[i].SetStatus(S_Brick.BrickStatus.ACTIVE);
                    }
                }     
                // Half of fallTime passes between checks.
                yield return StartCoroutine(WaitForTime(globalVariables.fallTime * 0.5f));
            }
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// The snapshot is taken before the explosion, so undo brings the brick back.
    /// </summary>
    public void BrickDestroyed(S_Brick brickToDestroy)
    {
        SaveCurrentLevelState();
        brickToDestroy.DestroyBrick(S_BrickTile.TileDestroyType.EXPLODE);
        OnBrickDestroyed();
    }
    /// <summary>
    /// No range check: the index has to lie inside the grid, or the array access throws
    /// IndexOutOfRangeException.
    /// </summary>
    public bool IsInAcid(Vector2 tileIndex)
    {
        if (liquidElements[(int)tileIndex.x, (int)tileIndex.y] != null &&
                liquidElements[(int)tileIndex.x, (int)tileIndex.y].elementType == S_ArrayElement.Type.ACID_ELEMENT)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A brick rests if any tile is on row 0, or if the cell directly below any tile holds a
    /// non-brick element or a tile of another brick; the brick's own tiles below do not hold it up.
    /// Tiles whose column is at or past the width are skipped in the below-cell check. Example: a
    /// tile at (4, 3) above another brick's tile at (4, 2) stops the fall.
    /// </summary>
    public bool CheckIfFall(S_Brick brick)
    {
        foreach (S_BrickTile curTile in brick.p_brickTileList)
        {
            Vector2 tempIndex = brick.GetBrickTileIndex(curTile);
            if (tempIndex.y == 0)
            {
                brick.SetStatus(S_Brick.BrickStatus.ACTIVE);
                return false;
            }
            if ((int)tempIndex.x < p_arrayWidth)
            {
                S_ArrayElement collidingElement = p_arrayElements[((int)tempIndex.x), ((int)tempIndex.y) - 1];
                if (collidingElement != null)
                {
                    if (collidingElement.elementType == S_ArrayElement.Type.BRICK_TILE)
                    {
                        S_BrickTile tempTile = collidingElement as S_BrickTile;
                        if (tempTile.GetBrick() != brick)
                        {
                            brick.SetStatus(S_Brick.BrickStatus.ACTIVE);
                            return false;
                        }
                    }
                    else
                    {
                        brick.SetStatus(S_Brick.BrickStatus.ACTIVE);
                        return false;
                    }
                }
            }
        }
        
        brick.SetStatus(S_Brick.BrickStatus.FALLING);

        return true;
    }
    /// <summary>
    /// Checks each tile's world position, with z forced to activeZ, against the grid's bounds; a
    /// single tile outside makes the result false.
    /// </summary>
    public bool CheckIfActiveFieldContainsBrick(S_Brick brick)
    {
        foreach (S_BrickTile curTile in brick.p_brickTileList)
        {
            Vector3 tempWorldPos = curTile.GetWorldPosition();
            tempWorldPos.z = S_GlobalVariables.instance().activeZ;
            Bounds gameFieldBounds = gridScript.GetBounds();
            if (!(gameFieldBounds.Contains(tempWorldPos)))
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Only the right edge is tested: the result is true once any tile's column reaches
    /// p_arrayWidth.
    /// </summary>
    public bool CheckIfBrickOutOfBounds(S_Brick brick)
    {
        foreach (S_BrickTile curTile in brick.p_brickTileList)
        {
            Vector2 tilePos = curTile.GetArrayIndex();
            if (tilePos.x >= p_arrayWidth)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckIfIndexFree(Vector2 index)
    {
        if (CheckIndex(index) == IndexStatus.FREE)
        {
            return true;
        }
        return false;
    }

    public bool CheckIfLiquidElementOnIndex(Vector2 liquidIndex)
    {
        if (CheckIfIndexOutOfBounds(liquidIndex))
        {
            return false;
        }

        if (liquidElements[(int)liquidIndex.x, (int)liquidIndex.y] == null)
        {
            return false;
        }

        return true;
    }

    public bool CheckIfLiquidElementOnIndexOfType(Vector2 liquidIndex, S_ArrayElement.Type liquidType)
    {   
        if (CheckIfLiquidElementOnIndex(liquidIndex))
        {
            if (liquidElements[(int)liquidIndex.x, (int)liquidIndex.y].elementType == liquidType)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// CheckIndex reports both settled brick tiles and static elements as BRICK, so the element
    /// type tells them apart here.
    /// </summary>
    public bool CheckIfIndexIsStaticElement(Vector2 index)
    {
        if (CheckIndex(index) == IndexStatus.BRICK)
        {
            if (GetArrayIndex(index).elementType == S_ArrayElement.Type.STATIC_ELEMENT)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public bool CheckIfIndexOutOfBounds(Vector2 index)
    {
        if (index.x < 0 || index.x >= p_arrayWidth || index.y < 0 || index.y >= p_arrayHeight)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Bounds are checked on the float index, but the cell is read after truncation. So 14.5 in a
    /// width of 15 reads column 14, while -0.5 counts as out of bounds.
    /// </summary>
    public IndexStatus CheckIndex(Vector2 index)
    {
        if (CheckIfIndexOutOfBounds(index))
        {
            return IndexStatus.OUT_OF_BOUNDS;
        }

        S_ArrayElement curArrayElement = p_arrayElements[(int)index.x, (int)index.y];
        if (curArrayElement != null)
        {
            if (curArrayElement.elementType == S_ArrayElement.Type.BRICK_TILE)
            {
                if (((S_BrickTile)curArrayElement).GetBrick().GetStatus() == S_Brick.BrickStatus.FALLING)
                {
                    return IndexStatus.FALLING_BRICK;
                }
                return IndexStatus.BRICK;
            }
            else
            {
                if (curArrayElement.elementType == S_ArrayElement.Type.WATER_ELEMENT || curArrayElement.elementType == S_ArrayElement.Type.ACID_ELEMENT)
                {
                    return IndexStatus.LIQUID_OBSTACLE;
                }

                return IndexStatus.BRICK;
            }
        }
        else
        {
            return IndexStatus.FREE;
        }
    }

    /// <summary>
    /// A cell suits the ghost if it is empty or holds a tile of the same brick, so the ghost may
    /// overlap the brick's current cells. The bound test uses &gt; width - 1, so 14.5 in a width of
    /// 15 counts as outside here but inside CheckIfIndexOutOfBounds.
    /// </summary>
    public bool CheckIfIndexFreeForGhost(Vector2 index, S_Brick p_Brick)
    {
        if (index.x < 0 || index.y < 0 || index.x > p_arrayWidth - 1 || index.y > p_arrayHeight - 1)
        {
            return false;
        }

        S_ArrayElement curArrayElement = p_arrayElements[(int)index.x, (int)index.y];
        if (curArrayElement == null)
        {
            return true;
        }

        if (curArrayElement.elementType == S_ArrayElement.Type.BRICK_TILE)
        {
            S_BrickTile curBrickTile = curArrayElement as S_BrickTile;
            if (curBrickTile.GetBrick().Equals(p_Brick))
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
        
    }

    /// <summary>
    /// Limits a horizontal drag so the camera stays between the start and end x; while paused, no
    /// drag is allowed. With the camera at 5, the end at 7.5 and a drag of +4, it returns 2.5. A
    /// drag that stays inside the range is returned unchanged.
    /// </summary>
    public float CheckDragTranslation(float X_translate)
    {
        if (p_pause)
        {
            return 0f;
        }
        if ((p_mainCameraTransform.position.x + X_translate) <= p_mainCameraEndPosition.x)
        {
            if ((p_mainCameraTransform.position.x + X_translate) >= p_mainCameraStartPosition.x)
            {
                return X_translate;
            }
        }

        if (X_translate > 0)
        {
            return (p_mainCameraEndPosition.x - p_mainCameraTransform.position.x);
        }
        else
        {
            return (p_mainCameraStartPosition.x - p_mainCameraTransform.position.x);
        }
    }

    /// <summary>
    /// Finds where the ghost lands by testing one row lower on each pass. Each tile has to be free
    /// at the ghost index itself, or the ghost index is returned unchanged. Then the tile yShift
    /// rows down is tested, and the first blocked tile places the result one row above it. A single
    /// tile at row 5 over a solid at row 2 is free at rows 4 and 3 and blocked at 2, giving row 3.
    /// </summary>
    public Vector2 CheckFloorPositionForGhost(S_Brick brick, Vector2 p_ghostIndex)
    {
        bool isFree = true;
        int yShift = 0;
        Vector2 tempIndex;
        Vector2 floorIndex = p_ghostIndex;

        while (isFree)
        {
            yShift++;
            foreach (S_BrickTile curTile in brick.p_brickTileList)
            {
                tempIndex = (p_ghostIndex + curTile.GetTileOffset());
                isFree = CheckIfIndexFree(tempIndex);
                if (isFree)
                {
                    tempIndex -= Vector2.up * (float)yShift;
                    
                    if (!CheckIfIndexFreeForGhost(tempIndex, brick))
                    {
                        yShift -= 1;
                        floorIndex -= Vector2.up * (float)yShift;
                        return floorIndex;
                    }
                }
                else
                {
                    return floorIndex;
                }
            }
        }
        return floorIndex;
    }
    
    /// <summary>
    /// Toggles between 1x and 3x, and is ignored during game over or active pause. Switching to 3x
    /// also puts the cheese out if it is still in.
    /// </summary>
    private void ChangeTimeScale()
    {
        if (gameOverCoroutineStarted || isActivePause)
        {
            return;
        }

        if (Time.timeScale > 1.1)
        {
            SetNormalSpeed();
        }
        else
        {
            if (!cheeseScript.p_cheeseOut)
            {
                cheeseScript.PutCheese();
            }

            Time.timeScale = 3f;
            speedUp = true;
            SetEnviromentAnimationSpeed();
        }
    }
    
    public void SetNormalSpeed()
    {
        Time.timeScale = 1f;
        speedUp = false;
        SetEnviromentAnimationSpeed();
    }
   
    /// <summary>
    /// Background animations run at 1 / timeScale, so at 3x their speed is 0.333 and they keep the
    /// same real-time pace. Machines run at the cheese state's integer value / timeScale; a value
    /// of 2 at 3x gives 0.667. Active pause sets both to 0, and the cat and grid are told
    /// separately.
    /// </summary>
    private void SetEnviromentAnimationSpeed(bool isActivePauseEnabled = false)
    {
        S_Cat.instance().ChangeAnimationSpeed(isActivePauseEnabled);
        gridScript.SetGridAnimationSpeed(isActivePauseEnabled);
        float animationSpeedDivisor = 1;
        float machineSpeed = 1;
        if (isActivePauseEnabled)
        {
            animationSpeedDivisor = 0;
            machineSpeed = 0;
        }
        else
        {
            animationSpeedDivisor = 1/Time.timeScale;
            if (S_Cheese.instance() != null)
            {
                machineSpeed = (int)S_Cheese.instance().GetCheeseState() / Time.timeScale;
            }
        }
        foreach (Animation curAnimation in p_machineAnimations)
        {
            if (curAnimation != null)
            {
                foreach (AnimationState curState in curAnimation)
                {
                    curState.speed = machineSpeed;
                }
            }
        }
        foreach (Animation curAnimation in p_backgroundAnimations)
        {
            foreach (AnimationState curState in curAnimation)
            {
                curState.speed = animationSpeedDivisor;
            }
        }
    }
    
    /// <summary>
    /// A collected token adds one charge, updates the label, leaves the token list and pulses the
    /// button.
    /// </summary>
    public void DestroyTokenCollected(S_DestroyCollectible destroyTokenScript)
    {
        SetDestroyTimes(destroyTimes + 1);
        RemoveDestroyCollectibleFromList(destroyTokenScript);
        StartCoroutine(PlayDestroyButtonCollectAnimation(0.5f));
    }
    
    /// <summary>
    /// Finishes any running destroyButtonAnim tween first so pulses do not stack. With the tools
    /// panel showing, a particle spawns over the button and it scales to 0.75 and back in two yoyo
    /// loops, refreshing the button state after each loop; optionally the button also flashes
    /// Active for 0.7 s. With the panel hidden, it only refreshes the state.
    /// </summary>
    public IEnumerator PlayDestroyButtonCollectAnimation(float scaleTime = 0.5f, bool changeBtnStateToActive = true)
    {
        HOTween.Complete("destroyButtonAnim");
        if (p_toolsPanel.IsShowing)
        {
            Transform destroyToggleBtnRootTransform = p_destroyToggleBtnRoot.transform;
            SpawnPOIParticlePosition(destroyToggleBtnRootTransform);
            HOTween.To(destroyToggleBtnRootTransform, scaleTime,
                new TweenParms().Prop("localScale", new Vector3(0.75f, 0.75f, 1f)).Ease(EaseType.EaseOutCubic).Loops(2, LoopType.Yoyo).OnStepComplete(CheckIfDestroyToggleButtonActive)
                .Id("destroyButtonAnim"));
            if (changeBtnStateToActive)
            {
                yield return StartCoroutine(WaitForTime(0.2f));
                p_destroyToggleBtn.SetToggleState("Active");
                yield return StartCoroutine(WaitForTime(0.7f));
                p_destroyToggleBtn.SetToggleState("Normal");
                yield return StartCoroutine(WaitForTime(0.1f));
            }
        }
        else
        {
            CheckIfDestroyToggleButtonActive();
        }
    }
    
    /// <summary>
    /// Disables the destroy button, shrinks it to zero and grows it to 0.5 over 5 s. On completion,
    /// destroyAvailable turns true and the button is re-enabled.
    /// </summary>
    private IEnumerator StartDestroyModeCooldown()
    {
        destroyAvailable = false;
        ChangeDestroyButtonLook(false);
        p_destroyToggleBtnRoot.transform.localScale = Vector3.zero;
        yield return StartCoroutine(HOTween.To(p_destroyToggleBtnRoot.transform, 5f,
            new TweenParms().Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f)).Ease(EaseType.EaseInOutSine).OnComplete(DestroyModeCooldownCompleteDelegate)).WaitForCompletion());
    }
    
    /// <summary>
    /// Maps a GUI element's position through the GUI camera's viewport into the brick camera's
    /// world, so the particle appears over that element in the brick scene.
    /// </summary>
    private void SpawnPOIParticlePosition(Transform transformToSpawnOn)
    {
        Vector3 worldPosition = transformToSpawnOn.position;
        Camera guiCamera = S_GUIManager.instance().guiCamera;
        Vector3 viewPortPosition = guiCamera.WorldToViewportPoint(worldPosition);
        Vector3 newWorldPosition = p_brickCamera.ViewportToWorldPoint(viewPortPosition);
        Instantiate(p_pointOfInterestParticlePrefab, newWorldPosition, Quaternion.identity);
    }
    
    private void DestroyModeCooldownCompleteDelegate()
    {
        destroyAvailable = true;
        SpawnPOIParticlePosition(p_destroyToggleBtnRoot.transform);
        ChangeDestroyButtonLook(true);
    }
    
    /// <summary>
    /// When available, the button is enabled in its normal state. When unavailable, it is also
    /// disabled, its animation is stopped and its rotation is reset.
    /// </summary>
    private void ChangeDestroyButtonLook(bool available)
    {
        if (available)
        {
            p_destroyToggleBtn.controlIsEnabled = true;
            p_destroyToggleBtn.collider.enabled = true;
            p_destroyToggleBtn.SetToggleState(0);
        }
        else
        {
            p_destroyToggleBtn.SetToggleState(0);
            p_destroyToggleBtn.animation.Stop();
            p_destroyToggleBtn.transform.localRotation = Quaternion.identity;
            p_destroyToggleBtn.controlIsEnabled = false;
            p_destroyToggleBtn.collider.enabled = false;
        }
    }
    
    /// <summary>
    /// While destroy mode is armed, the label shows one charge fewer as a preview: 2 charges show
    /// 1. Cancelling through DisableDestroyMode shows 2 again.
    /// </summary>
    private void SetDestroyButtonActive()
    {
        p_destroyToggleBtn.controlIsEnabled = true;
        p_destroyToggleBtn.collider.enabled = true;
        p_destroyToggleBtn.SetToggleState(1);
        p_arcadeWaitingForBrick = false;

        p_destroyTimesCounterLabel.text = (destroyTimes - 1).ToString();
    }

    private void ChangeDestroyModeLeft()
    {
        ChangeDestroyMode(true);
    }

    /// <summary>
    /// Toggles destroy mode. It is refused during game over, before the level is loaded and while a
    /// brick is held. Entering needs either a charge or destroyAvailable.
    /// </summary>
    public void ChangeDestroyMode(bool leftButtonPressed = true)
    {
        if (gameOverCoroutineStarted || !levelLoaded || IsBrickInHand())
            return;

        if (!p_destroyMode)
        {
            if (destroyTimes > 0 || destroyAvailable)
            {
                AudioController.Play("DestructionModeEnter");
                AudioController.Play("DestructionModeLoop").FadeIn(0.5f);
                SetDestroyButtonActive();
                StartUpdateDestroyMode(leftButtonPressed);
            }
        }
        else
        {
            DisableDestroyMode();
        }
    }

    /// <summary>
    /// Leaving destroy mode ends the polling loop on its next frame, restores the cursor and label
    /// and fades out the loop sound. With no charges left, the button is disabled.
    /// </summary>
    private void DisableDestroyMode()
    {
        p_destroyMode = false;
        S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
        p_destroyTimesCounterLabel.text = (destroyTimes).ToString();
        AudioController.Stop("DestructionModeLoop", 0.5f);

        if (destroyTimes > 0)
        {
            p_destroyToggleBtn.SetToggleState(0);
        }
        else
        {
            ChangeDestroyButtonLook(false);
        }
    }
    /// <summary>
    /// addNum defaults to 0, which only refreshes the label.
    /// </summary>
    private void UpdateDestroyTimesCounter(int addNum = 0)
    {
        destroyTimes += addNum;
        p_destroyTimesCounterLabel.text = destroyTimes.ToString();
    }

    /// <summary>
    /// The order keeps the label right: leaving destroy mode first shows the full count, then the
    /// decrement shows the new one, for example 2 and then 1.
    /// </summary>
    private void OnBrickDestroyed()
    {
        if (p_destroyMode)
        {
            ChangeDestroyMode(true);
        }
        ShakeCamera();

        UpdateDestroyTimesCounter(-1);

        CheckIfDestroyToggleButtonActive();        
    }

    /// <summary>
    /// Three states: with charges left, the button is enabled; with no charges but tokens still on
    /// the field, it stays visible but disabled; with neither, ChangeDestroyButtonLook disables it.
    /// </summary>
    private void CheckIfDestroyToggleButtonActive()
    {
        if (destroyTimes > 0 || p_destroyCollectibles.Count > 0)
        {
            if (destroyTimes > 0)
            {
                p_destroyToggleBtn.controlIsEnabled = true;
                p_destroyToggleBtn.collider.enabled = true;
                p_destroyToggleBtn.SetToggleState(0);
            }
            else
            {
                p_destroyToggleBtn.animation.Stop();
                p_destroyToggleBtn.transform.localRotation = Quaternion.identity;
                p_destroyToggleBtn.controlIsEnabled = false;
                p_destroyToggleBtn.collider.enabled = false;
            }

            p_destroyToggleBtnRoot.SetActive(true);
        }
        else
        {
            ChangeDestroyButtonLook(false);
        }
    }
    
    #region UIPanelMethods
    public void RevealToolsPanel()
    {
        p_toolsPanel.Reveal();
    }

    public void HideToolsPanel()
    {
        p_toolsPanel.Hide();
    }

    /// <summary>
    /// Only wide levels show the minimap.
    /// </summary>
    public void RevealMiniMapPanel()
    {
        if ((p_miniMapPanelObject != null) && (p_arrayWidth > p_minArrayWidth))
        {
            p_miniMapPanelObject.SetActive(true);
        }
    }

    public void HideMiniMapPanel()
    {
        p_miniMapPanelObject.SetActive(false);
    }

    /// <summary>
    /// The star counter is hidden in levels without stars.
    /// </summary>
    public void RevealInfoPanel()
    {
        p_infoPanel.Reveal();

        if (p_stars.Count == 0)
        {
            starCounterLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            starCounterLabel.transform.parent.gameObject.SetActive(true);
        }
    }

    public void HideInfoPanel()
    {
        p_infoPanel.Hide();
    }
    #endregion

    #region Play/Speed Button Methods
    /// <summary>
    /// The first press after loading puts the cheese out; later presses toggle the speed.
    /// </summary>
    public void PlayOrSpeedButtonPressed()
    {
        if (levelLoaded)
        {
            if (!cheeseScript.p_cheeseOut)
            {
                cheeseScript.PutCheese();
            }
            else
            {
                ChangeTimeScale();
            }
        }
    }

    /// <summary>
    /// This method leaves the button disabled in the first level, where levelNumber + worldNumber
    /// == 0.
    /// </summary>
    public void EnableActivePauseButton()
    {
        if (levelNumber + worldNumber != 0)
        {
            p_activePauseDisabledObject.SetActive(false);
            p_activePauseToggleBtn.Hide(false);
            p_activePauseToggleBtn.controlIsEnabled = true;
            p_activePauseToggleBtn.collider.enabled = true;
            p_activePauseToggleBtn.SetToggleState(0);
        }
    }

    public void DisableActivePauseButton()
    {
        p_activePauseDisabledObject.SetActive(true);
        p_activePauseToggleBtn.SetToggleState(0);
        p_activePauseToggleBtn.controlIsEnabled = false;
        p_activePauseToggleBtn.collider.enabled = false;
        p_activePauseToggleBtn.Hide(true);
    }

    public void ManageSpeedToggleState()
    {
        if (Time.timeScale > 1.1f)
        {
            p_speedToggleBtn.SetToggleState(1);
        }
        else
        {
            p_speedToggleBtn.SetToggleState(0);
        }
    }

    public void StartManagePlayAndSpeedButtonCoroutine()
    {
        StartCoroutine(ManagePlayAndSpeedButton());
    }
    /// <summary>
    /// With the cheese out, the play button shrinks and hides and the speed toggle grows in from
    /// zero. Otherwise the play button shows at 0.5 scale, and the speed toggle is reset, disabled
    /// and hidden.
    /// </summary>
    private IEnumerator ManagePlayAndSpeedButton()
    {
        if (cheeseScript.p_cheeseOut)
        {
            yield return StartCoroutine(HOTween.To(p_playButtonRoot.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero)).WaitForCompletion());
            p_playButtonRoot.SetActive(false);
            p_speedToggleBtnRoot.SetActive(true);
            p_speedToggleBtn.controlIsEnabled = true;
            p_speedToggleBtn.collider.enabled = true;
            p_speedDisabledObject.SetActive(false);
            HOTween.From(p_speedToggleBtnRoot.transform, 0.3f, "localScale", Vector3.zero);
        }
        else
        {
            p_playButtonRoot.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            p_playButtonRoot.SetActive(true);
            p_playButton.controlIsEnabled = true;
            p_speedDisabledObject.SetActive(false);
            p_speedToggleBtn.SetToggleState(0);
            p_speedToggleBtn.controlIsEnabled = false;
            p_speedToggleBtn.collider.enabled = false;
            p_speedToggleBtnRoot.SetActive(false);
            yield return null;
        }

    }
    #endregion

    private void UpdateStarAndMiceLabels()
    {
        UpdateStarLabel();
        UpdateMiceLabel();
    }
    /// <summary>
    /// Collected is max(0, start - remaining): with 3 revealed and 1 left, the label reads 2/3.
    /// While ShowStars is still revealing, start trails the remaining count, so the max keeps the
    /// value at 0.
    /// </summary>
    private void UpdateStarLabel()
    {
        p_starsCollected = Mathf.Max(0, (numberOfStarsAtStart - p_stars.Count));
        starCounterLabel.text = p_starsCollected + "/" + numberOfStarsAtStart;
    }

    /// <summary>
    /// Win check. It compares finished mice with the mice still listed, since dead mice leave the
    /// list. With 5 at the start, 2 dead and 3 finished, the label reads 3/5 and GameOver(true)
    /// starts, unless an undo is loading.
    /// </summary>
    public void UpdateMiceLabel()
    {
        int numberOfMiceFinished = 0;
        numberOfMiceFinished = CheckIfNextLevelButtonVisible();
        miceCounterLabel.text = numberOfMiceFinished + "/" + numberOfMiceAtStart;
        if (numberOfMiceFinished == p_mouseArray.Count)
        {
            if (!loadingLastState)
            {
                StartCoroutine(GameOver(true));
            }
        }
    }

    /// <summary>
    /// True when every mouse other than the given one has finished.
    /// </summary>
    public bool CheckIfLastMouse(S_Mouse mouseToCheck)
    {
        foreach (S_Mouse curMouse in p_mouseArray)
        {
            if (!curMouse.Equals(mouseToCheck))
            {
                if (!curMouse.HasFinishedLevel())
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Counts finished mice. As a side effect, it shows the next-level button when at least one has
    /// finished and hides it otherwise.
    /// </summary>
    private int CheckIfNextLevelButtonVisible()
    {
        int numberOfMiceFinished = 0;
        foreach (S_Mouse mouse in p_mouseArray)
        {
            if (mouse.HasFinishedLevel())
            {
                numberOfMiceFinished++;
            }
        }

        if (numberOfMiceFinished > 0)
        {
            StartCoroutine(ShowNextLevelButton(true));
        }
        else
        {
            StartCoroutine(ShowNextLevelButton(false));
        }

        return numberOfMiceFinished;
    }

    /// <summary>
    /// Animates the level button, showing and hiding it.
    /// </summary>
    /// <param name="ifMakeVisible">Show the button?</param>
    /// <returns></returns>
    private IEnumerator ShowNextLevelButton(bool ifMakeVisible)
    {
        // Showing runs only when the root is inactive, so repeated calls do not replay the
        // animation. Hiding resets the scale to zero, so the next show grows from nothing.
        if (ifMakeVisible)
        {
            if (!p_nextLevelButtonRoot.activeInHierarchy)
            {
                p_nextLevelButtonRoot.SetActive(true);
                HOTween.To(p_nextLevelButton.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInOutBack));
                yield return StartCoroutine(WaitForTime(0.3f));
                if (p_toolsPanel.IsShowing)
                {
                    SpawnPOIParticlePosition(p_nextLevelButton.transform);
                }
                p_nextLevelButton.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                yield return StartCoroutine(WaitForTime(0.7f));
                p_nextLevelButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }
        else
        {
            p_nextLevelButtonRoot.transform.localScale = Vector3.zero;
            p_nextLevelButtonRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Saves the current level state.
    /// </summary>
    public void SaveCurrentLevelState()
    {
        // A held moving brick is stored only if it was already placed in the level; a brick fresh
        // from a button is not part of the snapshot. The snapshot is appended and the undo button
        // is enabled.
        S_MovingBrick movingBrickInHand = null;
        if (actualBrickScript != null && actualBrickScript.p_type == S_Brick.BrickType.MOVING)
        {
            movingBrickInHand = actualBrickScript as S_MovingBrick;
            if (!movingBrickInHand.AlreadyPlacedInLevel)
            {
                movingBrickInHand = null;
            }
        }
        levelStates.Add(new S_LevelState(p_activeBrickArray, p_stars, p_destroyCollectibles,
                                         p_mouseArray, brickButtons, destroyTimes, p_ratArray, movingBrickInHand));
        SetUndoButtonEnabled(true);
    }

    public void SetUndoButtonEnabled(bool ifEnabled)
    {
        p_undoButton.controlIsEnabled = ifEnabled;
        p_undoButton.collider.enabled = ifEnabled;
    }

    /// <summary>
    /// Returns the first button matching shape and type, skipping destroyed buttons. It returns
    /// null when none matches, and LoadLastLevelState then refills the brick holder instead.
    /// </summary>
    private S_BrickButton GetBrickButton(int shape, S_Brick.BrickType type)
    {
        S_BrickButton resultButton = null;
        foreach (S_BrickButton curButton in brickButtons)
        {
            if (curButton)
            {
                if (curButton.brickShape == shape && curButton.brickType == type)
                {
                    resultButton = curButton;
                    break;
                }
            }
        }
        return resultButton;
    }

    #region  GoToScreen Methods
    /// <summary>
    /// Saves stats and restores the music volume. Custom levels call LoadScene with menu and
    /// levelEditor. Premade levels call it with mapa and universalLevel, except after ending the
    /// level with worldNumber 3 and levelNumber 20, which plays the outro.
    /// </summary>
    private void ReturnToMainMenu()
    {
        gameButtonMapping.SetThisButtonMapping();
        S_StatsInLevel.instance().SaveStats();
        AudioController.SetCategoryVolume("Music", S_Settings.Instance.GetMusicVolume());

        if (!p_levelLoaderScript.playingPremadeLevel)
        {
            p_levelLoaderScript.LoadScene("menu", "levelEditor", true);
        }
        else
        {
            if (levelEnded && worldNumber == 3 && levelNumber == 20)
            {
                StartCoroutine(LoadOutro());
            }
            else
            {
                p_levelLoaderScript.LoadScene("mapa", "universalLevel", true);
            }
        }
    }
    #endregion

    /// <summary>
    /// Hides the game panels and makes the pause overlay's bring-in transition last 1 s toward
    /// opaque white; LoadOutro and LoadCutscene call it before their videos.
    /// </summary>
    private void PrepareForVideo()
    {
        HideToolsPanel();
        HideMiniMapPanel();
        HideInfoPanel();
        EZTransition transition = p_pauseMenuOverlay.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
        transition.animParams[0].duration = 1f;
        transition.animParams[0].color2 = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Fades to the overlay over 2 s in total, then hands over to the outro video. LoadCutscene
    /// below follows the same timing.
    /// </summary>
    private IEnumerator LoadOutro()
    {
        PrepareForVideo();
        yield return new WaitForSeconds(0.5f);
        p_pauseMenuOverlay.Reveal();
        yield return new WaitForSeconds(1.5f);
        S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.OUTRO, "mapa", true, false, true);
    }

    private IEnumerator LoadCutscene()
    {
        PrepareForVideo();
        yield return new WaitForSeconds(0.5f);
        p_pauseMenuOverlay.Reveal();
        yield return new WaitForSeconds(1.5f);
        S_VideoManager.instance().PlayVideoAndGoToLevel(S_VideoManager.VideoType.CUTSCENE, new Vector2(0, 4), true, false, true);
    }

    #region Undo Action
    /// <summary>
    /// Does nothing with an empty stack or while a restore is already running. If the snapshot
    /// predates the cheese release, active pause is turned off and disabled, and if the cheese is
    /// out now, speed returns to normal afterwards. The restore is wrapped in sun shafts, with undo
    /// disabled until it finishes and re-enabled if snapshots remain.
    /// </summary>
    private IEnumerator UndoCoroutine()
    {
        if (levelStates.Count < 1)
        {
            yield return null;
        }
        else if (!loadingLastState)
        {
            bool changeTimeScaleToNormalAfterUndo = false;
            if (!levelStates[levelStates.Count - 1].cheese.cheeseOut)
            {
                if (cheeseScript.p_cheeseOut)
                {
                    changeTimeScaleToNormalAfterUndo = true;
                }
                SetActivePause(false);
                DisableActivePauseButton();
            }

            S_TooltipManager.instance().tooltipRenderer.transform.localScale = Vector3.zero;
            S_TooltipManager.instance().HideTooltip();
            SetUndoButtonEnabled(false);
            loadingLastState = true;
            AudioController.Play("Undo");
            yield return StartCoroutine(ShowShafts());
            yield return StartCoroutine(LoadLastLevelState());
            yield return StartCoroutine(HideShafts());
            loadingLastState = false;
            if (changeTimeScaleToNormalAfterUndo)
            {
                SetNormalSpeed();
            }
            if (levelStates.Count > 0)
            {
                SetUndoButtonEnabled(true);
            }
        }
    }
    #endregion

    #region Screen Overlay
    public void ShowOverlay(float endValue, float duration)
    {
        screenOverlayScript.enabled = true;
        HOTween.To(screenOverlayScript, duration, new TweenParms().Prop("intensity", endValue));
    }

    /// <summary>
    /// Fades the overlay's intensity to 3, then disables the overlay.
    /// </summary>
    public void HideOverlay(float duration)
    {
        HOTween.To(screenOverlayScript, duration, new TweenParms().Prop("intensity", 3).OnComplete(DisableOverlay));
    }

    public void DisableOverlay()
    {
        screenOverlayScript.enabled = false;
    }
    #endregion

    #region SunShafts
    /// <summary>
    /// Sun shafts fade in over 0.25 s and out over 0.5 s, covering level rebuilds on repeat and
    /// undo.
    /// </summary>
    private IEnumerator ShowShafts()
    {
        sunShaftsScript.enabled = true;
        yield return StartCoroutine(
            HOTween.To(sunShaftsScript, 0.25f, new TweenParms().Prop("sunShaftIntensity", 1.5f)).WaitForCompletion());
    }

    private IEnumerator HideShafts()
    {
        yield return StartCoroutine(
            HOTween.To(sunShaftsScript, 0.5f, new TweenParms().Prop("sunShaftIntensity", 0)).WaitForCompletion());
        sunShaftsScript.enabled = false;
    }
    #endregion

    /// <summary>
    /// Pops the newest snapshot and restores it: destroy mode, stats, charges, button quantities,
    /// cheese and reel, stars and tokens. It then removes the current mice, rats and bricks. After
    /// an end-of-frame wait, bricks and any held moving brick are rebuilt; after another wait, rats
    /// and mice are created from their saved state. The mice label and the next-level button are
    /// refreshed at the end.
    /// </summary>
    private IEnumerator LoadLastLevelState()
    {
        if (levelStates.Count > 0)
        {
            if (p_destroyMode)
            {
                ChangeDestroyMode();
            }
            StartCoroutine(S_StatsManager.instance().IncreaseStat(S_StatsManager.StatTypes.UNDO_USED, 1, true, false));
            S_LevelState lastLevelState = levelStates[levelStates.Count - 1];
            levelStates.RemoveAt(levelStates.Count - 1);
            if (levelStates.Count <= 0)
            {
                SetUndoButtonEnabled(false);
            }
            ReturnBrickFromActiveButton();

            // Level stats are replaced with a copy of the saved dictionary, so later changes do
            // not alter the snapshot.
            S_StatsInLevel.instance().statsDictionaryInLevel = new Dictionary<S_StatsManager.StatTypes, int>(lastLevelState.statsInLevel);

            if (lastLevelState.destroyTimes != destroyTimes)
            {
                bool enableToggle = false;
                destroyTimes = lastLevelState.destroyTimes;
                UpdateDestroyTimesCounter();
                CheckIfDestroyToggleButtonActive();
            }
            // Buttons still present get their saved quantity; for buttons that are gone, the brick
            // holder refills the bricks instead.
            foreach (S_LevelState.BrickButtonInfo buttonInfo in lastLevelState.buttons)
            {
                S_BrickButton tmpButton = GetBrickButton(buttonInfo.shape, buttonInfo.type);
                if (tmpButton)
                {
                    tmpButton.SetBrickQuantity(buttonInfo.quantity);
                    tmpButton.UndoActions();
                }
                else
                {
                    S_BrickHolder.instance().RefillBrickInstantly(buttonInfo.shape, buttonInfo.type, buttonInfo.quantity);
                }
            }

            // Going back to before the cheese release puts the cheese back in and swaps the speed
            // button for the play button.
            if (!lastLevelState.cheese.cheeseOut)
            {
                if (cheeseScript.p_cheeseOut)
                {
                    StartCoroutine(musicControllerScript.UndidCheeseOut());
                }


                cheeseScript.p_cheeseOut = false;
                StartManagePlayAndSpeedButtonCoroutine();
            }
            // Bulbs, machine state and the reel's dumping duration follow the snapshot.
            cheeseScript.SetBulbsAndMachineState(lastLevelState.cheese.cheeseState, true);
            reelScript.LoadFromLevelState(lastLevelState.reel.dumpingDuration);

            for (int i = p_stars.Count - 1; i >= 0; i--)
            {
                p_stars[i].DeleteObject();
            }
            p_stars.Clear();
            foreach (S_LevelState.StarInfo starInfo in lastLevelState.stars)
            {
                InstantiateStarFromUndo(starInfo);
            }

            for (int i = p_destroyCollectibles.Count - 1; i >= 0; i--)
            {
                if (p_destroyCollectibles[i])
                {
                    p_destroyCollectibles[i].DeleteObject();
                }
            }
            p_destroyCollectibles.Clear();
            foreach (S_LevelState.DestroyInfo destroyInfo in lastLevelState.destroys)
            {
                InstantiateDestroyCollectibleFromUndo(destroyInfo);
            }

            for (int i = p_mouseArray.Count - 1; i >= 0; i--)
            {
                p_mouseArray[i].Clear();
            }

            for (int i = p_ratArray.Count - 1; i >= 0; i--)
            {
                p_ratArray[i].Clear();
            }

            UpdateStarLabel();

            // Bricks leave the grid without effects, and the rebuild waits until the end of the
            // frame after these removals.
            for (int i = p_activeBrickArray.Count - 1; i >= 0; i--)
            {
                p_activeBrickArray[i].DeleteBrickFromArrayNoEffects();
            }
            yield return StartCoroutine(WaitForFrameEnd());

            foreach (S_LevelState.BrickInfo brickInfoStruct in lastLevelState.activeBricks)
            {
                InstantiateBrickInLevel(brickInfoStruct);
            }

            // The held moving brick is recreated only if no restored brick carries its ID and its
            // prefabIndex is not negative.
            bool movingBrickInHandAlreadyOnLevel = false;
            foreach (S_Brick curBrick in p_activeBrickArray)
            {
                if (curBrick.BrickID == lastLevelState.movingBrickInHand.brickScriptID)
                {
                    movingBrickInHandAlreadyOnLevel = true;
                }
            }
            
            if (lastLevelState.movingBrickInHand.prefabIndex >= 0 &&
                !movingBrickInHandAlreadyOnLevel)
            {
                InstantiateMovingBrickInHand(lastLevelState.movingBrickInHand);
            }

            yield return StartCoroutine(WaitForFrameEnd());

            // Rats and mice are created fresh and restore themselves from lastState with
            // initingFromUndo set; each takes the current active pause state.
            foreach (S_LevelState.MouseInfo ratInfo in lastLevelState.rats)
            {
                GameObject ratObject = Instantiate(ratPrefab) as GameObject;
                S_Rat ratScript = ratObject.GetComponent<S_Rat>();
                ratScript.lastState = ratInfo;
                ratScript.initingFromUndo = true;
                ratScript.SetActivePause(isActivePause);
            }

            foreach (S_LevelState.MouseInfo mouseInfo in lastLevelState.mice)
            {
                GameObject mouseObject = Instantiate(mousePrefab) as GameObject;
                S_Mouse mouseScript = mouseObject.GetComponent<S_Mouse>();
                mouseScript.lastState = mouseInfo;
                mouseScript.initingFromUndo = true;
                mouseScript.SetActivePause(isActivePause);
            }

            UpdateMiceLabel();
        }

        yield return StartCoroutine(WaitForFixedFrame());
        CheckIfNextLevelButtonVisible();

    }

    /// <summary>
    /// Compares truncated coordinates, so (3.7, 2) equals (3.1, 2).
    /// </summary>
    public bool CompareIndex(Vector2 indexOne, Vector2 indexTwo)
    {
        bool xSame = (int)indexOne.x == (int)indexTwo.x;
        bool ySame = (int)indexOne.y == (int)indexTwo.y;
        return (xSame && ySame);
    }

    public void ShakeCamera()
    {
        StartCoroutine(ShakeCameras(0.5f, 0.3f));
    }

    /// <summary>
    /// The random offset is scaled by intensity * (1 - t)², so halfway through it is at most 0.3 *
    /// 0.25 = 0.075. Only the starting x is kept; y and z come from the offset around zero and are
    /// set to zero at the end.
    /// </summary>
    private IEnumerator ShakeCameras(float time, float intensity)
    {
        float timeRatio = 0f;
        float currentTime = 0f;
        float cameraX = p_mainCameraTransform.position.x;

        Vector3 shakePos = Vector3.zero;

        while (currentTime < time)
        {
            timeRatio = currentTime / time;
            shakePos = UnityEngine.Random.insideUnitSphere * intensity * (1f - timeRatio) * (1f - timeRatio);
            p_mainCameraTransform.position = shakePos + new Vector3(cameraX, 0, 0);
            currentTime += Time.deltaTime;
            yield return StartCoroutine(WaitForFrame());
        }

        p_mainCameraTransform.position = new Vector3(cameraX, 0, 0);
    }

    public bool IsGamePaused()
    {
        return p_pause;
    }

    public int GetLevelStateCount()
    {
        return levelStates.Count;
    }

    public void SetActualBrickToNull()
    {
        actualBrickScript = null;
    }

    /// <summary>
    /// Gets the root transform of the buttons that is being animated
    /// in the tutorial
    /// </summary>
    /// <returns></returns>
    public Transform GetUndoButtonRootTransform()
    {
        return p_undoButtonRoot.transform;
    }
    public Transform GetPlayButtonRootTransform()
    {
        return p_playButtonRoot.transform;
    }
    public GameObject GetSpeedDiasabledObject()
    {
        return p_speedDisabledObject;
    }

    public Transform GetActivePauseButtonRootTransform()
    {
        return p_activePauseButtonRoot.transform;
    }

    public bool GetSpeedUp()
    {
        return speedUp;
    }

    public bool GetLevelEnded()
    {
        return levelEnded;
    }

    // Getters 
    public static S_Brick_Manager instance()
    {
        return Instance;
    }

    public S_Brick BrickInHandScript
    {
        get 
        {
            return actualBrickScript;
        }
    }
    public GameObject BrickInHand
    {
        get
        {
            return actualBrick;
        }
    }
    /// <summary>
    /// Unity's null comparison also treats a destroyed brick object as not held.
    /// </summary>
    public bool IsBrickInHand()
    {
        if (actualBrick == null)
        {
            return false;
        }

        return true;
    }

    #region Methods related to Arcade
    public virtual void AddToActiveBrickArray(S_Brick brick)
    {
        p_activeBrickArray.Add(brick);
    }
    public void AddToMouseArray(S_Mouse mouse)
    {
        p_mouseArray.Add(mouse);
    }
    public void AddToRatArray(S_Rat rat)
    {
        p_ratArray.Add(rat);
    }

    public virtual void RemoveFromActiveBrickArray(S_Brick brick)
    {
        p_activeBrickArray.Remove(brick);
    }
    public bool IsActiveArrayContainingBricks()
    {
        if (p_activeBrickArray.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public int HowManyBricksAreInActiveArray()
    {
        return p_activeBrickArray.Count;
    }

    public List<S_Brick> GetActiveBrickArray()
    {
        return p_activeBrickArray;
    }

    public void RemoveFromLiquidArray(Vector2 liquidArrayIndex)
    {
        liquidElements[(int)liquidArrayIndex.x, (int)liquidArrayIndex.y] = null;
    }

    /// <summary>
    /// The cat reacts only when both flags are true. Removing the last mouse with checkForGameOver
    /// starts a loss. Otherwise the label refresh can start a win, for example when 3 mice had 2
    /// finished and the third is removed.
    /// </summary>
    public void RemoveFromMouseArray(S_Mouse mouse, bool checkForGameOver = true, bool animateCat = true)
    {
        p_mouseArray.Remove(mouse);

        if (checkForGameOver && animateCat)
        {
            S_Cat.instance().SetState(S_Cat.CatState.MOUSE_DEATH);
        }

        if ((p_mouseArray.Count <= 0) && checkForGameOver)
        {
            StartCoroutine(GameOver(false));
        }
        else if (checkForGameOver)
        {
            UpdateMiceLabel();
        }
    }

    public void RemoveFromRatArray(S_Rat rat)
    {
        p_ratArray.Remove(rat);
    }

    public void VoltageBrickTilesInWaterDestroyed(List<S_BrickTile> brickTiles)
    {
        StartCoroutine(VoltageBrickTilesInWaterDestroyedCoroutine(brickTiles));
    }
    
    /// <summary>
    /// Waits until every listed tile is destroyed, then one more frame end, and then lets voltage
    /// bricks recheck their contact with liquid.
    /// </summary>
    public IEnumerator VoltageBrickTilesInWaterDestroyedCoroutine(List<S_BrickTile> brickTiles)
    {
        bool brickTilesDestroyed = false;
        while (!brickTilesDestroyed)
        {
            brickTilesDestroyed = true;
            for (int i = brickTiles.Count - 1; i > -1; i--)
            {
                if (brickTiles[i] != null)
                {
                    brickTilesDestroyed = false;
                }
            }
            yield return StartCoroutine(WaitForFrameEnd());
        }
        yield return StartCoroutine(WaitForFrameEnd());

        foreach (S_Brick brick in p_activeBrickArray)
        {
            if (brick.p_type == S_Brick.BrickType.VOLTAGE)
            {
                brick.CheckIfTilesInLiquid();
            }
        }
    }

    /// <summary>
    /// A negative number stops the machines and the piston loop. Otherwise the machines play at (1
    /// + n) / timeScale, so n = 1 at 3x gives 0.667, and the first playing piston loop gets pitch 1
    /// + n.
    /// </summary>
    public void PlayMachineAnimations(int animationNumber)
    {
        if (animationNumber < 0)
        {
            AudioController.Stop("PistonLoop");
            foreach (Animation anim in p_machineAnimations)
            {
                anim.Stop();
            }
        }
        else
        {
            if (!AudioController.IsPlaying("PistonLoop"))
            {
                AudioController.Play("PistonLoop");
            }

            foreach (Animation anim in p_machineAnimations)
            {
                if (!anim.isPlaying)
                {
                    anim.Play();
                }
                foreach (AnimationState curAnimation in anim)
                {
                    curAnimation.speed = (1f + (float)animationNumber) / Time.timeScale;
                }
            }

            if (AudioController.IsPlaying("PistonLoop"))
            {
                desiredMachineAudioPitch = 1 + animationNumber;
                AudioController.GetPlayingAudioObjects("PistonLoop")[0].pitch = 1 + animationNumber;
            }
        }
    }

    /// <summary>
    /// Resets each machine animation to speed 1 before stopping it, and stops the piston loop if it
    /// is playing.
    /// </summary>
    private void StopMachineAnimations()
    {
        foreach (Animation anim in p_machineAnimations)
        {
            foreach (AnimationState curAnimation in anim)
            {
                curAnimation.speed = 1;
            }
            anim.Stop();
        }

        if (AudioController.IsPlaying("PistonLoop"))
        {
            AudioController.Stop("PistonLoop");
        }
    }

    public void InsertIntoLiquidArray(Vector2 arrayIndex, S_LiquidElement liquidElementScript)
    {
        // Out-of-range indices are ignored.
        if (!CheckIfIndexOutOfBounds(arrayIndex))
        {
            liquidElements[(int)arrayIndex.x, (int)arrayIndex.y] = liquidElementScript;            
        }
    }

    /// <summary>
    /// Inserts to array.
    /// </summary>
    /// <param name="xIndex"></param>
    /// <param name="yIndex"></param>
    /// <param name="tile"></param>
    /// 
    public void InsertIntoArray(int xIndex, int yIndex, S_ArrayElement tile)
    {
        // Out-of-range indices are ignored. Passing null clears a cell, and a non-null element
        // gets its arrayIndex set to the cell.
        if (!CheckIfIndexOutOfBounds(new Vector2(xIndex, yIndex)))
        {
            p_arrayElements[xIndex, yIndex] = tile;
            if (tile != null)
            {
                tile.arrayIndex = new Vector2(xIndex, yIndex);
            }
        }
    }

    public void InsertIntoArray(S_ArrayElement arrayElement)
    {
        // Uses the element's stored arrayIndex and does not update it.
        if (!CheckIfIndexOutOfBounds(arrayElement.arrayIndex))
        {
            p_arrayElements[(int)arrayElement.arrayIndex.x, (int)arrayElement.arrayIndex.y] = arrayElement;
        }
    }


    /// <summary>
    /// I suggest to use this method to left the brick on the active field.
    /// It adds brick to array and set actualBrick to null
    /// </summary>
    /// <param name="brick"></param>
    public void InsertIntoArray(S_Brick brick)
    {
        // Clears the hand first, then writes each tile at its current index; tiles outside the
        // grid are left out.
        actualBrick = null;
        actualBrickScript = null;
        Vector2 tempTileIndex;
        foreach (S_BrickTile curTile in brick.p_brickTileList)
        {
            tempTileIndex = curTile.GetArrayIndex();
            if (curTile)
            {
                curTile.arrayIndex = tempTileIndex;
            }
            InsertIntoArray((int)tempTileIndex.x, (int)tempTileIndex.y, curTile);
        }
    }

    /// <summary>
    /// Gets the array index.
    /// </summary>
    /// <param name="xIndex"></param>
    /// <param name="yIndex"></param>
    /// <returns></returns>
    public S_ArrayElement GetArrayIndex(int xIndex, int yIndex)
    {
        // Out-of-range indices return null, the same as an empty cell.
        if ((xIndex > -1) && (xIndex < p_arrayWidth) && (yIndex > -1) && (yIndex < p_arrayHeight))
        {
            return p_arrayElements[xIndex, yIndex];
        }
        else
        {
            return null;
        }
    }

    public S_ArrayElement GetArrayIndex(Vector2 index)
    {
        // Casting truncates toward zero, so -0.5 becomes column 0 and passes the range test here.
        int tempIndexX = (int)index.x;
        int tempIndexY = (int)index.y;

        if ((tempIndexX > -1) && (tempIndexX < p_arrayWidth) && (tempIndexY > -1) && (tempIndexY < p_arrayHeight))
        {
            return p_arrayElements[(int)index.x, (int)index.y];
        }
        else
        {
            return null;
        }
    }
    #endregion

    /// <summary>
    /// True for any width above 15, the same test that gates camera drag and the minimap.
    /// </summary>
    public bool IsCameraMoveAvailable()
    {
        if (p_arrayWidth > p_minArrayWidth)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool GetGameOverCoroutineStarted()
    {
        return gameOverCoroutineStarted;
    }

    /// <summary>
    /// Debug text of the grid, from the top row down: O for empty, B for a brick tile and S for any
    /// other element.
    /// </summary>
    public string GetArrayString()
    {
        string arrayString = string.Empty;

        for (int j = p_arrayHeight - 1; j > -1; j--)
        {
            for (int i = 0; i < p_arrayWidth; i++)
            {
                if (p_arrayElements[i, j] == null)
                {
                    arrayString += "O";
                }
                else
                {
                    if (p_arrayElements[i, j].elementType == S_ArrayElement.Type.BRICK_TILE)
                    {
                        arrayString += "B  ";
                    }
                    else
                    {
                        arrayString += "S  ";
                    }
                }
            }
            arrayString += "\n";
        }
        return arrayString;
    }

    /// <summary>
    /// Same layout for liquids: A for acid and W for water.
    /// </summary>
    public string GetLiquidArray()
    {

        string liquidString = string.Empty;

        for (int j = p_arrayHeight - 1; j > -1; j--)
        {
            for (int i = 0; i < p_arrayWidth; i++)
            {
                if (liquidElements[i, j] == null)
                {
                    liquidString += "O ";
                }
                else
                {
                    if (liquidElements[i, j].elementType == S_ArrayElement.Type.ACID_ELEMENT)
                    {
                        liquidString += "A  ";
                    }
                    else if (liquidElements[i, j].elementType == S_ArrayElement.Type.WATER_ELEMENT)
                    {
                        liquidString += "W  ";
                    }
                }
            }

            liquidString += "\n";
        }

        return liquidString;
    }
    public S_BrickButton GetActiveToggle()
    {
        return p_activeBrickBtn;
    }

    public void SetActiveToggle(S_BrickButton brick_button)
    {
        p_activeBrickBtn = brick_button;
    }

    public void ResetActiveToggleBtn()
    {
        if (p_activeBrickBtn)
        {
            p_activeBrickBtn = null;
        }
    }

    /// <summary>
    /// Needs both a source button and a held brick. The source button takes the highlight and gets
    /// the brick back; the return value says whether that happened.
    /// </summary>
    public bool ReturnBrickFromActiveButton(bool revealPanels = true)
    {
        if (p_activeBrickBtn != null && actualBrickScript != null)
        {
            if (p_highlightedBrickBtn)
            {
                p_highlightedBrickBtn.Highlight(false);
            }
            p_activeBrickBtn.Highlight(true);
            p_activeBrickBtn.ReturnBrick(revealPanels);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Highlights the next brick to pick up in level
    /// </summary>
    /// <param name="arrayMovement">Number of brick type to 
    /// move in the list - 1 for next, -1 for previous</param>
    /// <returns></returns>
    public IEnumerator HighlightNextBrick(int arrayMovement)
    {
        // Starts from the highlighted button's position, or from 0 if none matches, and moves by
        // arrayMovement. Past either end nothing changes; the list does not wrap. The old
        // highlight is cleared one frame end before the new one is set.
        int brickInHandIndex = 0;

        for (int i = 0; i < brickButtons.Count; i++)
        {
            if (brickButtons[i] == p_highlightedBrickBtn)
            {
                brickInHandIndex = i;
            }
        }

        int newHighLightedBrickIndex = brickInHandIndex + arrayMovement;

        if (newHighLightedBrickIndex > -1 && newHighLightedBrickIndex < brickButtons.Count)
        {
            if (p_highlightedBrickBtn)
            {
                p_highlightedBrickBtn.Highlight(false);
            }
            yield return StartCoroutine(WaitForFrameEnd());
            brickButtons[newHighLightedBrickIndex].Highlight(true);
        }
    }

    /// <summary>
    /// Picks up next brick in level
    /// </summary>
    /// <param name="arrayMovement">Number of brick type to 
    /// move in the list - 1 for next, -1 for previous</param>
    /// <returns></returns>
    public IEnumerator PickUpNextBrick(int arrayMovement)
    {
        // Expects a held brick. It finds the brick's source button and marks it highlighted. If
        // the neighbour at arrayMovement exists, the held brick is returned and that neighbour is
        // picked up after a frame end.
        int brickInHandIndex = 0;
        S_BrickButton brickInHandButton = actualBrickScript.GetBrickOriginButton();

        for (int i = 0; i < brickButtons.Count; i++)
        {
            if (brickButtons[i] == brickInHandButton)
            {
                brickInHandIndex = i;
                p_highlightedBrickBtn = brickButtons[i];
            }
        }
        int newBrickInHandIndex = brickInHandIndex + arrayMovement;

        if (newBrickInHandIndex > -1 && newBrickInHandIndex < brickButtons.Count)
        {
            ReturnBrickFromActiveButton(false);
            yield return StartCoroutine(WaitForFrameEnd());
            brickButtons[newBrickInHandIndex].PickUpBrick();
        }
    }

    /// <summary>
    /// The index as a fraction of the grid, minus 0.5: column 15 of 30 gives 0, and row 2 of 10
    /// gives -0.3.
    /// </summary>
    public void SetAlphaMaskTextureOffset(Vector3 brickPos)
    {
        Vector2 brickIndex = CalculateIndex(brickPos);
        float offsetX = brickIndex.x / p_arrayWidth - 0.5f;
        float offsetY = brickIndex.y / p_arrayHeight - 0.5f;

        gridScript.SetTextureOffset(new Vector2(offsetX, offsetY));
    }

    public void SetBrickToDestroy(S_Brick brick, Transform brickTransform)
    {
        p_brickToDestroy = brick;
        p_brickToDestroyTransform = brickTransform;
    }

    public S_Brick GetBrickToDestroyScript()
    {
        return p_brickToDestroy;
    }
    
    /// <summary>
    /// Int overload: sets the count and refreshes the label.
    /// </summary>
    public void SetDestroyTimes(int newDestroyTimes)
    {
        destroyTimes = newDestroyTimes;
        p_destroyTimesCounterLabel.text = destroyTimes.ToString();
    }
    public void SetArcadeButton(GameObject _arcadeButton)
    {
        p_arcadeButton = _arcadeButton;
    }

    /// <summary>
    /// No range check and no arrayIndex write-back, unlike InsertIntoArray.
    /// </summary>
    public void SetArrayElement(Vector2 index, S_ArrayElement newArrayElement)
    {
        
        p_arrayElements[(int)index.x, (int)index.y] = newArrayElement;
    }

    public Mesh GetStaticElementMesh(int meshIndex)
    {
        return p_staticMeshes[meshIndex];
    }

    public Mesh GetLiquidElementMesh(int meshIndex)
    {
        return p_liquidMeshes[meshIndex];
    }

    public Mesh GetLiquidFrameMesh(int meshIndex)
    {
        return p_frameMeshes[meshIndex];
    }

    public S_LiquidElement GetLiquidElement(Vector2 liquidIndex)
    {
        return liquidElements[(int)liquidIndex.x, (int)liquidIndex.y];
    }

    /// <summary>
    /// Records the mesh with the object's world matrix at call time, so moving the object later
    /// does not change the merged mesh. The returned struct is the key for RemoveStaticElementMesh,
    /// where List.Remove matches it by field equality. Merged meshes are rebuilt only by the load
    /// passes.
    /// </summary>
    public CombineInstance AddStaticElementMesh(Mesh meshToAdd, Transform objectTransform)
    {
        CombineInstance combineInstance;
        combineInstance = new CombineInstance();
        combineInstance.mesh = meshToAdd;
        combineInstance.transform = objectTransform.localToWorldMatrix;
        p_staticElementMeshes.Add(combineInstance);
        return combineInstance;
    }

    public CombineInstance AddLiquidFrameMesh(Mesh meshToAdd, Transform objectTransform)
    {
        CombineInstance combineInstance;
        combineInstance = new CombineInstance();
        combineInstance.mesh = meshToAdd;
        combineInstance.transform = objectTransform.localToWorldMatrix;
        p_liquidFrameElementMeshes.Add(combineInstance);
        return combineInstance;
    }

    public CombineInstance AddWaterMesh(Mesh meshToAdd, Transform objectTransform)
    {
        CombineInstance combineInstance;
        combineInstance = new CombineInstance();
        combineInstance.mesh = meshToAdd;
        combineInstance.transform = objectTransform.localToWorldMatrix;
        p_waterElementMeshes.Add(combineInstance);
        return combineInstance;
    }

    public CombineInstance AddAcidMesh(Mesh meshToAdd, Transform objectTransform)
    {
        CombineInstance combineInstance;
        combineInstance = new CombineInstance();
        combineInstance.mesh = meshToAdd;
        combineInstance.transform = objectTransform.localToWorldMatrix;
        p_acidElementMeshes.Add(combineInstance);
        return combineInstance;
    }

    public void RemoveStaticElementMesh(CombineInstance combinedMeshInstance)
    {
        p_staticElementMeshes.Remove(combinedMeshInstance);
    }

    public void RemoveLiquidFrameMesh(CombineInstance combinedMeshInstance)
    {
        p_liquidFrameElementMeshes.Remove(combinedMeshInstance);
    }

    public void RemoveWaterMesh(CombineInstance combinedMeshInstance)
    {
        p_waterElementMeshes.Remove(combinedMeshInstance);
    }

    public void RemoveAcidMesh(CombineInstance combinedMeshInstance)
    {
        p_acidElementMeshes.Remove(combinedMeshInstance);
    }

    /// <summary>
    /// The label is recomputed from the stars remaining in p_stars, so the star has to be removed
    /// from that list already for the count to rise.
    /// </summary>
    public void IncreaseStarCollected()
    {
        S_Cat.instance().SetState(S_Cat.CatState.ANIMA_COLLECTED);
        UpdateStarLabel();
    }
    public int GetNumberOfCollectedAnima()
    {
        return p_starsCollected;
    }

    public int GetArrayWidth()
    {
        return p_arrayWidth;
    }

    public int GetArrayHeight()
    {
        return p_arrayHeight;
    }

    public List<S_Mouse> GetMouseList()
    {
        return p_mouseArray;
    }

    public List<S_Rat> GetRatList()
    {
        return p_ratArray;
    }

    public int GetMouseCount()
    {
        return p_mouseArray.Count;
    }

    public bool GetDestroyMode()
    {
        return p_destroyMode;
    }

    public float GetCameraStartXPosition()
    {
        return p_mainCameraStartPosition.x;
    }

    public float GetCameraEndXPosition()
    {
        return p_mainCameraEndPosition.x;
    }

    public Camera GetBrickCamera()
    {
        return p_brickCamera;
    }

    public Transform GetBrickCameraTransform()
    {
        return p_mainCameraTransform;
    }

    public bool LoadingLastState
    {
        get
        {
            return loadingLastState;
        }
        set
        {
            loadingLastState = value;
        }
    }

    public int GetLevelNumber()
    {
        return levelNumber;
    }

    public int GetWorldNumber()
    {
        return worldNumber;
    }

    public bool GetLevelLoaded()
    {
        return levelLoaded;
    }

    public bool IfLoadingNextLevel()
    {
        return transitioningToNextLevel;
    }

    public List<S_Star> GetStarList()
    {
        return p_stars;
    }



    public int GetNumberOfAnimaAtStart()
    {
        return numberOfStarsAtStart;
    }

    /// <summary>
    /// Source of world prefabs, materials and background animations; Awake and InitArrays depend on
    /// it.
    /// </summary>
    [SerializeField]
    private S_WorldAssets assetsHolder;
    public void SetCatMaterialProperties(Material catMaterial)
    {
        assetsHolder.SetCatMaterialProperties(catMaterial);
    }

    /// <summary>
    /// The last mouse found on the index wins; returns null when there is none.
    /// </summary>
    public S_Mouse GetMouseOnIndex(Vector2 arrayIndex)
    {
        S_Mouse mouseOnIndex = null;
        foreach (S_Mouse mouse in p_mouseArray)
        {
            if (CompareIndex(mouse.GetIndexPosition(), arrayIndex))
            {
                mouseOnIndex = mouse;
            }
        }
        return mouseOnIndex;
    }

    public GameObject GetDestroyButtonRoot()
    {
        return p_destroyToggleBtnRoot;
    }

    public int GetDestroyTokensCount()
    {
        return p_destroyCollectibles.Count;
    }

    /// <summary>
    /// The same condition ChangeDestroyMode uses to enter destroy mode.
    /// </summary>
    public bool CanDestroyBrick()
    {
        return destroyTimes > 0 || destroyAvailable;
    }

    /// <summary>
    /// Charges plus tokens on the field; for example, 0 + 2 counts as available.
    /// </summary>
    public bool IsDestroyAvailableInLevel()
    {
        int availableDestroys = destroyTimes + p_destroyCollectibles.Count;
        return availableDestroys > 0;
    }

    #region Transform Speed Checking
    /// <summary>
    /// Samples speed each frame as (start - end) / deltaTime, so rightward motion reads negative.
    /// The loop stops on the frame after the flag is cleared.
    /// </summary>
    private IEnumerator GetTransformSpeed(Transform curTransform)
    {
        checkingTransformSpeed = true;
        while (checkingTransformSpeed)
        {
            Vector3 posBegin = curTransform.position;
            yield return new WaitForEndOfFrame();
            checkedTransformSpeed = (posBegin - curTransform.position) / Time.deltaTime;
        }
    }
    #endregion
   
}
