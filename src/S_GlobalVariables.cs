using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Persistent singleton that holds tuning values for the game and initialises HOTween.
/// </summary>
public class S_GlobalVariables : MonoBehaviour {

	private static S_GlobalVariables Instance;

	#region Sound

	public float musicVolumeAtStart;

	public float soundVolumeAtStart;
	#endregion

	#region Mouse properties
	public int mouseUnderWaterMaxTime = 10;

	public int mouseKillHeight = 3;

	public float mouseFallTime = .01f;

	public float mouseReleaseInterval = 3f;
	#endregion

    #region Cheese Properties
    public float cheeseZ = 14.5f;
	#endregion

	#region Reel Properties
	public float reelSpinStartSpeed = -50;
	public float reelSpinSpeedDump = 2;
	#endregion

	#region Tile and Collider Variables

	public float offZ = 100f;

	public float airZ = 16f;

	public float activeZ = 16f;

	public float fallTime = .05f;

	public float p_ghostFallSpeed = 0.05f;

	public float p_ghostTimeToFall = 0.5f;
	#endregion

	#region Level Variables
	public float screenZ = 25f;

	/// <summary>
  /// This tells how many steps there is in level generation coroutines
  /// While loading level, number tells how for is the process (to display it)
  /// </summary>
	public int levelLoadingStepCounter = 4;
    /// <summary>
    /// To be set for a given level at the level constructor level
    /// 
    /// Tells how many hits does it take for a tile to disappear
    /// </summary>
    public float tileDurability = 3f;

    #endregion

    /// <summary>
    /// Marks the object persistent before the singleton check. Destroy is deferred to the end of
    /// the frame, so a duplicate still reaches the HOTween.Init call below.
    /// </summary>
    void Awake() {

    DontDestroyOnLoad(gameObject);
    if (Instance == null){

      Instance = this;

    } else {
      Destroy(gameObject);
    }

    HOTween.Init(true, false, false);

  }

	/// <summary>
	/// Returns null until the first instance has run Awake.
	/// </summary>
	public static S_GlobalVariables instance(){

		return Instance;

	}
}
