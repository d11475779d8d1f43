/*
 * Rat variant of the mouse. It sets up its own services and death sound, joins the brick manager's
 * rat list, and then runs the inherited state machine. In that machine, StartTween moves the grid
 * index and plays a curve for the current state, and OnTweenEnd picks the next state. A rat never
 * heads for the cheese and records its deaths under rat stats. When its trigger meets a collider
 * tagged "mouse", it kills that mouse and spawns a fight particle between them.
 */
using UnityEngine;
using System.Collections;

public class S_Rat : S_Mouse 
{
	public GameObject fightParticle;
	
	protected override void Start()
	{
		// Initialize mouse variables.
		brickManager = S_Brick_Manager.instance();
		globalVariables = S_GlobalVariables.instance();
		miniMap = S_MiniMap.instance();
		
		cheeseScript = S_Cheese.instance();
		
		mouseDeathSoundId = "RatDestroy";
		
		// tweenTimes parallels animationClips except for the last slot, which holds mouseFallTime.
		// With 5 clips, slots 0 to 3 get clip lengths and slot 4 gets the fall time. An empty clip
		// array fails at the last-slot write.
		tweenTimes = new float[animationClips.Length];
		for(int i = 0; i < tweenTimes.Length-1; i++)
		{
			tweenTimes[i] = animationClips[i].length;
		}
		tweenTimes[tweenTimes.Length-1] = globalVariables.mouseFallTime;
		
		brickManager.AddToRatArray(this);
		
		Init();
	}
	
