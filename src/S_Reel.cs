using UnityEngine;
using System.Collections;

/// <summary>
/// The reel the mice run in until they are let go. It spins from the start of the level; once the last mouse
/// has jumped off, it slows down to a stop. It stands still in the active pause.
/// </summary>
public class S_Reel : S_Mono
{
	#region Private variables
	[SerializeField]
	private Transform p_thisTransform;
	// The part that spins
	[SerializeField]
	private Transform p_wheelTransform;

	private static S_Reel Instance;

	private Vector2 p_arrayIndex;
	// How long the reel has been slowing down; below zero while the mice are still in it
	private float p_dumpingDuration = -1f;
	private float p_currentSpeed;
	private bool p_spinning;
	#endregion

	#region Init
	private void Awake()
	{
		// The level's reel is the last one made: the one before is removed by DestroyInstance
		Instance = this;

		if (p_thisTransform == null)
		{
			p_thisTransform = transform;
		}
	}

	public static S_Reel instance()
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
	/// Sent by S_Brick_Manager.InstantiateReel, which has already put the reel on its cell.
	/// </summary>
	public void Init(Vector2 arrayIndex)
	{
		p_arrayIndex = arrayIndex;
		p_dumpingDuration = -1f;
		UpdateSpeed();

		if (!p_spinning)
		{
			StartCoroutine(Update_Spin());
		}
	}

	public Vector2 GetArrayIndex()
	{
		return p_arrayIndex;
	}
	#endregion

	#region Spinning
	public void ToggleActivePause(bool isActivePause)
	{
		p_pause = isActivePause;
	}

	/// <summary>
	/// The last mouse has left: the reel slows down from where a slowdown of dumpingDuration seconds would be.
	/// </summary>
	public void StartDumpingSpeed(float dumpingDuration)
	{
		if (p_dumpingDuration >= 0f)
		{
			// Already slowing down
			return;
		}
		p_dumpingDuration = Mathf.Max(0f, dumpingDuration);
		UpdateSpeed();
	}

	public float GetDumpingDuration()
	{
		return p_dumpingDuration;
	}

	/// <summary>
	/// Undo: the reel spins as it did when the state was saved.
	/// </summary>
	public void LoadFromLevelState(float dumpingDuration)
	{
		if (dumpingDuration < 0f)
		{
			p_dumpingDuration = -1f;
		}
		else
		{
			p_dumpingDuration = dumpingDuration;
		}
		UpdateSpeed();
	}

	private void UpdateSpeed()
	{
		S_GlobalVariables globalVariables = S_GlobalVariables.instance();
		if (p_dumpingDuration < 0f)
		{
			p_currentSpeed = globalVariables.reelSpinStartSpeed;
		}
		else
		{
			p_currentSpeed = globalVariables.reelSpinStartSpeed * Mathf.Exp(-globalVariables.reelSpinSpeedDump * p_dumpingDuration);
			if (Mathf.Abs(p_currentSpeed) < 0.1f)
			{
				p_currentSpeed = 0f;
			}
		}
	}

	private IEnumerator Update_Spin()
	{
		p_spinning = true;
		while (true)
		{
			if (!p_pause)
			{
				if (p_dumpingDuration >= 0f && p_currentSpeed != 0f)
				{
					p_dumpingDuration += Time.deltaTime;
					UpdateSpeed();
				}

				if (p_wheelTransform != null && p_currentSpeed != 0f)
				{
					p_wheelTransform.Rotate(0f, 0f, p_currentSpeed * Time.deltaTime);
				}
			}

			yield return StartCoroutine(WaitForFrame());
		}
	}
	#endregion
}
