/*
 * S_LevelState captures a running level (bricks, mice, rats, stars, destroy collectibles, brick
 * buttons, the brick in hand, reel, cheese and the level's stats) as plain structs, so the level
 * can be rebuilt from the snapshot later. S_LevelLoader is a singleton that persists across
 * scenes. It picks the level XML to play: premade levels come from serialized text assets indexed
 * twenty per world, and custom levels are looked up by name. It then runs an asynchronous scene
 * load behind a loading panel whose slide and transparency are animated. Its loadingScene flag
 * blocks a second load while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The constructor sizes every array from its input list, so an empty list gives an empty array,
/// not null.
/// </summary>
public class S_LevelState
{
	public bool brickInHand;	// True if player has a brick, false if he dropped it

	public BrickInfo[] 			activeBricks;
	/// <summary>
	/// Holds -999 in every field when no brick was in hand.
	/// </summary>
	public MovingBrickInHandInfo movingBrickInHand;	
	public MouseInfo[] 			mice;
	/// <summary>
	/// Rats reuse MouseInfo via its S_Rat constructor, which stores -1 as the cheese position.
	/// </summary>
	public MouseInfo[]			rats;
	public StarInfo[] 			stars;
	public DestroyInfo[] 		destroys;
	public BrickButtonInfo[]	buttons;

	public CheeseInfo 			cheese;
	public ReelInfo 			reel;

	public int					destroyTimes;

	// Extra information, not used for loading
	public Dictionary<S_StatsManager.StatTypes, int> statsInLevel;

	public struct MovingBrickInHandInfo
	{
		public int brickScriptID;
		public int prefabIndex;
		public int rotation;

		public MovingBrickInHandInfo (S_MovingBrick movingBrickScript)
		{
			// A null brick gives the -999 sentinel, so restoring code can tell "nothing in hand"
			// from a real brick ID.
			if (movingBrickScript != null)
			{
				brickScriptID 	= movingBrickScript.BrickID;
				prefabIndex		= movingBrickScript.GetPrefabIndex ();
				rotation		= movingBrickScript.p_rotationIndex;
			}
			else
			{
				brickScriptID 	= -999;
				prefabIndex		= -999;
				rotation		= -999;
			}
		}
	}

	public struct BrickInfo
	{
		public int brickScriptID;
		public int prefabIndex;
		public int rotation;
		public Vector2 index;

		public int[] 			tiles;					// -1: no tile, 1: tile, >1: current touch counter (crumbling brick)
		public Vector2 			explosiveBrickCountDown;// x is exploding step, y is its elapsed time
		public List<CrumbleStep>[] tileCrumbleSteps;
		public float[]			timeToCrumble;
		public float[]			tilesDurability;

		// Constructor from a brick script
		public BrickInfo (S_Brick brickScript)
		{
			brickScriptID		= brickScript.BrickID;
			explosiveBrickCountDown = Vector2.zero;

			index 		= brickScript.p_mainTileIndex;
			prefabIndex = brickScript.GetPrefabIndex ();
			rotation 	= brickScript.p_rotationIndex;

			// Armed bricks store (step, elapsed time), already exploded ones store (-5, -5), and
			// non-exploding bricks keep Vector2.zero.
			if (brickScript.p_type == S_Brick.BrickType.EXPLODING)
			{
				S_ExplodingBrick scriptExp = brickScript as S_ExplodingBrick;
		
				if (scriptExp.GetIsArmed ())
				{
					// exp step + its elapsed time
					explosiveBrickCountDown = new Vector2 ((float)scriptExp.p_explodeStep, scriptExp.elapsedTime);
				}
				else
				{
					// brick already kaboom
					explosiveBrickCountDown = new Vector2 (-5, -5);
				}
			}

			// Always four slots, even when the brick has fewer tiles; absent tiles are marked
			// rather than skipped.
			tiles 				= new int[4]; 		// One int for each tile, going in order Top - right - bottom - left
			timeToCrumble 		= new float[4];
			tilesDurability 	= new float[4];
			tileCrumbleSteps 	= new List<CrumbleStep>[4]; // 4 lists of crumble steps, one for each brick tile

			for (int i = 0; i < tiles.Length; i++)
			{
				// This uses Unity's bool conversion, so a destroyed tile counts as absent, just
				// like a null one.
				if (brickScript.p_brickTileArray[i]) // Tile exists
				{
					tilesDurability[i] = brickScript.p_brickTileArray[i].GetTileDurability ();

					if (brickScript.p_type == S_Brick.BrickType.CRUMBLING)
					{
						// The crumble steps are copied into a new list, so further crumbling of
						// the live tile does not change this snapshot.
						S_CrumblingBrickTile crumblingTile = brickScript.p_brickTileArray[i] as S_CrumblingBrickTile;

						// Save touch count
						tiles[i] = crumblingTile.currentTouchCount;

						// Save time to crumble
						timeToCrumble[i] = crumblingTile.timeToCrumble;

						// Save crumble steps left
						// Make a new list copy to store this list state

						tileCrumbleSteps[i] = new List<CrumbleStep> (crumblingTile.crumbleSteps);
					}
					else
					{
						// Non-crumbling tiles store 1 and leave their crumble-step list null and
						// their time to crumble at 0.
						tiles[i] = 1;
					}
				}
				else	// Rather not store it in these cases
				{
					// Absent tiles also keep a null crumble-step list.
					tiles[i] = -1;
					tilesDurability[i] = 0; 
				}
			}
		}
	}

	public struct CheeseInfo
	{
		public bool cheeseOut;
		public int cheeseMousePosition;
		public int cheeseState;

		public CheeseInfo (S_Cheese cheeseScript)
		{
			cheeseOut 			= 	cheeseScript.p_cheeseOut;
			cheeseMousePosition = 	cheeseScript.GetMousePositionIndex ();
			// The cheese state enum is stored as an int and must be cast back on restore.
			cheeseState 		= 	(int)cheeseScript.GetCheeseState ();
		}
	}

	public struct ReelInfo
	{
		public float dumpingDuration;

		public ReelInfo (S_Reel reelScript)
		{
			dumpingDuration = reelScript.GetDumpingDuration ();
		}
	}

	public struct MouseInfo
	{
		// Mouse state stuff
		public Vector2 index;
		public Vector2 direction;
		public S_Mouse.MouseState state;
		public Vector3 absolutePosition;
		public Vector3 absoluteEulerAngles;
		public float currentTweenTime;
		public float timeUntilJumpFromReel;
		public bool gameStarted;
		public bool isUnderWater;
		public float elapsedTimeUnderWater;
		public int fallCount;
		public int cheesePositionIndex;
		public bool loaded;

		/// <summary>
		/// Position and direction are taken from before the current tween, and currentTweenTime is
		/// stored beside them. gameStarted repeats the cheese's p_cheeseOut flag.
		/// </summary>
		public MouseInfo (S_Mouse mouseScript) 
		{
			index 				= mouseScript.GetIndexBeforeTween ();
			direction 			= mouseScript.GetDirectionBeforeTween ();
			
			state 				= mouseScript.GetCurrentState ();
			absolutePosition 	= mouseScript.p_mouseTransform.position;
			absoluteEulerAngles = mouseScript.p_mouseTransform.eulerAngles;
			
			currentTweenTime 	= mouseScript.GetTweenCompletion ();
			timeUntilJumpFromReel = mouseScript.GetTimeToJumpOffReel ();
			gameStarted			= mouseScript.GetCheeseScript ().p_cheeseOut;
			
			isUnderWater 		= mouseScript.GetIsUnderWater ();
			elapsedTimeUnderWater = mouseScript.GetTimeElapsedUnderWater ();
			
			fallCount			= mouseScript.GetFallCount ();
			cheesePositionIndex = mouseScript.GetCheesePositionIndex ();


			// Every constructor here sets loaded to false.
			loaded = false;
		}
		/// <summary>
		/// Same as the S_Mouse constructor, except that rats have no cheese position, which is
		/// stored as -1.
		/// </summary>
		public MouseInfo (S_Rat ratScript) 
		{
			index 				= ratScript.GetIndexBeforeTween ();
			direction 			= ratScript.GetDirectionBeforeTween ();
			
			state 				= ratScript.GetCurrentState ();
			absolutePosition 	= ratScript.p_mouseTransform.position;
			absoluteEulerAngles = ratScript.p_mouseTransform.eulerAngles;
			
			currentTweenTime 	= ratScript.GetTweenCompletion ();
			timeUntilJumpFromReel = ratScript.GetTimeToJumpOffReel ();
			gameStarted			= ratScript.GetCheeseScript ().p_cheeseOut;
			
			isUnderWater 		= ratScript.GetIsUnderWater ();
			elapsedTimeUnderWater = ratScript.GetTimeElapsedUnderWater ();
			
			fallCount			= ratScript.GetFallCount ();
			cheesePositionIndex = -1;


			loaded = false;
		}
		public MouseInfo(Vector2 _index, Vector2 _direction, S_Mouse.MouseState _state, Vector3 _absolutePosition, Vector3 _absoluteEulerAngles, float _currentTweenTime, float _timeUntilJump, bool _gameStarted, 
		                 bool _isUnderWater, float _elapsedTimeUnderWater, int _fallCount, int _cheesePositionIndex)
		{
			index 					= _index;
			direction 				= _direction;
			state 					= _state;
			absolutePosition 		= _absolutePosition;
			absoluteEulerAngles 	= _absoluteEulerAngles;
			currentTweenTime 		= _currentTweenTime;
			timeUntilJumpFromReel 	= _timeUntilJump;
			gameStarted 			= _gameStarted;
			isUnderWater 			= _isUnderWater;
			elapsedTimeUnderWater	= _elapsedTimeUnderWater;
			fallCount 				= _fallCount;
			cheesePositionIndex 	= _cheesePositionIndex;

			loaded					= false;
		}
		/// <summary>
		/// Only index, direction and state are printed; the timing and water fields are left out.
		/// </summary>
		public override string ToString ()
		{
			return this.index.ToString () + " " + this.direction.ToString () + " " + this.state.ToString ();
		}
	}

	/// <summary>
	/// Same layout as MouseInfo without gameStarted and cheesePositionIndex; the rats array in this
	/// class uses MouseInfo instead.
	/// </summary>
	public struct RatInfo
	{
		// Mouse state stuff
		public Vector2 index;
		public Vector2 direction;
		public S_Mouse.MouseState state;
		public Vector3 absolutePosition;
		public Vector3 absoluteEulerAngles;
		public float currentTweenTime;
		public float timeUntilJumpFromReel;
		public bool isUnderWater;
		public float elapsedTimeUnderWater;
		public int fallCount;
		public bool loaded;
		
		public RatInfo (S_Rat ratScript)
		{
			index 				= ratScript.GetIndexBeforeTween ();
			direction 			= ratScript.GetDirectionBeforeTween ();
			
			state 				= ratScript.GetCurrentState ();
			absolutePosition 	= ratScript.p_mouseTransform.position;
			absoluteEulerAngles = ratScript.p_mouseTransform.eulerAngles;
			
			currentTweenTime 	= ratScript.GetTweenCompletion ();
			timeUntilJumpFromReel = ratScript.GetTimeToJumpOffReel ();
			
			isUnderWater 		= ratScript.GetIsUnderWater ();
			elapsedTimeUnderWater = ratScript.GetTimeElapsedUnderWater ();
			
			fallCount			= ratScript.GetFallCount ();
			loaded 				= false;
		}
		public RatInfo(Vector2 _index, Vector2 _direction, S_Mouse.MouseState _state, Vector3 _absolutePosition, Vector3 _absoluteEulerAngles, float _currentTweenTime, float _timeUntilJump, bool _isUnderWater, float _elapsedTimeUnderWater, int _fallCount)
		{
			index 					= _index;
			direction 				= _direction;
			state 					= _state;
			absolutePosition 		= _absolutePosition;
			absoluteEulerAngles 	= _absoluteEulerAngles;
			currentTweenTime 		= _currentTweenTime;
			timeUntilJumpFromReel 	= _timeUntilJump;
			isUnderWater 			= _isUnderWater;
			elapsedTimeUnderWater	= _elapsedTimeUnderWater;
			fallCount 				= _fallCount;

			loaded					= false;
		}
	}

	/// <summary>
	/// Only the grid index is kept; collected stars are simply absent from the array.
	/// </summary>
	public struct StarInfo
	{
		public Vector2 index;

		public StarInfo (S_Star starScript)
		{
			index = starScript.GetArrayIndex ();
		}
	}

	public struct DestroyInfo
	{
		public Vector2 index;

		public DestroyInfo (S_DestroyCollectible destroy)
		{
			index = destroy.GetArrayIndex ();
		}
	}

	public struct BrickButtonInfo
	{
		public S_BrickButton		button;				// Button is unique, so we keep its reference
		public int					quantity;
		public S_Brick.BrickType	type;
		public int					shape;

		public BrickButtonInfo (S_BrickButton brickButton)
		{
			button 		= brickButton;
			quantity 	= brickButton.brickQuantity;
			shape 		= brickButton.brickShape;
			type 		= brickButton.brickType;
		}

		/// <summary>
		/// The argument's value is ignored. It builds a "not found" result: null button, quantity
		/// and shape -1, type NORMAL.
		/// </summary>
		public BrickButtonInfo (int dummy)
		{
			button 		= null;
			quantity 	= -1;
			shape 		= -1;
			type 		= S_Brick.BrickType.NORMAL;
		}
	}

	public S_LevelState (List<S_Brick> bricksInLevel, 
	                     List<S_Star> starsInLevel, 
	                     List<S_DestroyCollectible> destroysInLevel, 
	                     List<S_Mouse> miceInLevel, 
	                     List<S_BrickButton> buttonsInLevel, 
	                     int _destroyTimes,
						 List<S_Rat> ratsInLevel,
						 S_MovingBrick _movingBrickInHand)
	{
		// Built even when no brick is held; the struct constructor handles null.
		movingBrickInHand = new MovingBrickInHandInfo (_movingBrickInHand);

		activeBricks = new BrickInfo[bricksInLevel.Count];

		for (int i = 0; i < activeBricks.Length; i++)
		{
			activeBricks[i] = new BrickInfo (bricksInLevel[i]);
		}

		mice = new MouseInfo[miceInLevel.Count];

		for (int i = 0; i < mice.Length; i++)
		{
			mice[i] = new MouseInfo (miceInLevel[i]);
		}

		rats = new MouseInfo[ratsInLevel.Count];
		
		for (int i = 0; i < rats.Length; i++)
		{
			rats[i] = new MouseInfo (ratsInLevel[i]);
		}

		stars = new StarInfo[starsInLevel.Count];

		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = new StarInfo (starsInLevel[i]);
		}

		destroys = new DestroyInfo[destroysInLevel.Count];

		for (int i = 0; i < destroys.Length; i++)
		{
			destroys[i] = new DestroyInfo (destroysInLevel[i]);
		}

		buttons = new BrickButtonInfo[buttonsInLevel.Count];

		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = new BrickButtonInfo (buttonsInLevel[i]);
		}

		// Reel and cheese are read from their singletons, so both must exist when the snapshot is
		// taken.
		reel	= new ReelInfo (S_Reel.instance ());
		cheese	= new CheeseInfo (S_Cheese.instance ());

		// The stats dictionary below is copied, so stats gathered after the snapshot stay out of
		// it.
		destroyTimes = _destroyTimes;

		// the rest 
		statsInLevel = new Dictionary<S_StatsManager.StatTypes, int> (S_StatsInLevel.instance ().statsDictionaryInLevel);
	}

	/// <summary>
	/// Searches linearly by reference equality and returns the first match. With no match,
	/// including an empty buttons array, it returns the sentinel from BrickButtonInfo(0), whose
	/// quantity is -1.
	/// </summary>
	public BrickButtonInfo GetButtonInfoFromReference (S_BrickButton button)
	{
		BrickButtonInfo ret = new BrickButtonInfo (0);

		foreach (var info in buttons)
		{
			if (info.button == button)
			{
				ret = info;

				break;
			}
		}

		return ret;
	}
}

public class S_LevelLoader : MonoBehaviour 
{
	public UIBistateInteractivePanel loadingPanel;
	/// <summary>
	/// Cached in Start, so ShowLoadingPanel and HideLoadingPanel reuse the same transition objects.
	/// </summary>
	private EZTransition bringTransition, dismissTransition; // so we don't call GetTransition each time we wanna bring in-out the menu
	/// <summary>
	/// These flags make each Show/Hide pair idempotent: a repeated call does nothing.
	/// </summary>
	private bool isLoadingPanelVisible;

	public UIBistateInteractivePanel panelLogo;
	public UIBistateInteractivePanel panelTooltip;
	public TextMesh tipTextMesh;
	public S_TooltipStatic tooltipStatic;
	/// <summary>
	/// Logo and tooltip start as visible, so ShowLogo and ShowTooltip do nothing until a matching
	/// Hide has run.
	/// </summary>
	private bool isLogoVisible = true;
	private bool isTooltipVisible = true;

	public ParticleSystem loadingParticles;

	private int p_customLevelToLoad = 0;
	/// <summary>
	/// Level and world stay -1 until a premade level or a number setter assigns them.
	/// </summary>
	private int p_levelToLoad = -1;
	private int p_worldToLoad = -1;

	[SerializeField]			// Enables private varibles to be edited in editor
	private TextAsset[] p_puzzleXmls; // 20 levels per world
	/// <summary>
	/// The first S_LevelLoader to wake becomes Instance; Awake destroys any later one.
	/// </summary>
	static private S_LevelLoader Instance;

	/// <summary>
	/// Set by LoadCustomLevel, LoadPremadeLevel and SetXmlToLoad; holds the raw XML text of the
	/// level to build.
	/// </summary>
	[HideInInspector]
	public string 	currentLevelToLoadXmlString;
	[HideInInspector]
	public string 	currentLevelName;
	[HideInInspector]
	public bool 	creatingNewLevel;
	[HideInInspector]
	public string[] currentCustomLevelsNames;
	[HideInInspector]
	public bool		playingPremadeLevel;
	[HideInInspector]
	public bool		playingFromEditor;

	/// <summary>
	/// Parallel lists read by the same index in LoadNextCustomLevel; InitListOfPlayableLevels fills
	/// only the names.
	/// </summary>
	public List<string> playableCustomLevels;
	public List<int>	playableLabNumbers;

	public string 	currentSceneName;
	public string 	lastSceneName;

	/// <summary>
	/// Set for the whole of LoadSceneCoroutine; LoadScene ignores calls while it is true.
	/// </summary>
	private bool 	loadingScene;

	/// <summary>
	/// EDIT opens the level editor, PLAY plays from the menu or map, and PLAY_EDIT plays a level
	/// started from the editor.
	/// </summary>
	public enum LoadType
	{
		PLAY,
		EDIT,
		PLAY_EDIT
	}

	/// <summary>
	/// A duplicate loader, such as one in a reloaded scene, removes its own GameObject so only one
	/// Instance exists.
	/// </summary>
	private void Awake ()
	{
		// Persists through scene loads
		if (!Instance)
		{
			Instance = this;
		}
		else
		{
			Destroy (gameObject);
			return;
		}
	}

	void Start () 
	{
		DontDestroyOnLoad (gameObject);
		
		// Setup menu card fly ins - fly outs - EZTransition stuff
		bringTransition = loadingPanel.GetTransition(UIPanelManager.SHOW_MODE.BRING_IN); 
		dismissTransition = loadingPanel.GetTransition(UIPanelManager.SHOW_MODE.DISMISS);
		
		Transform tr 												= loadingPanel.transform;
		
		// Bring vec from center to its real position
		bringTransition.animParams[0].vec			= loadingPanel.transform.localPosition;
		// The bring-in slides from the panel's authored local position to x = 0 and keeps y and z.
		// The dismiss below is the exact reverse.
		bringTransition.animParams[0].vec2			= new Vector3 (0, tr.localPosition.y, tr.localPosition.z);
		
		dismissTransition.animParams[0].vec 	= new Vector3 (0, tr.localPosition.y, tr.localPosition.z);
		dismissTransition.animParams[0].vec2 	= loadingPanel.transform.localPosition;

		// Model instantiate delegate
		bringTransition.AddTransitionEndDelegate (InstantiateMainMenu);

		// InstantiateMainMenu was added as a bring-in end delegate just above, so this first
		// bring-in loads the main menu model when it ends. The particle scale is then set from the
		// GUI width and height ratios, times 0.9.
		ShowLoadingPanel ();

		// apply zoom to particle emitter
		loadingParticles.transform.localScale = new Vector3 (S_GUIManager.instance ().widthRatio * 0.9f, S_GUIManager.instance ().heightRatio * 0.9f, 0);
	}

	/// <summary>
	/// Removes itself after running, so later loading-panel bring-ins do not reload the main menu.
	/// </summary>
	private void InstantiateMainMenu (EZTransition transition)
	{
		//Instantiate main menu model
		S_GUICamera_MouseCraft.instance().LoadMainMenu ();
		// Remove callback
		bringTransition.RemoveTransitionEndDelegate (InstantiateMainMenu);
	}

	public void ShowTooltip ()
	{
		if (!isTooltipVisible)
		{
			this.isTooltipVisible = true;
			this.panelTooltip.BringIn ();
		}
	}

	public void HideTooltip ()
	{
		if (isTooltipVisible)
		{
			this.isTooltipVisible = false;
			this.panelTooltip.Dismiss ();
		}
	}

	public void ShowLogo ()
	{
		if (!this.isLogoVisible)
		{
			this.isLogoVisible = true;
			this.panelLogo.BringIn ();
		}
	}

	public void HideLogo ()
	{
		if (this.isLogoVisible)
		{
			this.isLogoVisible = false;
			this.panelLogo.Dismiss ();
		}
	}

	/// <summary>
	/// Starts the slide, turns on particles, and tweens the material alpha to 140/255 (about 0.55)
	/// over the same duration as the slide.
	/// </summary>
	public void ShowLoadingPanel ()
	{
		if (!this.isLoadingPanelVisible)
		{
			this.isLoadingPanelVisible = true;

			bringTransition.Start ();
			this.loadingParticles.enableEmission = true;

			Color c = loadingPanel.renderer.material.color;
			c.a = 140f / 255f;

			HOTween.To (loadingPanel.renderer.material, bringTransition.animParams[0].duration, new TweenParms ().Prop ("color", c));
		}
	}

	/// <summary>
	/// Mirrors ShowLoadingPanel: slides out, stops particle emission and fades alpha to 0 over the
	/// dismiss duration.
	/// </summary>
	public void HideLoadingPanel ()
	{
		if (this.isLoadingPanelVisible)
		{
			this.isLoadingPanelVisible = false;
			
			dismissTransition.Start ();
			this.loadingParticles.enableEmission = false;

			Color c = loadingPanel.renderer.material.color;
			c.a = 0;
			
			HOTween.To (loadingPanel.renderer.material, dismissTransition.animParams[0].duration, new TweenParms ().Prop ("color", c));
		}
	}

	/// <summary>
	/// Changes only the GameObject's active state; isLoadingPanelVisible is not updated.
	/// </summary>
	public void SetLoadingPanelActive (bool valueToSet)
	{
		loadingPanel.gameObject.SetActive (valueToSet);
	}

	/// <summary>
	/// A request made during a load is dropped, not queued.
	/// </summary>
	public void LoadScene (string sceneName, string sceneLoadingFrom, bool bringLoadingPanel = true)
	{
		if (!loadingScene)
			StartCoroutine (LoadSceneCoroutine (sceneName, sceneLoadingFrom, bringLoadingPanel));
	}

	/// <summary>
	/// Order matters: show the tip and panel, wait for the slide, notify the GUI camera, wait
	/// again, load, record the scene names, run scene-specific steps, and clear the flag last.
	/// </summary>
	private IEnumerator LoadSceneCoroutine (string sceneToLoad, string sceneLoadingFrom, bool bringLoadingPanel = true)
	{
		loadingScene = true;

		this.tipTextMesh.renderer.enabled = true;
		this.tipTextMesh.text = S_Locals.instance.GetCurrentLanguageTip ();

		if (bringLoadingPanel)
			ShowLoadingPanel ();

		// WaitForSeconds counts scaled time, so a paused game (timeScale 0) would stall the waits
		// below.
		Time.timeScale = 1;
		// Wait for animation to end
		yield return new WaitForSeconds (1);
		S_CursorManager.instance ().ChangeCursor (S_CursorManager.CursorType.LOADING);

		// notify GUICamera to discard the main menu GUI
		S_GUICamera_MouseCraft.instance ().OnSceneLoadStart (sceneToLoad);
		
		// Wait a little to let Unity dispose of all objects
		yield return new WaitForSeconds (0.1f);
		// Yielding the AsyncOperation resumes the coroutine only after the new scene has finished
		// loading.
		yield return Application.LoadLevelAsync (sceneToLoad);

		// Scene names change only after the load completes, so during loading they still describe
		// the previous scene.
		lastSceneName		= sceneLoadingFrom;
		currentSceneName	= sceneToLoad;
		S_GUICamera_MouseCraft.instance ().OnSceneLoadEnd (currentSceneName);

		// Only "mapa" and "levelEditor" hide the loading panel here; for every other scene it is
		// still up when this coroutine ends.
		switch (sceneToLoad)
		{
		case "mapa":
			HideLoadingPanel ();
			break;
			
		// The main theme is restarted, after a 0.5-second music stop, only when it is not already
		// playing, so returning to the menu does not restart it.
		case "menu":
			//Instantiate main menu model
			S_GUICamera_MouseCraft.instance().LoadMainMenu ();
			
			//Play music
			if (!AudioController.IsPlaying ("MainTheme"))
			{
				AudioController.StopMusic (0.5f);
				AudioController.PlayMusic ("MainTheme");
			}
			break;
			
		case "levelEditor":
			AudioController.StopMusic ();
			HideLoadingPanel ();
			break;
			
		// Music keeps playing through NEW_WORLD videos and stops for any other video type.
		case "videoPlayer":
		case "videoPlayer_ffmpeg":
			if(S_VideoManager.instance().GetCurrentVideoType() != S_VideoManager.VideoType.NEW_WORLD)
				AudioController.StopMusic ();
			break;

		// Covers the universalLevelN scenes and any other scene name.
		default:
			AudioController.StopMusic ();
			break;
		}

		S_CursorManager.instance ().ChangeCursor (S_CursorManager.CursorType.NORMAL);
		this.tipTextMesh.renderer.enabled = false;
		loadingScene = false;
	}

	/// <summary>
	/// The state fields are set before LoadScene runs, even if LoadScene drops the request because
	/// a load is in progress. The logo and tooltip are shown for every load type.
	/// </summary>
	public void LoadCustomLevel (string levelName, int labNumber, LoadType loadType)
	{
		playingPremadeLevel = false;
		S_GUICamera_MouseCraft.instance().DestroyMainMenuGUI ();
		currentLevelToLoadXmlString = S_MclFileCreator.GetXmlTextFromLevelName (levelName);
		currentLevelName			= levelName;

		if (labNumber == 0)
		{
			// extract lab value from meta level so it can be played
			var doc = new System.Xml.XmlDocument() { InnerXml = currentLevelToLoadXmlString };
			
			var levelElement = doc.DocumentElement; // <Level>
			
			// Reads the root element's second attribute by position, so attribute order in the
			// file matters. If parsing fails, lab 1 is used.
			if (!int.TryParse (levelElement.Attributes[1].Value, out labNumber))
			{
				labNumber = 1;
			}
		}

		// For example, lab 3 loads the scene "universalLevel3".
		string toLoad = "universalLevel" + labNumber;

		switch (loadType)
		{
		case LoadType.EDIT:
			playingFromEditor = false;
			LoadScene ("levelEditor", "menu", true);
			
			break;
			
		case LoadType.PLAY: // Playing from main menu or hard level
			playingFromEditor = false;
			LoadScene (toLoad, "menu", true);
			
			break;
			
		case LoadType.PLAY_EDIT : // Playing from level editor
			playingFromEditor = true;
			LoadScene (toLoad, "levelEditor", true);

			break;
		}

		this.ShowLogo ();
		this.ShowTooltip ();
	}

	/// <summary>
	/// Advances to the next name and wraps to the start. With three levels and the current one at
	/// index 2, it loads index 0. A name missing from the list gives IndexOf -1, which also becomes
	/// 0. Both lists must hold at least i + 1 entries.
	/// </summary>
	public void LoadNextCustomLevel ()
    {
        int i = this.playableCustomLevels.IndexOf (currentLevelName);
        int l = this.playableCustomLevels.Count;
        
        if (i < l - 1)
        {
        	i++;
        }
        else
        {
        	i = 0; // repetir la lista
        }

		LoadCustomLevel (this.playableCustomLevels[i], this.playableLabNumbers[i], LoadType.PLAY);
    }
	
	/// <summary>
	/// Sets creatingNewLevel and loads the editor with no XML chosen here; the level is named "new
	/// level".
	/// </summary>
	public void LoadEmptyLevelInEditor ()
	{
		playingPremadeLevel = false;
		creatingNewLevel	= true;
		LoadScene ("levelEditor", "menu", true);
		currentLevelName 	= "new level";

		S_GUICamera_MouseCraft.instance().DestroyMainMenuGUI ();
	}
	
	/// <summary>
	/// Flat index = level + world * 20, so world 1, level 3 reads asset 23. PLAY loads
	/// "universalLevel" + (world + 1). PLAY_EDIT matches no case, so it sets the fields without
	/// loading a scene.
	/// </summary>
	public void LoadPremadeLevel (int worldIndex, int levelIndex, LoadType loadType)
	{
		p_levelToLoad = levelIndex;
		p_worldToLoad = worldIndex;
		playingPremadeLevel 		= true;
		S_GUICamera_MouseCraft.instance().DestroyMainMenuGUI ();

		currentLevelToLoadXmlString = p_puzzleXmls [levelIndex + worldIndex * 20].text;
		currentLevelName			= p_puzzleXmls [levelIndex + worldIndex * 20].name;

		switch (loadType)
		{
		case LoadType.EDIT:
			playingFromEditor = false;
			LoadScene ("levelEditor", "menu", true);
			break;
	
		case LoadType.PLAY: // Playing from main menu or hard level
			playingFromEditor = false;
			LoadScene ("universalLevel" + (worldIndex + 1).ToString (), "mapa", true);
			break;
		}
	}

	/// <summary>
	/// With setXml false, the level number is still stored, but the method returns false.
	/// </summary>
	public bool SetLevelNumber (int levelToLoad, bool setXml = true)
	{
		p_levelToLoad = levelToLoad;
		
		if (setXml)
		{
			return SetXmlToLoad ();
		}
		else return false;
	}

	/// <summary>
	/// Levels 20 and above are rejected without changing the XML. The world must already be set;
	/// for example, world 2, level 5 reads asset 45.
	/// </summary>
	private bool SetXmlToLoad ()
	{
		if (p_levelToLoad < 20)
		{
			currentLevelToLoadXmlString = p_puzzleXmls [p_levelToLoad + p_worldToLoad * 20].text;	
			return true;
		}
		else return false;
	}

	public int GetLevelNumber ()
	{
		return p_levelToLoad;
	}

	public int GetWorldNumber ()
	{
		return p_worldToLoad;
	}

	public void SetWorldNumber (int worldToLoad)
	{
		p_worldToLoad = worldToLoad;
	}

	public string LastSceneName {
		get {
			return lastSceneName;
		}
		set {
			lastSceneName = value;
		}
	}

	public string CurrentSceneName {
		get {
			return currentSceneName;
		}
		set {
			currentSceneName = value;
		}
	}

	/// <summary>
	/// Uses the same index formula as SetXmlToLoad, but without the level &lt; 20 check.
	/// </summary>
	public TextAsset GetLevelXML ()
	{
		return p_puzzleXmls [p_levelToLoad + 20 * p_worldToLoad];
	}

	static public S_LevelLoader instance ()
	{
		return Instance;
	}

	/// <summary>
	/// The count of premade levels across all worlds, not per world.
	/// </summary>
	public int GetLevelCount ()
	{
		return p_puzzleXmls.Length;
	}
	
	// S_LevelItem list which contains all playable and manually edited levels
	public void InitListOfPlayableLevels (List<S_LevelItem> allCustomLevels)
	{
		this.playableCustomLevels = new List<string> ();
        
        foreach (S_LevelItem s in allCustomLevels)
        {
        	this.playableCustomLevels.Add (s.GetLevelName ());
        }
    }

	/// <summary>
	/// Outside code can also set or clear this flag, which LoadScene uses to block overlapping
	/// loads.
	/// </summary>
	public bool LoadingScene {
		get {
			return loadingScene;
		}
		set {
			loadingScene = value;
		}
	}

}