	public override void Init()
	{
		/// One of initers -- called in Start().
		if(initingFromUndo)
		{
			InitMouseFromUndoInfo();
			// Cleared so any later Init takes the fresh-spawn path.
			initingFromUndo = false;
		}
		else
		{
			// Set position in Brick_Manager Grid Array.
			brickManager.SetPositionWithIndex(p_IndexPosition,p_mouseTransform);
			
			// Set Rat state.
			ChangeState(S_Mouse.MouseState.LAND_DOWN);
			
			// Set up the minimap icon.
			if(brickManager.GetArrayWidth() > 15)
			{
				// Minimap icons exist only on grids wider than 15 columns, and each icon is placed
				// by the rat's x index.
				miniMap.AddRatIcon(gameObject);
				miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);	
			}
			// Tween-start index and direction are taken here, so they hold valid values before the
			// first tween.
			indexAtTweenBeginning = p_IndexPosition;
			directionAtTweenBeginning = p_direction;
			
			// Check if mouse is spawned into liquid.
			if(brickManager.CheckIfLiquidElementOnIndexOfType(p_IndexPosition, S_ArrayElement.Type.WATER_ELEMENT))
			{
				MouseJumpedIntoWater(0);
			}
			else if(brickManager.CheckIfLiquidElementOnIndexOfType(p_IndexPosition, S_ArrayElement.Type.ACID_ELEMENT))
			{
				// A rat spawned into acid dies at once, passing false for both the game-over check
				// and the cat animation.
				DieAndIncreaseStats(MouseDeath.BY_ACID, false, false);
			}
		}
	}
	
	public override void InitMouseFromUndoInfo()
	{
		isUnderWater = lastState.isUnderWater;
		if (isUnderWater)
		{
			MouseJumpedIntoWater(lastState.elapsedTimeUnderWater);
		}
		p_IndexPosition = lastState.index;
		p_direction = lastState.direction;
		
		//  Put the mouse to its old position.
		brickManager.SetPositionWithIndex(p_IndexPosition, p_mouseTransform);
		
		//  Set its tween completition.
		tweenCompletition = lastState.currentTweenTime;
		
		//  Set the mouse state.
		ChangeState(lastState.state);
		
		// Restoring the fall count keeps later fall handling consistent with the saved state.
		p_fallCount = lastState.fallCount;
		
		if(brickManager.GetArrayWidth() > 15)
		{
			miniMap.AddRatIcon(gameObject);
			miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
		}
		
		// Runs after p_direction is restored, so the facing matches the saved direction.
		RotateRatTransform();
	}
	
	private void RotateRatTransform()
	{
		//rotate the labels back to neutral before rotating the rat.
		if(p_direction.x < 0)
		{
			// Labels are detached during the 180 degree turn so they keep their world orientation,
			// then reattached.
			p_labelsTransform.parent = null;
			p_mouseTransform.eulerAngles = new Vector3(0,180,0);
			p_labelsTransform.parent = p_mouseTransform;
		}
		else
		{
			p_mouseTransform.eulerAngles = Vector3.zero;
		}
		p_mouseTransform.localScale = new Vector3(p_mouseTransform.localScale.x,p_mouseTransform.localScale.y,p_direction.x*p_mouseTransform.localScale.z);
		
		// The minimap icon gets the x direction as an int, -1 or 1.
		miniMap.ChangeMouseIconDirection(p_mouseIcon,(int)p_direction.x);
	}
	
	
	/// <summary>
	/// RATS_KILLED rises on every death, and a cause-specific stat rises as well for the listed
	/// causes; any other cause counts only in the total. Die is always called with false, whatever
	/// checkForGameOver and animateCat are.
	/// </summary>
	public override void DieAndIncreaseStats(S_Mouse.MouseDeath deathType, bool checkForGameOver = true, bool animateCat = true)
	{
		S_StatsInLevel s = S_StatsInLevel.instance();
		s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED, 1);
		switch (deathType) 
		{
			case MouseDeath.BY_ACID:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_ACID, 1);
				break;
			case MouseDeath.BY_BRICK:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_BRICK, 1);
				break;
			case MouseDeath.BY_ELECTRIC_BRICK:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_ELECTRIC, 1);
				break;
			case MouseDeath.BY_EXPLODING_BRICK:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_TNT, 1);
				break;
			case MouseDeath.BY_HEIGHT:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_HEIGHT, 1);
				break;
			case MouseDeath.BY_WATER:
				s.IncreaseStat(S_StatsManager.StatTypes.RATS_KILLED_WATER, 1);
				break;
			default:
				break;
		}
		Die(false);
	}
	
	public override void DestroyObject(bool checkForGameOver = true, bool animateCat = true)
	{
		// Labels are destroyed separately because they may be unparented during a TURN and would
		// not go with the rat.
		if(p_labelsTransform)
			Destroy(p_labelsTransform.gameObject);
		if(gameObject == null) return;
		brickManager.RemoveFromRatArray(this);
		// Running HOTween tweens on the transform are killed before the object is destroyed.
		Holoville.HOTween.HOTween.Kill(p_mouseTransform);
		miniMap.DeleteMouseIcon(p_mouseIcon);
		
		Destroy(gameObject);
	}
	
	protected override IEnumerator StartTween()
	{
		indexAtTweenBeginning = p_IndexPosition;
		directionAtTweenBeginning = p_direction;
		
		switch (currentState) 
		{
			// WALK steps one cell in the facing direction, for example (4,2) with direction (1,0)
			// becomes (5,2). After LAND_DOWN the linear curve is used; otherwise the walk-start
			// curve is used.
			case MouseState.WALK:
				StartCheckGravity();
				tweenMovement = p_direction;
				p_IndexPosition+=tweenMovement;
				p_moves++;
				// Update progress indicator position.
				miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
				
				if(oldState == MouseState.LAND_DOWN)
				{
					yield return StartCoroutine(CurveTween(universalLinearCurve, null, universalEscapeZCurve, 1f));
				}
				else
				{
					yield return StartCoroutine(CurveTween(walkStartCurve, null, universalEscapeZCurve, 1f));
				}
				break;
			case MouseState.TURN:
				StartCheckGravity();
				// Labels stay detached for the whole turn and are reparented when TURN ends in
				// OnTweenEnd.
				p_labelsTransform.parent = null;
				tweenMovement = Vector2.zero;
	
				yield return StartCoroutine(UniversalTweenWait());
				break;
			case MouseState.ELECTROCUTE_FALL: case MouseState.ELECTROCUTE_TOUCH:
				StopCheckGravity();
				
				AudioController.Play("MouseTouchesVoltageBrick");
				
				tweenMovement = Vector2.zero;
				p_mouseRenderer.material = p_mouseVoltageMaterial;
				StopAllCoroutines();
				yield return StartCoroutine(Electrocute());
				break;
			case MouseState.BEFORE_JUMP_DOWN:
				StopCheckGravity();
				
				tweenMovement = p_direction;
				p_IndexPosition+=tweenMovement;
				p_moves++;
				// Update progress indicator position.
				miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
				
				yield return StartCoroutine(CurveTween(jumpDownXCurve, null, null, 1f));
				break;
			case MouseState.JUMP_DOWN:
				// JUMP_DOWN and FALLING both add to the fall count, step one cell down, and check
				// for liquid at the new index before the tween plays.
				p_fallCount++;
				tweenMovement = -Vector2.up;
				p_IndexPosition+=tweenMovement;
				
				MouseLiquidCheck();
				yield return StartCoroutine(CurveTween(null, jumpDownYCurve, null, 1f));
				break;
			case MouseState.JUMP_UP:
				StopCheckGravity();
				
				// The jump is diagonal: (3,1) facing (-1,0) becomes (2,2).
				tweenMovement = Vector2.up + p_direction;
				p_IndexPosition+=tweenMovement;
				p_moves++;
				// Update progress indicator position.
				miniMap.SetIcon(p_IndexPosition.x, p_mouseIcon);
				
				// The liquid check runs here only if the rat is already under water.
				if(isUnderWater) 
					MouseLiquidCheck();
				
				yield return StartCoroutine(CurveTween(jumpUpXCurve, jumpUpYCurve, null, 1f));
				break;
			
			case MouseState.FALLING:
				StopCheckGravity();
				p_fallCount++;
				tweenMovement = -Vector2.up;
				p_IndexPosition+=tweenMovement;
				
				MouseLiquidCheck();
				
				yield return StartCoroutine(CurveTween(null, universalLinearCurve, null, 1f));
				break;
			case MouseState.LAND_DOWN:
				tweenMovement = Vector2.zero;
				// A dead rat skips gravity and the wait, so the tween ends immediately.
				if(!CheckIfDead())
				{
					StartCheckGravity();
					yield return StartCoroutine(UniversalTweenWait());
				}
				break;
			case MouseState.BOUNCE_MINI: case MouseState.BOUNCE: case MouseState.BOUNCE_UP:
				tweenMovement = Vector2.zero;
				StartCheckGravity();
				yield return StartCoroutine(UniversalTweenWait());
				break;
			case MouseState.LAND_UP: case MouseState.BEFORE_JUMP_UP:
				tweenMovement = Vector2.zero;
				StartCheckGravity();
				yield return StartCoroutine(UniversalTweenWait());
				break;
			case MouseState.BEFORE_TURN:
				// At the first or last column, an invisible wall is spawned on the rat's index
				// before it turns.
				if(p_IndexPosition.x == 0 || p_IndexPosition.x == brickManager.GetArrayWidth()-1)
				{
					brickManager.SpawnInvisibleWall(p_IndexPosition);
				}
				RotateRatTransform();
				tweenMovement = Vector2.zero;
				StartCheckGravity();
				yield return StartCoroutine(UniversalTweenWait());
				
				break;
			
			default:
				break;
		}
						
	}

	protected override void OnTweenEnd()
	{
		switch (currentState) 
		{
			case MouseState.ELECTROCUTE_FALL: case MouseState.ELECTROCUTE_TOUCH:
				// Electrocution always ends in death, with the default flags.
				DieAndIncreaseStats(S_Mouse.MouseDeath.BY_ELECTRIC_BRICK);
				break;

			case MouseState.BEFORE_JUMP_DOWN:
				ChangeState(MouseState.JUMP_DOWN);
				break;
			case MouseState.BEFORE_JUMP_UP:
				ChangeState(MouseState.JUMP_UP);
				break;
			case MouseState.BEFORE_JUMP_OFF_REEL:
				ChangeState(MouseState.JUMP_OFF_REEL);
				break;
			case MouseState.BEFORE_TURN:
				// Check if next index for rat is an Array_element.
				S_ArrayElement newElement = brickManager.GetArrayIndex(p_IndexPosition+p_direction);
				if(newElement)
				{
					// Check if index below next index is free.
					if(brickManager.CheckIfIndexFree(p_IndexPosition-Vector2.up))
					{
						// It is free, so walk onto it.
						UpdatePosition();
					}
					else
					{
						// It was not free, so check the new element for what to do.
						ChangeState(newElement.OnMouseTouch(S_ArrayElement.MouseTouch.TOUCH_SIDE, this));
					}
				}
				else
				{
					// Check if index below is free
					if(brickManager.CheckIfIndexFree(p_IndexPosition-Vector2.up))
					{
						// It is free, so rat falls down.
						UpdatePosition();
					}
					else
					{
						// Next index not given from brick manager, so turn rat.
						ChangeState(MouseState.TURN);
					}
				}
				break;
			case MouseState.TURN:
				// Direction and the x of each escape route are mirrored together so both describe
				// the new facing.
				p_direction = -p_direction;
				for (int i = 0; i < p_escapeRoutes.Length; i++) 
				{
					p_escapeRoutes[i].x = -p_escapeRoutes[i].x;		
				}
				
				RotateRatTransform();
				
				p_labelsTransform.parent = p_mouseTransform;
				UpdatePosition();
				break;

			default:
				UpdatePosition();
				break;
		}
	}
	
	
	protected override bool CheckIfMoveToCheese()
	{
		// Rats never move toward the cheese.
		return false;
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("mouse"))
		{
			S_Mouse mouse = other.gameObject.GetComponent<S_Mouse>();
			Vector3 middleMousesLocation = (mouse.p_mouseTransform.position - p_mouseTransform.position);
			middleMousesLocation = middleMousesLocation / 2;
			Vector3 particleLocation = p_mouseTransform.position + middleMousesLocation;
			// The particle sits halfway between the two, with z one less than the rat's.
			particleLocation.z = p_mouseTransform.position.z-1;
			Instantiate(fightParticle, particleLocation, Quaternion.identity);
			// Only the touched mouse dies; the rat keeps going.
			mouse.DieAndIncreaseStats(MouseDeath.BY_RAT);
			AudioController.Play("RatFight");
		}
	}
	
	
}
