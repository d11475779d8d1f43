using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The level's goal and its start machine. The cheese waits in the machine until the Play button is pressed;
/// then it comes out, the mice are let go from the reel and the machine starts. Every mouse that reaches the cheese
/// takes one of the eating places, presses the button there and lights a bulb, which makes the machine run faster.
/// </summary>
public class S_Cheese : MonoBehaviour
{
	#region Public variables
	/// <summary>
	/// Where the mice eat, one place for each mouse (S_Mouse moves there and is parented to it).
	/// </summary>
	public Transform[] mousePositions;
	/// <summary>
	/// The button under each eating place, pressed when the mouse gets there.
	/// </summary>
	public Animation[] buttonAnimations;
	/// <summary>
	/// The lit bulbs of the machine, switched on one for each mouse at the cheese.
	/// </summary>
	public GameObject[] bulbs;

	/// <summary>
	/// True once the Play button was pressed: the cheese is out and the mice are running.
	/// </summary>
	public bool p_cheeseOut;
	#endregion

	#region Private variables
	[SerializeField]
	private Transform p_thisTransform;
	[SerializeField]
	private Animation p_cheeseAnimation;
	// The cheese takes two cells (its index and the one on the right), so it sits between them
	[SerializeField]
	private Vector3 p_positionOffset = new Vector3(0.5f, 0f, 0f);

	private const string CHEESE_OUT_ANIMATION = "cheeseOut";
	private const float BULB_SHOW_TIME = 0.3f;

	private static S_Cheese Instance;

	private Vector2 p_arrayIndex;
	private S_Level_Info.CheeseState p_cheeseState = S_Level_Info.CheeseState.No_Cheese;
	// The next eating place to hand out
	private int p_mousePositionIndex;
	// The eating places whose button a mouse has pressed
	private bool[] p_pressedButtons;
	#endregion

	#region Init
	private void Awake()
	{
		// The level's cheese is the last one made: the one before is removed by DestroyInstance
		Instance = this;

		if (p_thisTransform == null)
		{
			p_thisTransform = transform;
		}
		p_pressedButtons = new bool[Mathf.Max(1, mousePositions.Length)];
	}

	public static S_Cheese instance()
	{
		return Instance;
	}

	public static void DestroyInstance()
	{
		if (Instance != null)
		{
			Destroy(Instance.gameObject);
		}
		Instance = null;
	}

	/// <summary>
	/// Sent by S_Brick_Manager.InstantiateCheese: puts the cheese on its cells, in the machine, with the bulbs off.
	/// </summary>
	public void Init(Vector2 arrayIndex)
	{
		p_arrayIndex = arrayIndex;

		Vector3 position = S_Brick_Manager.instance().CalculateBrickPosition(arrayIndex) + p_positionOffset;
		position.z = S_GlobalVariables.instance().cheeseZ;
		p_thisTransform.position = position;

		p_cheeseOut = false;
		p_cheeseState = S_Level_Info.CheeseState.No_Cheese;
		p_mousePositionIndex = 0;
		p_pressedButtons = new bool[Mathf.Max(1, mousePositions.Length)];

		foreach (GameObject bulb in bulbs)
		{
			if (bulb != null)
			{
				bulb.SetActive(false);
			}
		}
	}
	#endregion

	#region Game start
	/// <summary>
	/// What the Play button does: the cheese comes out, the mice are let go and the machine starts.
	/// </summary>
	public void PutCheese()
	{
		S_Brick_Manager brickManager = S_Brick_Manager.instance();
		if (p_cheeseOut || !brickManager.GetLevelLoaded())
		{
			return;
		}

		// The mice go first: the undo state saved there must still have the cheese in,
		// so that undoing it brings the level back to before the start
		brickManager.ReleaseMice();

		p_cheeseOut = true;
		brickManager.StartManagePlayAndSpeedButtonCoroutine();

		PlayCheeseOutAnimation();
		SetBulbsAndMachineState((int)S_Level_Info.CheeseState.Cheese_Out, false);

		S_MusicController musicController = S_MusicController.instance();
		if (musicController != null)
		{
			musicController.CheeseOut();
		}
	}

	/// <summary>
	/// Puts the cheese back in the machine (the tutorial shows it and hides it again before the start).
	/// </summary>
	public void HideCheese()
	{
		if (p_cheeseOut)
		{
			return;
		}
		PutCheeseBack(false);
	}

	private void PlayCheeseOutAnimation()
	{
		if (p_cheeseAnimation == null || p_cheeseAnimation[CHEESE_OUT_ANIMATION] == null)
		{
			return;
		}
		p_cheeseAnimation[CHEESE_OUT_ANIMATION].speed = 1f;
		p_cheeseAnimation.Play(CHEESE_OUT_ANIMATION);
	}

