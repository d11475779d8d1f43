/*
 * Drives the floating tutorial projector: a spinning propeller, a slow bob, and a strip of frames
 * under framesParent. The strip is scrolled sideways by frameWidth per frame. Path stops are kept
 * in parallel arrays of positions, y rotations and first/last frame indexes, and pathPositionIndex
 * selects the current stop. GoToPosition kills the float and movement tweens, tilts the body and
 * tweens it to the target. A delayed rotation reset then either restarts frame cycling or shows
 * the undo frame. The arrival callback resumes floating, or destroys the object at the final stop.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class S_TutorialProjector : S_Mono {

	public Transform thisTransform;
	public Transform framesParent;
	public Transform propellerTransform;

	/// <summary>
	/// Frame offset from the current stop's first frame. It runs from 0 to last minus first, and
	/// SetUndoFrame sets it to -1.
	/// </summary>
	private int currentFrame;
	
	/// <summary>
	/// Frame n of the current stop sits at x = frameXStartPosition - n * frameWidth.
	/// </summary>
	[SerializeField] protected float frameWidth;
	[SerializeField] private float waitTimeMax;
	private bool animating;

	/// <summary>
	/// Initialised from the strip's local position, then overwritten by ChangePathPosition for each
	/// stop.
	/// </summary>
	private float frameXStartPosition;
	private float frameYStartPosition;

	/// <summary>
	/// These four arrays are indexed by pathPositionIndex, so each needs an entry for every index
	/// the tutorials reach.
	/// </summary>
	[SerializeField] private float [] pathPositionYRotations;
	[SerializeField] private Vector3 [] pathPositions;

	[SerializeField] private int [] firstFramesIndexes;
	[SerializeField] private int [] lastFramesIndexes;
	private int pathPositionIndex;

	private Tweener propellerTweener;

    /// <summary>
    /// Set when the stop changes, so AnimateFrames skips its next wait and slides to the new frame
    /// at once.
    /// </summary>
    private bool changedSlideSequence;

    public GameObject[] transparencyPlanes;

	//
	// Methods
	//
	
	protected virtual void Awake() 
	{
		thisTransform.position = pathPositions[0];
		thisTransform.rotation = Quaternion.Euler( 0.0f, pathPositionYRotations[0], 0.0f );
		// The scale is multiplied by a per-language factor indexed by the current language.
		thisTransform.localScale *= S_Locals.instance.langaugeTutorialScreenModificator[S_Locals.instance.currentLanguage];

		frameXStartPosition = framesParent.localPosition.x;
		frameYStartPosition = framesParent.localPosition.y;

		StartPropellerAnim();
		StartFloating();

		// Sends the message to this object and its children. DontRequireReceiver avoids an error
		// when no receiver is found.
		BroadcastMessage( "SetLocalizedTextAndResize", SendMessageOptions.DontRequireReceiver );

		StartAnimateFrames();
	}

	protected void StartPropellerAnim()
	{
		// Spins the propeller 90 degrees further every 0.2 s, indefinitely, which is 450 degrees
		// per second.
		propellerTweener = HOTween.To( propellerTransform, 0.2f, new TweenParms().Prop( "localRotation", Quaternion.Euler( new Vector3( 0.0f, 90.0f, 0.0f ) ), true ).Loops( -1, LoopType.Incremental ).Ease( EaseType.Linear ).Id( "propeller" ));
	}

	protected void StartFloating()
	{
		// Bobs the body half a unit down and back every 5 s. GoToPosition kills this tween, and
		// SlowDownPropeller restarts it.
		HOTween.To( thisTransform, 5.0f, new TweenParms().Prop( "position",  -Vector3.up / 2.0f, true ).Ease( EaseType.EaseInOutSine ).Loops( -1, LoopType.Yoyo )
		                .Id( "floating"  ) );
	}

	private void StartAnimateFrames()
	{
		// A coroutine started by name can only be stopped by name, which is why AnimateFrames is
		// started with a string.
		StopCoroutine("AnimateFrames");

		SetFirstFrame();

		// A stop whose first and last indexes match shows one fixed frame. SetFirstFrame has
		// already slid the strip to that frame.
		if (firstFramesIndexes[pathPositionIndex] != lastFramesIndexes[pathPositionIndex])
		{
			StartCoroutine("AnimateFrames");
		}
	}

	private IEnumerator AnimateFrames()
	{
		animating = true;
		
		// Ends after the current wait or slide once GoToPosition or SetAnimating sets animating to
		// false.
		while (animating)
		{
            if (!changedSlideSequence)
	            yield return StartCoroutine(WaitForTime( waitTimeMax ));
            else
                changedSlideSequence = false;

		    // Slides to the frame for currentFrame, then FrameChanged advances the counter. For
		    // example, with frameWidth 2, a start of 0 and frames 3 to 5, the targets are 0, -2
		    // and -4, and then the cycle wraps.
		    yield return StartCoroutine( HOTween.To( framesParent, 0.5f, new TweenParms().Prop( "localPosition", new Vector3( frameXStartPosition - currentFrame * frameWidth, frameYStartPosition, -1.5f )).Ease( EaseType.EaseInOutSine ).Id( "frameChange" ).OnComplete( FrameChanged )).WaitForCompletion() );
		}
	}

	private void FrameChanged()
	{
		// last minus first is the highest offset. With frames 3 to 5, the counter wraps back to 0
		// after reaching 2.
		if (currentFrame == lastFramesIndexes[pathPositionIndex] - firstFramesIndexes[pathPositionIndex])
		{
			currentFrame = 0;

			// The strip snaps straight to the first frame so the next slide begins there.
			framesParent.localPosition = new Vector3( frameXStartPosition, frameYStartPosition, -1.5f);
		}
		else
		{
			currentFrame++;
		}
	}

	public void SetUndoFrame()
	{
		// An offset of -1 puts the strip one frame width right of the first frame. The strip is
		// tweened here only for single-frame stops. For cycling stops, the next AnimateFrames
		// slide uses the -1 instead.
		currentFrame = -1;

		if (firstFramesIndexes[pathPositionIndex] == lastFramesIndexes[pathPositionIndex])
			HOTween.To( framesParent, 0.5f, new TweenParms().Prop( "localPosition", new Vector3( frameXStartPosition - currentFrame * frameWidth, frameYStartPosition, -1.5f )).Ease( EaseType.EaseInOutSine ).Id( "frameChange" ) );
	}

	private void SetFirstFrame()
	{
		currentFrame = 0;
		
		if (firstFramesIndexes[pathPositionIndex] == lastFramesIndexes[pathPositionIndex])
			HOTween.To( framesParent, 0.5f, new TweenParms().Prop( "localPosition", new Vector3( frameXStartPosition - currentFrame * frameWidth, frameYStartPosition, -1.5f )).Ease( EaseType.EaseInOutSine ).Id( "frameChange" ) );
	}

	public void SetNextFrame()
	{
		// Any running frame slide is finished first, so the relative shift below starts from its
		// end point. currentFrame is left unchanged.
		HOTween.Complete("frameChange");

		HOTween.To( framesParent, 0.5f, new TweenParms().Prop( "localPosition", new Vector3( -frameWidth, 0.0f, 0.0f ), true ).Ease( EaseType.EaseInOutSine ).Id( "frameChange" ) );
    }

	public void GoToPosition( Vector3 newPosition, float yRotation, float durationMultiplier, EaseType easeType, TweenDelegate.TweenCallback p_function, bool undo = false )
	{
		animating = false;

		HOTween.Complete("frameChange");
		HOTween.Kill( "floating" );
		HOTween.Kill( "moveRotation" );
		HOTween.Kill( "movingToNextPosition" );

		int sign = 1;

		// Moving right tilts the body -15 degrees about z, and moving left tilts it +15 degrees.
		if (newPosition.x > thisTransform.position.x)
		{
			sign = -1;
		}

		// Travel time is distance / (5 * multiplier). For example, 10 units take 2 s with
		// multiplier 1 and 1 s with multiplier 2. The multiplier lengthens the tilt and the
		// propeller delay instead.
		float duration = Vector3.Distance( newPosition, thisTransform.position ) / ( 5.0f * durationMultiplier );

		// The propeller speeds up a quarter second into the move, scaled by the multiplier.
		Invoke( "SpeedUpPropeller", 0.25f * durationMultiplier );

		HOTween.To( thisTransform, 0.5f * durationMultiplier, new TweenParms().Prop( "localRotation", Quaternion.Euler( 0.0f, 0.0f, 15.0f * sign )).Id( "moveRotation" ) );

		HOTween.To( thisTransform, duration, new TweenParms().Prop( "position", newPosition ).Ease( easeType ).OnComplete( p_function ).Id( "movingToNextPosition" ) );

		// The upright rotation starts 0.5 s before arrival, and its OnStart chooses what the frame
		// strip shows next.
		ResetLocalRotation( duration - 0.5f, yRotation, undo );
	}

	public void GoToNextPathPosition( int modifier = 0 )
	{
		// ChangePathPosition receives modifier + 1, so 0 advances one stop and -1 stays on the
		// current stop.
		ChangePathPosition( modifier + 1);

		GoToPosition( pathPositions[pathPositionIndex], pathPositionYRotations[pathPositionIndex], 1.0f, EaseType.EaseInOutBack, SlowDownPropeller );
	}

	public void GoToLastPathPosition()
	{
		// The final stop is flown at multiplier 2 with y rotation 0, and arrival destroys the
		// projector.
		pathPositionIndex = pathPositions.Length - 1;

		GoToPosition( pathPositions[pathPositionIndex], 0.0f, 2.0f, EaseType.EaseInBack, DestroyTutorialScreen );
	}

	public void GoToUndoButton()
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();

		Vector3 buttonPos = brickManagerScript.GetUndoButtonRootTransform().position;
		Vector3 tempPos = S_GUIManager.instance().guiCamera.WorldToViewportPoint(buttonPos);
		Vector3 pos = brickManagerScript.GetBrickCamera().ViewportToWorldPoint(tempPos);
		// Unlike GoToPlayButton and the S_Tutorial helpers, z is set after conversion here. The
		// depth used is therefore the z that the GUI camera returned.
		pos.z = 15.0f;
		pos.y += 1.5f;
		pos.x -= 2.00f;

		GoToPosition( pos, -20.0f, 2.0f, EaseType.EaseInOutBack, SlowDownPropeller, true );
	}

	public void GoToPlayButton()
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();

		Vector3 buttonPos = brickManagerScript.GetPlayButtonRootTransform().position;
		Vector3 tempPos = S_GUIManager.instance().guiCamera.WorldToViewportPoint(buttonPos);
		tempPos.z = 14.0f;
		Vector3 pos = brickManagerScript.GetBrickCamera().ViewportToWorldPoint(tempPos);
		pos.x -= 3.00f;
		pos.y += 1.25f;

		GoToPosition( pos, 0.0f, 2.0f, EaseType.EaseInOutBack, SlowDownPropeller, true );
	}

	public void GoToDestroyButton()
	{
		S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();

		Vector3 buttonPos = brickManagerScript.GetDestroyButtonRoot().transform.position;
		Vector3 tempPos = S_GUIManager.instance().guiCamera.WorldToViewportPoint(buttonPos);
		Vector3 pos = brickManagerScript.GetBrickCamera().ViewportToWorldPoint(tempPos);
		pos.x -= 0.5f;
		pos.y -= 0.5f;
		pos.z = 15.0f;
		
		GoToPosition( pos, -20.0f, 2.0f, EaseType.EaseInOutBack, SlowDownPropeller, true );
	}

	public void ChangePathPosition( int modifier )
	{
		pathPositionIndex += modifier;

		// The strip start is set so the stop's first frame is centred. For example, a first index
		// of 3 with width 2 gives a start of -6.
		frameXStartPosition = -firstFramesIndexes[pathPositionIndex] * frameWidth;

        changedSlideSequence = true;
	}

	public void SpeedUpPropeller()
	{
		// The same spin is rebuilt with 0.1 s per 90 degrees, doubling the rotation rate while the
		// projector travels.
		propellerTweener.ResetAndChangeParms( TweenType.To, 0.1f, new TweenParms().Id( "propeller" ).Prop( "localRotation", Quaternion.Euler( new Vector3( 0.0f, 90.0f, 0.0f )), true).Ease( EaseType.Linear ).Loops( -1, LoopType.Incremental ));
	}

	public void SlowDownPropeller()
	{
		propellerTweener.ResetAndChangeParms( TweenType.To, 0.2f, new TweenParms().Id( "propeller" ).Prop( "localRotation", Quaternion.Euler( new Vector3( 0.0f, 90.0f, 0.0f )), true).Ease( EaseType.Linear ).Loops( -1, LoopType.Incremental ));
		
		// This is the usual arrival callback. It restores the bob that GoToPosition killed.
		StartFloating();
	}

	protected virtual void ResetLocalRotation( float delayDuration, float yRotation, bool undo = false )
	{
		// Normal moves restart frame cycling for the new stop, while undo moves show the undo
		// frame.
		if (!undo)
			HOTween.To( thisTransform, 0.5f, new TweenParms().Delay( delayDuration ).Prop( "localRotation", Quaternion.Euler( 0.0f, yRotation, 0.0f )).Id( "moveRotation" ).OnStart( StartAnimateFrames ));
		else 
			HOTween.To( thisTransform, 0.5f, new TweenParms().Delay( delayDuration ).Prop( "localRotation", Quaternion.Euler( 0.0f, yRotation, 0.0f )).Id( "moveRotation" ).OnStart( ShowUndoFrame ));
	}

	private void ShowUndoFrame()
	{
		// Moves the strip to a fixed x of 4, whatever the frameWidth or the stop.
		HOTween.To( framesParent, 0.5f, new TweenParms().Prop( "localPosition",  new Vector3( 4.0f, frameYStartPosition, -1.5f)).Ease( EaseType.EaseInOutSine ).Id( "frameChange" ) );
	}

	private void DestroyTutorialScreen()
	{
		Destroy( gameObject );
	}

	public void SetPathPosition( int index, Vector3 newPosition )
	{
		// Tutorials store live button positions here just before moving to that slot.
		pathPositions[index] = newPosition;
	}

	public int GetCurrentFrame() { return currentFrame; }

	public void SetWaitTime( float time ) { waitTimeMax = time; } 

	public void SetAnimating(bool isAnimating) { animating = isAnimating; }

	public int PathPositionIndex { get { return pathPositionIndex; } }

    public void HideTutorialScreens()
    {
        // Only the frames and the transparency planes are hidden. The body and propeller stay
        // visible for the flight out.
        framesParent.gameObject.SetActive(false);

        foreach (GameObject go in transparencyPlanes)
        {
            go.SetActive(false);
        }
    }
}
