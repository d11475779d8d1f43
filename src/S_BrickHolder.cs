/*
 * A singleton rail that spawns brick buttons from a prefab table under its own transform, slides
 * them into place, scrolls them by mouse drag and closes gaps when one is removed. p_brickSpawned
 * holds the buttons in rail order. Up to five use the fixed slots in positions. With more than
 * five, they are laid out leftwards so the last ends at p_startPosition, and bricksOnTheRight
 * tracks the scroll step. Every movement tween carries the id "moveBrickButtons", so
 * FastForwardTweens can complete them all and AreBricksMoving can test them. The moving flag
 * blocks clicks and scrolling while coroutines run. Each animated method has an instant twin that
 * jumps straight to the same layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class S_BrickHolder : S_Mono {

	/// <summary>
	/// Spacing in local x between neighbouring buttons. Every scroll step and realign shift moves
	/// by exactly this amount.
	/// </summary>
	public float brickDistance = 4;
	
	//-------- ARRAYS ------------
	
	public Transform[] positions = null;
	
	//-------- ARRAYS ------------
	
	//-------- P_VARIABLES -------
	
	[SerializeField]
	Transform p_thisTransform = null;
	/// <summary>
	/// Seven prefabs per type, indexed type*7+shape: type 1, shape 3 gives index 10.
	/// </summary>
	public GameObject[] p_brickPrefabs;
	/// <summary>
	/// List order is rail order. Index i goes to positions[i], or sits (count-1-i) spacings left of
	/// p_startPosition once there are more than five.
	/// </summary>
	public List<Transform> p_brickSpawned;
	public Vector3 p_spawnPosition = Vector3.zero;
	public Vector3 p_startPosition = Vector3.zero;
	
	//-------- P_VARIABLES -------
	
	//-------- PUBLIC GAMEOBJECTS -------
	
	public GameObject hookDestroyPrefab = null;
	
	//-------- PUBLIC GAMEOBJECTS -------
	
	//-------- PUBLIC VARIABLES --------
	
	public bool moving = true;
	float p_moveTime = 0.33f;
	float p_waitTime = 0.15f;
	/// <summary>
	/// MoveLeft and MoveRight keep this between 5 and the spawned count. A value of 5 means the
	/// last button sits at p_startPosition.
	/// </summary>
	public int bricksOnTheRight = 5;
	public AnimationCurve moveBricksCurve;
	float p_totalMoveTime = 1.5f;
	float p_animTime = 0.25f;
	/// <summary>
	/// Set in Awake to 1.5 - 0.25 = 1.25 s, the delay before a brought button plays its reached
	/// clip.
	/// </summary>
	float p_timeToStartAnim = 0;
	
	//-------- UI ----------------
	
	public Transform scrollIconTransform;
	public Renderer scrollIconRenderer;
	/// <summary>
	/// True while the drag-scroll loop runs; a mouse button release ends it.
	/// </summary>
	bool p_updatingRail = false;
	float p_distanceToScroll = 0;
	static S_BrickHolder Instance = null;
	
#region Base methods
	
	void Awake()
	{
		// The first instance becomes the singleton. A later duplicate removes only this component,
		// not its game object.
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy(this);
		}
		
		p_timeToStartAnim = p_totalMoveTime - p_animTime;
	}
	
	void Start () 
	{
		// The scroll threshold scales with the screen: with a widthRatio of 1.5, the mouse must
		// move more than 15 px between frames.
		p_distanceToScroll = 10 * S_GUIManager.instance().widthRatio;
	}
	#endregion
	
#region Spawning
	
	public void AddBrickToSpawn (int shape, int type, int quantity, int spawnNumber) {
		// Places the button spawnNumber spacings right of the spawn point, so spawnNumber 2 with a
		// spacing of 4 lands 8 units right. This leaves bricksOnTheRight unchanged.
		// RequireReceiver means the prefab must handle SetBrickQuantity.
		Transform newBrick = (Instantiate(p_brickPrefabs[type*7+shape]) as GameObject).transform;
		newBrick.parent = p_thisTransform;
		newBrick.localPosition = p_spawnPosition+new Vector3(spawnNumber*brickDistance,0,0);
		newBrick.localRotation = Quaternion.Euler(new Vector3(-5f,0,0));
		newBrick.gameObject.SendMessage("SetBrickQuantity",quantity,SendMessageOptions.RequireReceiver);
		
		p_brickSpawned.Add(newBrick);
	}
	
	public GameObject SpawnBrick(int shape, int type, int quantity)
	{
		Transform newBrick = (Instantiate(p_brickPrefabs[shape+type*7]) as GameObject).transform;
		newBrick.parent = p_thisTransform;
		newBrick.localPosition = p_spawnPosition;
		newBrick.localRotation = Quaternion.Euler(new Vector3(-5f,0,0));
		newBrick.gameObject.SendMessage("SetBrickQuantity",quantity,SendMessageOptions.RequireReceiver);
		
		p_brickSpawned.Add(newBrick);
		// The counter grows only up to 5, because a fresh spawn never counts as scrolled.
		if (bricksOnTheRight < 5) {
			bricksOnTheRight = bricksOnTheRight + 1;
		}
		return newBrick.gameObject;
	}
	#endregion
	
#region Bringing-back bricks
	
	void FastForwardTweens()
	{
		// Completes every rail tween and also stops all of this component's coroutines, including
		// any bring, realign or scroll loop in progress.
		HOTween.Complete("moveBrickButtons");
		StopAllCoroutines();
	}
	
	public IEnumerator RefillBrick(int shape, S_Brick.BrickType type, int quantity)
	{
		Transform undoneBrick = SpawnBrick(shape,(int)type,quantity).transform;
		// With fewer than five registered buttons, it waits one frame so the new button's Start
		// can run, then sends it to the next free slot.
		if (S_Brick_Manager.instance().brickButtons.Count < 5) {
			yield return null;
			BringBrick(undoneBrick);
		} else {
			// Otherwise it makes bricksOnTheRight - 4 passes. Each pass shifts every other button
			// one spacing left and skips the new one. At a counter of 7 that is three passes. On
			// the final pass BringBrick is called before the realign, and it is called again after
			// the loop.
			int moveLeftTimes = bricksOnTheRight - 5;
			while(moveLeftTimes >= 0) {
				if (moveLeftTimes == 0) {
					S_BrickHolder.instance().BringBrick(undoneBrick);
				}						
				yield return StartCoroutine(RealignBricks(0, undoneBrick));
				moveLeftTimes--;
			}
			BringBrick(undoneBrick);
			bricksOnTheRight = 5;
		}
	}
	
	public void RefillBrickInstantly(int shape, S_Brick.BrickType type, int quantity)
	{
		FastForwardTweens();
		Transform undoneBrick = SpawnBrick(shape,(int)type,quantity).transform;
		if (S_Brick_Manager.instance().brickButtons.Count < 5) {
			BringBrick(undoneBrick, true);
		} else {
			int moveLeftTimes = bricksOnTheRight - 5;
			while(moveLeftTimes >= 0) {
				if (moveLeftTimes == 0) {
					S_BrickHolder.instance().BringBrick(undoneBrick, true);
				}						
				RealignBricksInstantly(0, undoneBrick);
				moveLeftTimes--;
			}
			BringBrick(undoneBrick, true);
			bricksOnTheRight = 5;
		}
	}
	
	public void BringBrick(Transform brickTransform, bool instant = false)
	{
		Vector3 moveTo = Vector3.zero;
		// The target is computed from the list count, so the brick must already be in
		// p_brickSpawned: a third brick goes to positions[2]. Past five, it goes to
		// p_startPosition.
		if (p_brickSpawned.Count > 5) {
			moveTo = p_startPosition;
		} else {
			moveTo = positions[p_brickSpawned.Count - 1].localPosition;
		}
		
		if (instant) {
			BringBrickWithParamsInstantly(brickTransform, moveTo);
		} else {
			BringBrickWithParams(brickTransform, moveTo);
		}
	}
	
	public void BringBrickWithParams(Transform brickTransform, Vector3 moveTo)
	{
		if (brickTransform == null) {
			return;
		}
		// A 1.5 s bring turns the screw three times. The reached clip is then scheduled for 1.25
		// s, just before the 1.5 s slide ends.
		brickTransform.gameObject.SendMessage("AnimateScrew",p_totalMoveTime);
		HOTween.To(brickTransform, p_totalMoveTime, new TweenParms()
			.Prop("localPosition",moveTo,false)
			.Ease(EaseType.EaseOutSine)
			.Id("moveBrickButtons"));
		brickTransform.gameObject.SendMessage("StartAnimCoroutine",p_timeToStartAnim);
	}
	
	public void BringBrickWithParamsInstantly(Transform brickTransform, Vector3 moveTo)
	{
		if (brickTransform == null) {
			return;
		}
		// Running tweens are completed first so none of them can overwrite the position set
		// directly below. A zero delay makes the button reset its rail and hook instead of
		// animating.
		FastForwardTweens();
		brickTransform.localPosition = moveTo;
		brickTransform.gameObject.SendMessage("StartAnimCoroutine",0f);
	}
	#endregion
	
#region Bringing back all bricks
	
	public IEnumerator BringBricks()
	{
		// Buttons start one after another, 0.15 s apart. With seven buttons and a spacing of 4,
		// index 0 targets p_startPosition - 24 and index 6 targets p_startPosition. moving clears
		// once the last slide has started, not when it finishes; AreBricksMoving reports the
		// tweens still running.
		yield return StartCoroutine(WaitForTime(p_waitTime));
		Vector3 moveTo;
		if (p_brickSpawned.Count > 5) {
			for (int j = 0; j < p_brickSpawned.Count; j++) {
				moveTo = p_startPosition - new Vector3(brickDistance * (Mathf.Max(0, p_brickSpawned.Count-1) - j),0,0);
				BringBrickWithParams(p_brickSpawned[j], moveTo);
				yield return StartCoroutine(WaitForTime(p_waitTime));
			}
			bricksOnTheRight = 5;
		} else {
			for (int i = 0; i < p_brickSpawned.Count; i++) {
				moveTo = positions[i].localPosition;
				BringBrickWithParams(p_brickSpawned[i], moveTo);
				yield return StartCoroutine(WaitForTime(p_waitTime));
			}
			bricksOnTheRight = p_brickSpawned.Count;
		}
		moving = false;
		animation.Stop();
		MakeButtonsGlow();
		if (S_Brick_Manager.instance().brickButtons.Count > 0) {
			S_Brick_Manager.instance().brickButtons[0].Highlight(true);
		}
	}
	
	public void BringBricksInstantly()
	{
		FastForwardTweens();
		Vector3 moveTo;
		if (p_brickSpawned.Count > 5) {
			for (int j = 0; j < p_brickSpawned.Count; j++) {
				moveTo = p_startPosition - new Vector3(brickDistance * (Mathf.Max(0, p_brickSpawned.Count - 1) - j),0,0);
				BringBrickWithParamsInstantly(p_brickSpawned[j], moveTo);
			}
			bricksOnTheRight = 5;
		} else {
			for (int i = 0; i < p_brickSpawned.Count; i++) {
				moveTo = positions[i].localPosition;
				BringBrickWithParamsInstantly(p_brickSpawned[i], moveTo);
			}
			bricksOnTheRight = p_brickSpawned.Count;
		}
		animation.Stop();
		MakeButtonsGlow();
		moving = false;
		if (S_Brick_Manager.instance().brickButtons.Count > 0) {
			S_Brick_Manager.instance().brickButtons[0].Highlight(true);
		}
	}
	
	void MakeButtonsGlow()
	{
		foreach (Transform brickTransform in p_brickSpawned) {
			// Buttons without a BeginGlow handler are skipped silently.
			brickTransform.SendMessage("BeginGlow",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void StopButtonsGlow()
	{
		// Glow tweens with the "buttonGlow" id are killed before each button is told to stop
		// glowing.
		HOTween.Kill("buttonGlow");
		foreach (Transform brickTransform in p_brickSpawned) {
			brickTransform.SendMessage("StopGlow",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public IEnumerator HideBricks()
	{
		if (p_brickSpawned.Count > 0) {
			moving = true;
			// The target mirrors the spawn x and goes 50 further: a spawn x of 30 gives -80. All
			// but the last button are started 0.15 s apart. The coroutine waits for the last
			// tween, so it ends when the rail is empty on screen.
			Vector3 moveTo = new Vector3(-p_spawnPosition.x - 50, p_spawnPosition.y, p_spawnPosition.z);
			for (int i = 0; i < p_brickSpawned.Count - 1; i++) {
				p_brickSpawned[i].gameObject.SendMessage("AnimateScrewToHide",-1);
				HOTween.To(p_brickSpawned[i], 1f, new TweenParms()
					.Prop("localPosition",moveTo,false)
					.Ease(EaseType.EaseInSine)
					.Id("moveBrickButtons"));
				yield return StartCoroutine(WaitForTime(p_waitTime));
			}
			int lastIndex = p_brickSpawned.Count - 1;
			p_brickSpawned[lastIndex].gameObject.SendMessage("AnimateScrewToHide",-1);
			yield return StartCoroutine(HOTween.To(p_brickSpawned[lastIndex], 1f, new TweenParms()
				.Prop("localPosition",moveTo,false)
				.Ease(EaseType.EaseInSine)
				.Id("moveBrickButtons")).WaitForCompletion());
		}
	}
	#endregion
	
#region Realign bricks
	
	public void RealignBricksInstantly(int deletedIndex, Transform brickToIgnore = null)
	{
		FastForwardTweens();
		// Runs after a removal, so deletedIndex now names the button that followed the removed
		// one. With the counter at 5 or more, that button and the rest slide left into the gap.
		// With fewer than five counted but at least five spawned, the earlier buttons slide right
		// and the counter grows. With fewer than five spawned, the later buttons slide left.
		if (bricksOnTheRight >= 5) {
			for (int i = deletedIndex; i < p_brickSpawned.Count; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformLeftInstantly(p_brickSpawned[i]);
				}
			}
		} else if (p_brickSpawned.Count >= 5) {
			for (int i = 0; i < deletedIndex; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformRightInstantly(p_brickSpawned[i]);
				}
			}
			bricksOnTheRight = bricksOnTheRight + 1;
		} else {
			for (int i = deletedIndex; i < p_brickSpawned.Count; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformLeftInstantly(p_brickSpawned[i]);
				}
			}
		}
	}
	
	public IEnumerator RealignBricks(int deletedIndex, Transform brickToIgnore = null)
	{
		moving = true;
		if (bricksOnTheRight >= 5) {
			for (int i = deletedIndex; i < p_brickSpawned.Count; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformLeft(p_brickSpawned[i]);
				}
			}
			// Waiting the step time keeps moving true for as long as the 0.33 s tweens run.
			yield return StartCoroutine(WaitForTime(p_moveTime));
		} else if (p_brickSpawned.Count >= 5) {
			for (int i = 0; i < deletedIndex; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformRight(p_brickSpawned[i]);
				}
			}
			yield return StartCoroutine(WaitForTime(p_moveTime));
			bricksOnTheRight = bricksOnTheRight + 1;
		} else {
			for (int i = deletedIndex; i < p_brickSpawned.Count; i++) {
				if (brickToIgnore != p_brickSpawned[i]) {
					MoveBrickTransformLeft(p_brickSpawned[i]);
				}
			}
			yield return StartCoroutine(WaitForTime(p_moveTime));
		}
		moving = false;
	}
	
	public bool AreBricksMoving()
	{
		// Looks only at live tweens with the rail id, so it stays accurate even after the moving
		// flag has been cleared.
		List<IHOTweenComponent> tweenList = HOTween.GetTweensById("moveBrickButtons", true);
		foreach (IHOTweenComponent tween in tweenList) {
			if (!tween.isComplete) {
				return true;
			}
		}
		return false;
	}
	#endregion
	
#region Update methods
	
	void OnMouseDown()
	{
		// Drag-scrolling starts only when the rail is idle, nothing is in hand, more than five
		// buttons exist and no scroll loop is already running.
		if (!moving && !S_Brick_Manager.instance().IsBrickInHand() && p_brickSpawned.Count > 5 && !p_updatingRail) {
			p_updatingRail = true;
			StartCoroutine(BrickHolderUpdate());
		}
	}
	
	void OnMouseOver()
	{
		if (p_brickSpawned.Count > 5) {
			scrollIconRenderer.enabled = true;
			StartCoroutine(ScrollIconUpdate());
		}
	}
	
	void OnMouseExit()
	{
		// During a drag-scroll the icon stays visible even when the pointer leaves the holder.
		if (!p_updatingRail) {
			if (scrollIconRenderer.enabled) {
				scrollIconRenderer.enabled = false;
			}
		}
	}
	
	IEnumerator BrickHolderUpdate()
	{
		// Compares mouse x between successive frames. A jump past the threshold scrolls one step
		// in that direction. Because jumps are ignored while moving, there is at most one step per
		// 0.33 s.
		int mouseX = (int)Input.mousePosition.x;
		int oldMouseX = (int)Input.mousePosition.x;
		while (p_updatingRail) {
			if (!moving) {
				if (mouseX - oldMouseX > p_distanceToScroll) {
					StartCoroutine(MoveRight());
				} else if (oldMouseX - mouseX > p_distanceToScroll) {
					StartCoroutine(MoveLeft());
				}
			}
			
			if (Input.GetMouseButtonUp(0)) {
				p_updatingRail = false;
				scrollIconRenderer.enabled = false;
			}
			oldMouseX = mouseX;
			mouseX = (int)Input.mousePosition.x;
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	IEnumerator ScrollIconUpdate()
	{
		Vector3 iconPosition = Vector3.zero;
		while (scrollIconRenderer.enabled) {
			// Keeps the icon under the cursor in the GUI orthographic camera's world space, pushed
			// one unit forward.
			iconPosition = S_GUICamera_MouseCraft.instance().orthoCamera.ScreenToWorldPoint(Input.mousePosition);
			scrollIconTransform.position = iconPosition + Vector3.forward;
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	public void MoveBrickTransformLeft(Transform brickTransform)
	{
		// A positive time makes the button play its moveLeft clip. The tween is relative, so each
		// call adds one more -brickDistance.
		brickTransform.gameObject.SendMessage("AnimateScrew",p_moveTime);
		HOTween.To(brickTransform, p_moveTime, new TweenParms()
			.Prop("localPosition",new Vector3(-brickDistance,0,0),true)
			.Ease(moveBricksCurve)
			.Id("moveBrickButtons"));
	}
	
	public void MoveBrickTransformLeftInstantly(Transform brickTransform)
	{
		// Completes all rail tweens before the jump so a pending relative tween cannot add a
		// second shift later.
		FastForwardTweens();
		brickTransform.SendMessage("StartAnimCoroutine",0f,SendMessageOptions.DontRequireReceiver);
		brickTransform.localPosition = brickTransform.localPosition + new Vector3(-brickDistance,0,0);
	}
	
	public void MoveBrickTransformRight(Transform brickTransform)
	{
		// The negative time tells the button to play its rightward clip.
		brickTransform.gameObject.SendMessage("AnimateScrew",-p_moveTime);
		HOTween.To(brickTransform, p_moveTime, new TweenParms()
			.Prop("localPosition",new Vector3(brickDistance,0,0),true)
			.Ease(moveBricksCurve)
			.Id("moveBrickButtons"));
	}
	
	public void MoveBrickTransformRightInstantly(Transform brickTransform)
	{
		FastForwardTweens();
		brickTransform.SendMessage("StartAnimCoroutine",0f,SendMessageOptions.DontRequireReceiver);
		brickTransform.localPosition = brickTransform.localPosition + new Vector3(brickDistance,0,0);
	}
	
	public IEnumerator MoveLeft()
	{
		// Allowed only while the counter is above 5, so the row never scrolls left past the point
		// where the last button sits at p_startPosition.
		if (bricksOnTheRight > 5) {
			moving = true;
			bricksOnTheRight--;
			
			foreach (Transform brickTransform in p_brickSpawned) {
				MoveBrickTransformLeft(brickTransform);
			}
			yield return StartCoroutine(WaitForTime(p_moveTime));
			moving = false;
		} else {
			yield return null;
		}
	}
	
	public IEnumerator MoveRight()
	{
		// Allowed until the counter reaches the spawned count, which reveals the leftmost button.
		if (bricksOnTheRight < p_brickSpawned.Count) {
			moving = true;
			bricksOnTheRight++;
			
			foreach (Transform brickTransform in p_brickSpawned) {
				MoveBrickTransformRight(brickTransform);
			}
			yield return StartCoroutine(WaitForTime(p_moveTime));
			moving = false;
		} else {
			yield return null;
		}
	}
	#endregion
	
#region Remove bricks
	
	public void RemoveBrick(GameObject brickToRemove, bool realign = true)
	{
		// Finds the removed button's index, which stays 0 if it is not in the list. That index
		// becomes the start of the realign.
		int deletedIndex = 0;
		for (int i = 0; i < p_brickSpawned.Count; i++) {
			if (p_brickSpawned[i].gameObject == brickToRemove) {
				deletedIndex = i;
				break;
			}
		}
		
		p_brickSpawned.Remove(brickToRemove.transform);
		// DestroyObject on the button stops its coroutines before destroying it.
		brickToRemove.SendMessage("DestroyObject");
		bricksOnTheRight--;
		if (p_brickSpawned.Count > 0 && realign) {
			StartCoroutine(RealignBricks(deletedIndex));
		}
	}
	#endregion
	
#region Other logic stuff
	
	public void Clear()
	{
		scrollIconRenderer.enabled = false;
		StopAllCoroutines();
		// Destroys the buttons from the end and resets the counters. moving stays true, so input
		// stays blocked until a bring or move clears it.
		for (int i = p_brickSpawned.Count - 1; i > -1; i--) {
			Destroy(p_brickSpawned[i].gameObject);
		}
		p_brickSpawned.Clear();
		moving = true;
		bricksOnTheRight = 0;
		p_updatingRail = false;
	}

	public GameObject GetHookDestroyPrefab()
	{
		return hookDestroyPrefab;
	}
	
	public static S_BrickHolder instance()
	{
		// Returns null until an instance has run Awake.
		return Instance;	
	}
#endregion
}
