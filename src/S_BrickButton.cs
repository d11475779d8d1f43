/*
 * A rail button that holds a stack of one brick shape and type and shows how many are left. It
 * registers itself with the brick manager in Start. When the player drags it, it hides its brick
 * mesh, shows a ghost, and asks the manager to create the brick. The holder drives its screw, hook
 * and reached animations by sending SetBrickQuantity, AnimateScrew, StartAnimCoroutine,
 * AnimateScrewToHide and DestroyObject. TakeMore flips the button a full turn to show the next
 * brick, or tears off the hook once the stock is zero. Highlight keeps a single highlighted button
 * in the manager's p_highlightedBrickBtn.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;

public class S_BrickButton : S_Mono 
{
	/// <summary>
	/// Passed with brickType to the manager on pickup. The holder picks prefabs by type*7+shape, so
	/// each type has seven shape slots.
	/// </summary>
	public int brickShape = 0;
	
	public Transform mainTransform;
	public Transform railTransform;
	public Transform hookTransform;
	public Transform screwTransform;
	public GameObject brickObject,brickGhostObject;
	public Material additionalHighlightMaterial;

	Renderer brickGhostRenderer = null;
	Color brickNormalColor;
	/// <summary>
	/// Start overwrites this alpha with the normal colour's alpha, so the yoyo colour tween in
	/// Select only changes RGB.
	/// </summary>
	Color brickHighlightColor = new Color(0.6f,0.6f,0.6f,0.6f);
	public S_Brick.BrickType brickType = S_Brick.BrickType.NORMAL;
	
	[SerializeField]
	TextMesh p_brickQuantityLabel;
	[HideInInspector]
	public int brickQuantity = 10;
	
	[SerializeField]
	Animation p_Animation = null;
	
	S_Brick_Manager brickManagerScript;
	S_BrickHolder brickHolderScript;
	
#region Base methods
	
	void Start () 
	{
		UpdateText();
		brickManagerScript = S_Brick_Manager.instance();
		brickManagerScript.brickButtons.Add(this);
		brickHolderScript = S_BrickHolder.instance();
		
		brickGhostRenderer = brickGhostObject.renderer;
		brickGhostRenderer.enabled = false;
		// Captured here so Deselect can restore the colour that the looping tween in Select leaves
		// partway through.
		brickNormalColor = brickObject.renderer.material.color;
		brickHighlightColor.a = brickNormalColor.a;
	}
	
	void OnDestroy()
	{
		if (brickGhostObject) {
			brickManagerScript.brickButtons.Remove(this);	
		}
	}
	
#endregion
	
#region Animation
	
	void StartAnimCoroutine(float timeToPlayAnim)
	{
		StartCoroutine(PlayReachedAnim(timeToPlayAnim));
	}
	
	IEnumerator PlayReachedAnim(float timeToPlayAnim)
	{
		// A delay of 0.01 s or less means the button was placed instantly: there is no clip or
		// sound, and the rail and hook rotations are just reset. The holder sends 0 for instant
		// moves and 1.25 for animated brings, so the clip starts 0.25 s before the 1.5 s move
		// ends.
		if (timeToPlayAnim > 0.01f) {
			yield return StartCoroutine(WaitForTime(timeToPlayAnim));
			p_Animation.Play();
			AudioController.Play("BrickReached");
		} else {
			railTransform.localRotation = Quaternion.identity;
			hookTransform.localRotation = Quaternion.identity;
		}
	}
	
	public void StopAllAndPlayReachedAnim()
	{
		// Cancels a pending PlayReachedAnim delay so the reached clip plays at once.
		StopAllCoroutines();
		p_Animation.Play();
	}
	
	void StopAnimation()
	{
		p_Animation.Stop();
	}
	
	public void AnimateScrewToHide()
	{
		p_Animation.Play("hide");
		// Relative rotation of four full turns on X, spread over 2 s.
		HOTween.To(screwTransform, 2f,new TweenParms()
			.Prop("localRotation", new Vector3(360*4,0,0),true)
			.Ease(EaseType.EaseInSine)
			);
	}
	
	public void AnimateScrew(float animationTime)
	{
		AudioObject audioObject = AudioController.Play("RailMovement",transform);
		// The sign of animationTime carries the direction: the holder sends a negative time for
		// rightward steps. The clip plays only for moves shorter than 1.5 s when no clip is
		// running, so the 1.5 s bring does not trigger it.
		if (animationTime < 1.5f && !p_Animation.isPlaying) {
			if (animationTime < 0) {
				p_Animation.Play("moveRight");
			} else {
				p_Animation.Play("moveLeft");
			}
		}
		animationTime = Mathf.Abs(animationTime);
		StartCoroutine(StopAudioAfterTime(audioObject,animationTime));
		
		// Two screw revolutions per second of movement: a 0.33 s step turns 237.6°, and a 1.5 s
		// bring turns 1080°.
		HOTween.To(screwTransform, animationTime, new TweenParms()
			.Prop("localRotation", new Vector3(360f * 2 * animationTime, 0, 0),true)
			.Ease(EaseType.EaseOutSine)
			);
	}
	
	IEnumerator StopAudioAfterTime(AudioObject audioObject, float time)
	{
		yield return new WaitForSeconds(time);
		if (audioObject) {
			audioObject.Stop();
		}
	}
	
#endregion
	
#region Using
	
	public IEnumerator TakeMore()
	{
		if (brickQuantity > 0) {
			// Any still-running tween with int id 99 is killed and the button is snapped back to
			// its resting tilt of 355° (-5°), so a repeated call starts the flip from a known
			// angle.
			List<IHOTweenComponent> tweenList = HOTween.GetTweensByIntId(99, true);
			if (tweenList.Count > 0) {
				foreach (IHOTweenComponent tween in tweenList) {
					tween.Kill();
					brickGhostRenderer.enabled = false;
					mainTransform.localRotation = Quaternion.Euler(355f,0,0);
				}
			}
			p_brickQuantityLabel.renderer.enabled = false;
			p_Animation.Play("takeMore");
			brickGhostRenderer.enabled = false;
			// Two relative 180° half turns of 0.25 s each. The brick mesh is re-enabled between
			// them, so the new brick appears partway through the flip.
			yield return StartCoroutine(HOTween.To(mainTransform, 0.25f, new TweenParms()
				.Prop("localRotation", new Vector3(-180f,0,0), true).IntId(99)).WaitForCompletion());

			brickObject.SetActive(true);
			yield return StartCoroutine(HOTween.To(mainTransform, 0.25f, new TweenParms()
				.Prop("localRotation", new Vector3(180f,0,0),true).IntId(99)).WaitForCompletion());
			
			p_brickQuantityLabel.renderer.enabled = true;
		} else {
			// With no stock left, the button takes itself off the rail instead of flipping.
			RemoveHook();
			yield return null;
		}
	}

	public void RemoveHook()
	{
		int direction = -1;
		// The holder drops this button from its list, sends it DestroyObject and realigns the
		// others. After that, the debris is spawned at the hook position.
		brickHolderScript.RemoveBrick(this.gameObject);
		brickGhostRenderer.enabled = false;

		GameObject hookDestroyGameObject = Instantiate(brickHolderScript.GetHookDestroyPrefab(), mainTransform.position, Quaternion.identity) as GameObject;
		foreach (Transform child in hookDestroyGameObject.transform)
		{
			// The force alternates between -500 and +500 per child, so neighbouring debris pieces
			// are pushed in opposite directions. Every child needs a rigidbody.
			child.rigidbody.AddExplosionForce (direction * 500, mainTransform.position + Vector3.forward, 1.5f);
			direction = direction * (-1);
		}
		Destroy(hookDestroyGameObject, 1.5f);
	}
	
	public void InstantiateBrick()
	{
		brickHolderScript.StopButtonsGlow();
		// If a brick is already in hand, this only brings the panels back. Otherwise, with stock,
		// it swaps the mesh for the ghost until ReturnBrick or UndoActions restores it.
		if (brickManagerScript.IsBrickInHand()) {
			brickManagerScript.RevealToolsPanel();
			brickManagerScript.RevealMiniMapPanel();
		} else if (brickQuantity > 0) {
			AudioController.Play("BrickTake");
			brickGhostRenderer.enabled = true;
			brickObject.SetActive(false);
			brickManagerScript.InstantiateBrick(brickShape, (int)brickType, this);
		}
	}
	
	public void Highlight(bool ifHighlight)
	{
		if (ifHighlight) {
			// Only one button stays highlighted. The previous one is unhighlighted first, which
			// nulls the manager field, and only then is this button stored there.
			if (brickManagerScript.p_highlightedBrickBtn != this) {
				mainTransform.localScale = new Vector3(1.2f,1.2f,1.2f);
				if (brickManagerScript.p_highlightedBrickBtn) {
					brickManagerScript.p_highlightedBrickBtn.Highlight(false);
				}
				brickManagerScript.p_highlightedBrickBtn = this;
			}
		} else {
			brickManagerScript.p_highlightedBrickBtn = null;
			mainTransform.localScale = new Vector3(1f,1f,1f);
		}
	}
	#endregion
	
#region Mouse events
	
	void OnMouseDrag()
	{
		PickUpBrick();
	}
	
	void OnMouseEnter()
	{
		if (!brickHolderScript.moving) {
			Highlight(true);
			S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
		}
	}
	
	void OnMouseExit()
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}
	
	public void PickUpBrick()
	{
		// OnMouseDrag calls this every frame. The in-hand check stops a second brick being created
		// during the same drag.
		if (!brickManagerScript.IsBrickInHand() && !brickHolderScript.moving) {
			if (brickManagerScript.GetDestroyMode()) {
				brickManagerScript.ChangeDestroyMode(true);
			}
			if (!brickHolderScript.AreBricksMoving()) {
				InstantiateBrick();
			}
		}
	}
	
	public void ReturnBrick(bool revealPanels = true)
	{
		AudioController.Play("BrickReturn");
		// When revealPanels is false, the panels are left as they are and only the brick, ghost
		// and grid state are reset.
		if (revealPanels) {
			brickManagerScript.RevealToolsPanel();
			brickManagerScript.RevealMiniMapPanel();
		}
		brickObject.SetActive(true);
		brickManagerScript.CancelBrickBuilding();
		S_Grid.instance().SetBrickStripeMask();
		brickGhostRenderer.enabled = false;
	}
	
#endregion
	
	public void UpdateText()
	{
		// Pads to two digits: 7 shows as "07" and 12 as "12".
		if (brickQuantity < 10) {
			p_brickQuantityLabel.text = "0" + brickQuantity.ToString();
		} else {
			p_brickQuantityLabel.text = brickQuantity.ToString();
		}
	}
	
	public void DestroyObject()
	{
		StopAllCoroutines();
		Destroy(gameObject);
	}
	
	public void Select()
	{
		// Only starts when the brick material is not already tweening, so repeated calls do not
		// stack loops. A glow material is added as a second slot. The colour and the glow tint
		// alpha (0.5) then yoyo forever until Deselect kills both tweens.
		if (!HOTween.IsTweening(brickObject.renderer.material)) {
			mainTransform.localScale = new Vector3(1.3f,1.3f,1.3f);
			Material[] m = new Material[2];
			m[0] = brickObject.renderer.materials[0];
			m[1] = additionalHighlightMaterial;
			brickObject.renderer.materials = m;
			Color glowColor = m[1].GetColor("_TintColor");
			glowColor.a = 0.5f;
			HOTween.To(brickObject.renderer.materials[0], 0.75f, new TweenParms()
				.Prop("color",brickHighlightColor)
				.Loops(-1,LoopType.Yoyo)
				.Ease(EaseType.EaseInCubic)
			);
			HOTween.To(brickObject.renderer.materials[1], 0.75f, new TweenParms()
				.Prop("color",new PlugSetColor(glowColor).Property("_TintColor"))
				.Loops(-1,LoopType.Yoyo)
				.Ease(EaseType.EaseInCubic)
			);
		}
	}
	
	public void Deselect()
	{
		// Kills both material loops, restores the scale and the captured colour, and drops the
		// glow slot so only the first material remains.
		foreach (Material material in brickObject.renderer.materials) {
			HOTween.Kill(material);
		}
		mainTransform.localScale = new Vector3(1f,1f,1f);
		brickObject.renderer.materials[0].color = brickNormalColor;
		Material[] m = new Material[1];
		m[0] = brickObject.renderer.materials[0];
		brickObject.renderer.materials = m;
	}

	public void UndoActions ()
	{
		p_brickQuantityLabel.renderer.enabled = true;
		// Completing the pending flip tweens before setting the -5° tilt keeps a tween from
		// overwriting it; -5° matches the holder's spawn rotation.
		HOTween.Complete(mainTransform);
		brickObject.SetActive(true);
		brickGhostRenderer.enabled = false;
		mainTransform.localRotation = Quaternion.Euler(new Vector3(-5f,0,0));
	}

	public void SetBrickQuantity(int quantity)
	{
		brickQuantity = quantity;
		UpdateText();
	}
}
