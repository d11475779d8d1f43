/*
 * Runs subclass update hooks from coroutine loops instead of Unity's own callbacks, and holds
 * those loops while the instance's pause flag is set. Enabled instances join a shared static list,
 * so PauseAll can freeze or resume every registered one. Subclasses override the hooks and call a
 * Start method to begin the loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_Mono : MonoBehaviour
{
	#region INSTANCES
	public static List<S_Mono> st_instances = new List<S_Mono>();
	#endregion

	#region PAUSE
	[HideInInspector]
	public bool	p_pause		= false;
	#endregion

	#region UPDATE
	protected IEnumerator WaitForFrame()
	{
		// While paused, this waits one frame at a time until the flag clears, so the calling
		// loop's next hook call is held back.
		if(p_pause)
		{
			while(p_pause) yield return null;
		}
		
		else
		{
			yield return null;
		}
	}

	protected IEnumerator WaitForFixedFrame()
	{
		if(p_pause)
		{
			while(p_pause) yield return null;
		}

		else
		{
			yield return new WaitForFixedUpdate();
		}
	}

	protected IEnumerator WaitForFrameEnd()
	{
		if(p_pause)
		{
			while(p_pause) yield return null;
		}

		else
		{
			yield return new WaitForEndOfFrame();
		}
	}

	protected IEnumerator WaitForTime(float time)
	{
		float currentTime = 0f;
		while(currentTime < time)
		{
			// Frames spent paused inside WaitForFrame add no time, so the time is counted on
			// unpaused frames only: one second at 60 fps takes about 60 unpaused frames.
			currentTime += Time.deltaTime;
			yield return StartCoroutine(WaitForFrame());
		}
	}

	IEnumerator UpdateCoroutine()
	{
		while(true)
		{
			UpdateGhost();
			yield return StartCoroutine(WaitForFrame());
		}
	}

	IEnumerator FixedUpdateCoroutine()
	{
		while(true)
		{
			MonoFixedUpdate();
			yield return StartCoroutine(WaitForFixedFrame());
		}
	}

	IEnumerator LateUpdateCoroutine()
	{
		while(true)
		{
			MonoLateUpdate();
			yield return StartCoroutine(WaitForFrameEnd());
		}
	}

	public virtual void OnChangeResolution() {}
	protected virtual void UpdateGhost() {}
	protected virtual void MonoFixedUpdate() {}
	protected virtual void MonoLateUpdate() {}

	/// <summary>
	/// This starts no late-update loop, so call StartLateUpdate as well if it is needed. Starting
	/// the same loop twice calls its hook twice each cycle.
	/// </summary>
	protected void StartUpdates()
	{
		StartCoroutine(UpdateCoroutine());
		StartCoroutine(FixedUpdateCoroutine());
	}

	/// <summary>
	/// Starts a NormalUpdate
	/// </summary>
	public void StartNormalUpdate ()
	{
		StartCoroutine(UpdateCoroutine());
	}

	/// <summary>
	/// Starts the FixedUpdate
	/// </summary>
	protected void StartFixedUpdate ()
	{
		StartCoroutine(FixedUpdateCoroutine());
	}

	/// <summary>
	/// Starts the lateUpdate
	/// </summary>
	protected void StartLateUpdate ()
	{
		StartCoroutine(LateUpdateCoroutine());
	}
	#endregion

	#region INITIALIZATION
	protected virtual void OnEnable()
	{
		// Disabling sets the pause flag and enabling clears it, so loops that are still running
		// hold while the component is disabled.
		if(!st_instances.Contains(this))
		{
			st_instances.Add(this);
			p_pause = false;
		}
	}

	protected virtual void OnDisable()
	{
		if(st_instances.Contains(this))
		{
			st_instances.Remove(this);
			p_pause = true;
		}
	}
	#endregion

	#region PAUSE
	public static void PauseAll(bool pause)
	{
		for(int i = st_instances.Count - 1 ; i >= 0 ; i--)
		{
			st_instances[i].p_pause = pause;
		}
	}
	#endregion
}