	private void PutCheeseBack(bool instant)
	{
		if (p_cheeseAnimation == null)
		{
			return;
		}
		AnimationState cheeseOutState = p_cheeseAnimation[CHEESE_OUT_ANIMATION];
		if (cheeseOutState == null)
		{
			return;
		}

		if (instant)
		{
			// Show the first frame of the way out: the cheese is in the machine
			p_cheeseAnimation.Stop();
			cheeseOutState.speed = 1f;
			cheeseOutState.enabled = true;
			cheeseOutState.time = 0f;
			p_cheeseAnimation.Sample();
			cheeseOutState.enabled = false;
		}
		else
		{
			// The way out played backwards
			if (!p_cheeseAnimation.IsPlaying(CHEESE_OUT_ANIMATION))
			{
				cheeseOutState.time = cheeseOutState.length;
			}
			cheeseOutState.speed = -1f;
			p_cheeseAnimation.Play(CHEESE_OUT_ANIMATION);
		}
	}

	public Animation GetAnimation()
	{
		return p_cheeseAnimation;
	}
	#endregion

	#region Bulbs and machine
	public S_Level_Info.CheeseState GetCheeseState()
	{
		return p_cheeseState;
	}

	/// <summary>
	/// Lights as many bulbs as the state tells and runs the machine at its speed.
	/// loadingLevelState: an undo puts the state back - no effects, and the eating places are handed out again
	/// from there (the mice that were at the cheese take theirs back through GetMouseTransform).
	/// </summary>
	public void SetBulbsAndMachineState(int cheeseState, bool loadingLevelState)
	{
		cheeseState = Mathf.Clamp(cheeseState, (int)S_Level_Info.CheeseState.No_Cheese, (int)S_Level_Info.CheeseState.Three_Bulbs);
		S_Level_Info.CheeseState newState = (S_Level_Info.CheeseState)cheeseState;
		int litBulbs = Mathf.Max(0, cheeseState - (int)S_Level_Info.CheeseState.Cheese_Out);

		for (int i = 0; i < bulbs.Length; i++)
		{
			if (bulbs[i] == null)
			{
				continue;
			}
			bool lit = i < litBulbs;
			if (bulbs[i].activeSelf != lit)
			{
				bulbs[i].SetActive(lit);
				if (lit && !loadingLevelState)
				{
					HOTween.From(bulbs[i].transform, BULB_SHOW_TIME, "localScale", Vector3.zero);
				}
			}
		}

		if (loadingLevelState)
		{
			p_mousePositionIndex = litBulbs;
			for (int i = 0; i < p_pressedButtons.Length; i++)
			{
				p_pressedButtons[i] = i < litBulbs;
			}

			if (newState == S_Level_Info.CheeseState.No_Cheese && p_cheeseState != S_Level_Info.CheeseState.No_Cheese)
			{
				PutCheeseBack(true);
			}
		}

		p_cheeseState = newState;

		// During the active pause the machine stands still; its speed comes back when the pause ends
		S_Brick_Manager brickManager = S_Brick_Manager.instance();
		if (newState == S_Level_Info.CheeseState.No_Cheese || !brickManager.isActivePause)
		{
			brickManager.PlayMachineAnimations(cheeseState - 1);
		}
	}
	#endregion

	#region Eating places
	/// <summary>
	/// The eating place the next mouse gets.
	/// </summary>
	public int GetMousePositionIndex()
	{
		return p_mousePositionIndex;
	}

	/// <summary>
	/// Where the mouse eats. firstTime: the mouse takes the place now; otherwise it comes back to it after an undo.
	/// </summary>
	public Transform GetMouseTransform(int positionIndex, bool firstTime)
	{
		if (firstTime)
		{
			p_mousePositionIndex = positionIndex + 1;
		}
		else
		{
			p_mousePositionIndex = Mathf.Max(p_mousePositionIndex, positionIndex + 1);
		}

		if (mousePositions.Length == 0)
		{
			return p_thisTransform;
		}
		return mousePositions[positionIndex % mousePositions.Length];
	}

	/// <summary>
	/// The mouse got to its place: it stays with the cheese, presses the button there and lights a bulb.
	/// </summary>
	public void ParentAndPlayButtonAnimation(Transform mouseTransform, int positionIndex)
	{
		mouseTransform.parent = GetMouseTransform(positionIndex, false);

		int buttonIndex = positionIndex % p_pressedButtons.Length;
		if (p_pressedButtons[buttonIndex])
		{
			return;
		}
		p_pressedButtons[buttonIndex] = true;

		if (buttonIndex < buttonAnimations.Length && buttonAnimations[buttonIndex] != null)
		{
			buttonAnimations[buttonIndex].Play();
		}

		int pressedButtons = 0;
		foreach (bool pressed in p_pressedButtons)
		{
			if (pressed)
			{
				pressedButtons++;
			}
		}
		SetBulbsAndMachineState((int)S_Level_Info.CheeseState.Cheese_Out + pressedButtons, false);
	}
	#endregion

	#region Position
	public Vector2 GetArrayIndex()
	{
		return p_arrayIndex;
	}

	public Vector3 GetWorldPosition()
	{
		return p_thisTransform.position;
	}
	#endregion
}
