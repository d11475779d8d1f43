/*
 * Drives one four-tile brick through its life in a grid puzzle: it follows the mouse while its
 * status is AIR, is placed into the S_Brick_Manager grid on select, drops one row per Update_Fall
 * call through a HOTween position tween, and is finally destroyed with a particle and sound chosen
 * by destroy type. The brick, its S_BrickTile children and the manager share the status,
 * p_rotationIndex and p_mainTileIndex fields; tile grid indices are the main index plus each
 * tile's offset. A separate ghost object mirrors rotation and is shown only while a placement is
 * possible. Awake must build the tile list and materials, then Init must set the manager and
 * ghost, before StartUpdateFollowMouse runs, because the mouse loops read both.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

	public class S_Brick : S_Mono
	{
		#region variables

		/// <summary>
		/// The follow-mouse loops run only while status is AIR and end as soon as placement changes
		/// it; SetStatus adds landing effects only for the FALLING to ACTIVE change.
		/// </summary>
		public enum BrickStatus
		{
			AIR, FALLING, ACTIVE, JUST_CREATED, GHOST
		};

		public enum BrickType
		{
			NORMAL, RUBBER, CRUMBLING, EXPLODING,VOLTAGE,MOVING,INDESTRUCTIBLE
		};
		
		/// <summary>
		/// Set to the Unity instance ID in Init, but can be overwritten through the BrickID
		/// property.
		/// </summary>
		int brickID;

		[SerializeField]
		protected Transform p_thisTransform = null;
		
		[SerializeField]
		protected BrickStatus status;

		public BrickType p_type = BrickType.NORMAL;
		
		/// <summary>
		/// Exactly four tiles are expected: InitBricksList reads indices 0 to 3 with no length or
		/// null check. Entry 0 is the main tile returned by GetMainTile.
		/// </summary>
		[SerializeField]
		public S_BrickTile[] p_brickTileArray = new S_BrickTile[ 4 ];
		
		/// <summary>
		/// Rebuilt in Awake from p_brickTileArray in the same order, so list index i and array
		/// index i name the same tile.
		/// </summary>
		[SerializeField]
		public List< S_BrickTile > p_brickTileList = null;
		
		/** main index of the brick */
		[SerializeField]
		public Vector2 p_mainTileIndex;
		
		/// <summary>
		/// Index into p_rotationEnums; CheckRotationIndex wraps it after every increment.
		/// </summary>
		[SerializeField]
		public int p_rotationIndex = 0;
		
		/// <summary>
		/// Z angles in degrees, one per rotation step. A subclass that leaves a single entry never
		/// rotates, because RotateTransform requires more than one.
		/// </summary>
		[SerializeField]
		protected int[] p_rotationEnums = new int[] { 0, -90, -180, -270 };

		[SerializeField]
		protected GameObject p_ghostPrefab = null;
		/// <summary>
		/// Created once by InitGhost and destroyed in OnDestroy together with the brick.
		/// </summary>
		protected GameObject p_ghost = null;

		/// <summary>
		/// Filled from renderer.material, which gives each tile its own material instance, so the
		/// color changes below recolor only this brick.
		/// </summary>
		protected Material[] p_brickMaterials = new Material[ 4 ];

		[SerializeField]
		protected Material p_focusMaterial = null;

		protected Color redColor = new Color( 1.0f, 0.0f, 0.0f );

		[SerializeField]
		protected Color p_normalColor = new Color( 1.0f, 0.0f, 0.0f );

		[SerializeField]
		protected Color p_greyColor = new Color( 0.5f, 0.5f, 0.5f );

		[SerializeField]
		protected GameObject p_brickDestroyParticle = null;

		[SerializeField]
		protected GameObject p_brickExplodeParticle = null;

		/// <summary>
		/// When set, placing the brick decrements the button's count, and selecting outside the
		/// field returns the brick to it.
		/// </summary>
		protected S_BrickButton originButton = null;

		[SerializeField]
		protected string p_brickDestroySoundId = "BrickDestroy";

		[SerializeField]
		string p_brickDestroyInAcidSoundId = "BrickDestroy";

		[SerializeField]
		string p_brickExplodeSoundId = "BrickDestroy";

		[SerializeField]
		public Vector3 p_explodeForce = new Vector3(300.0f,600.0f,0.0f);

		int prefabIndex = 0;

		/// <summary>
		/// Holds the latest fall tween so IsFalling can ask whether it is still moving the
		/// transform.
		/// </summary>
		protected Tweener fallTween = null;

		/** particle instantiated when brick is disposed into the array */
		public GameObject impactParticle;
		
		/** reference to the brickManagerScript */
		protected S_Brick_Manager brickManagerScript;
		#endregion

        #region updates
		// Use this for initialization

		public virtual void Awake()
		{
			// Runs before any rotation or Init, so the tile list and materials exist for every
			// later call.
			InitBricksList();

			CheckRotationIndex();
		}

		#region initialization

		/** Initialize the lists and default values */
		protected void InitBricksList()
		{
			p_brickTileList = new List<S_BrickTile>();
			
			for( int i = 0; i < 4; i++ )
			{
				p_brickTileList.Add( p_brickTileArray[ i ] );
			}

			for( int i = 0; i < 4; i++ )
			{
				// Cached per index so ChangeMaterial_Red, _Grey and _Normal can loop over 0 to 3
				// without touching renderers again.
				p_brickMaterials[ i ] = p_brickTileList[ i ].renderer.material;
			}
		}
		
		#endregion
		
		/** Sets the status of the control on update util function 
		 * NOTE: In order to avoid appear ghost when the game isPaused. In case the game will open from a pause menu
		 * */
		public void SetActivePause(bool isActivePause)
		{
			p_pause = isActivePause;

			// The pause flag is pushed to every tile as well as this brick.
			foreach (S_BrickTile brickTile in p_brickTileArray)
			{
				brickTile.p_pause = isActivePause;
			}
			if (p_ghost != null)//trick to avoid active ghost when game is paused
			{
				
				// Resuming hides the ghost unless the brick is still in the air; pausing re-shows
				// it at the current rotation for a brick that is just created or falling.
				if( !p_pause && status != BrickStatus.AIR)
					p_ghost.SetActive(false);
				else if( p_pause)
				{
					if(status == BrickStatus.JUST_CREATED ||  status == BrickStatus.FALLING )
						ResetGhost(true,Quaternion.Euler( 0, 0, p_rotationEnums[ p_rotationIndex ] ));
				}

			}
		}
		/** initializatin method */
		public void Init( S_Brick_Manager _brickManagerScript )
		{
			// Status is set to AIR here, which is the condition the follow-mouse loops need to
			// run.
			brickManagerScript = _brickManagerScript;

			status = BrickStatus.AIR;

			InitGhost();

			brickID = GetInstanceID();
		}

		/** instantiate the ghost for the brick */
		public void InitGhost()
		{
			// Guard so a second Init does not spawn a second ghost.
			if( p_ghost == null )
			{
				p_ghost = Instantiate( p_ghostPrefab, p_thisTransform.position, p_thisTransform.rotation ) as GameObject ;

				// The ghost gets a reference to this brick by message, then starts hidden until a
				// placement is possible.
				p_ghost.SendMessage("SetBrick", this);

				p_ghost.SetActive( false );
			}
		}

		public void InitAndStartUpdate( S_Brick_Manager _brickManagerScript )
		{
			Init( _brickManagerScript );
			
			StartUpdateFollowMouse();
		}
		
		/** somethimes I don't known why assetbundles serialices the enumbs wrong, this function when spawn checks if is some available rotation */
		protected void CheckRotationIndex()
		{
			// Wraps a non-negative index into the angle table, e.g. 4 with four angles becomes 0
			// and 5 becomes 1.
			p_rotationIndex = p_rotationIndex % p_rotationEnums.Length;
		}

		#region control

		/** check if the brick has empty space */
		public bool CheckIfCanInsert()
		{
			// Returns false at the first tile whose grid cell the manager reports as taken, so all
			// four cells must be free.
			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				if( !brickManagerScript.CheckIfIndexFree( brickTile.GetArrayIndex() ) )
					return false;
			}

			return true;
		}

		/** add focus material to change to white colour */
		public virtual void AddFocusMaterial()
		{
			// The first tile's material count acts as the state flag: one material means no focus
			// overlay yet, so the overlay is added only once.
			if( p_brickTileList[ 0 ].renderer.materials.Length == 1 )
			{
				foreach( S_BrickTile brickTile in p_brickTileList )
				{
					brickTile.AddFocusMaterial( p_focusMaterial );
				}
			}
		}
		
		/** remove focus material to change to normal colour */
		public virtual void RemoveFocusMaterial()
		{
			// Two materials means the overlay is present, so only then is it removed.
			if( p_brickTileList[ 0 ].renderer.materials.Length == 2 )
			{
				foreach( S_BrickTile brickTile in p_brickTileList )
				{
					brickTile.RemoveFocusMaterial();
				}
			}
		}

		public virtual void SetFocusMaterialIntensity(int intensity)
		{
			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				brickTile.SetFocusMaterialIntensity(intensity);
			}
		}

		public void InsertIntoActiveFieldFromEditor()
		{
			// Editor placement goes straight to ACTIVE and never counts stats.
			InsertIntoActiveField( BrickStatus.ACTIVE, false);
		}

		/** update status and insert into field the values of the brick */
		public virtual void InsertIntoActiveField( BrickStatus newStatus = BrickStatus.JUST_CREATED, bool updateStats = false )
		{
			// Falls back to the manager singleton when Init was never called on this brick.
			if( brickManagerScript == null )
			{
				brickManagerScript = S_Brick_Manager.instance();
			}

			// The BRICKS_BUILDED stat is raised only when the caller asks for it and the manager
			// is not in editor mode.
			if( updateStats && !brickManagerScript.isEditor)
			{
				S_StatsInLevel.instance().IncreaseStat( S_StatsManager.StatTypes.BRICKS_BUILDED, 1 );
			}

			ChangeMaterial_Normal();
			
			if( brickManagerScript.GetLevelLoaded() )
			{
				AudioController.Play("BrickIntoActiveArray");
			}
			
			// Status is written directly rather than through SetStatus, so no landing sound,
			// impact particles or liquid check happen here.
			status = newStatus;


			S_Helper.MoveToLayerRecursively( p_thisTransform, LayerMask.NameToLayer( "Layer_1_Bricks" ) );
			
			// Registered in the active list and written into the grid before the transform is
			// snapped to the world position of the main tile index.
			brickManagerScript.AddToActiveBrickArray( this );

			brickManagerScript.InsertIntoArray( this );

			brickManagerScript.SetPositionWithIndex( p_mainTileIndex, p_thisTransform );

			S_Grid.instance().SetBrickStripeMask();

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				brickTile.OnInsertToActiveField();
			}
		}

		/** virtual function in case I have to reduce time response */
		public virtual void StartRepositionCoroutine()
		{
			
		}

		/** update rotation of the brick */
		public void RotateTransform( bool updateStats = false)
		{
			if( p_rotationEnums.Length > 1 )
			{
				// Incremented and then wrapped, so with four angles the index cycles 0, 1, 2, 3,
				// 0.
				p_rotationIndex++;

				if( !S_Brick_Manager.instance().isEditor && updateStats)
				{
					S_StatsInLevel.instance().IncreaseStat( S_StatsManager.StatTypes.BRICKS_ROTATED, 1 );
				}

				CheckRotationIndex();
				
				// Transform, ghost and tile offsets are all updated from the same new index so the
				// grid cells the tiles report match the visible shape.
				Quaternion rotationQuaternion = Quaternion.Euler( 0, 0, p_rotationEnums[ p_rotationIndex ] );
				p_thisTransform.rotation = rotationQuaternion;

				ResetGhost( true, rotationQuaternion );
				
				foreach( S_BrickTile brickTile in p_brickTileList )
				{
					brickTile.SetTileOffsetFromRotationIndex( p_rotationIndex );
				}

				if( S_Brick_Manager.instance().GetLevelLoaded() )
				{
					AudioController.Play("BrickRotate");
				}

				
				OnBrickRotation();
			}
		}

		public void InstantRotate(int _rotationIndex)
		{
			// Rejects an index outside the table or equal to the current one, then steps toward it
			// one index at a time without wrapping, applying each angle and calling
			// OnBrickRotation per step; from 0 to 3 that is steps 1, 2, 3 with three hook calls,
			// and it plays no sound and counts no stats.
			if(_rotationIndex+1 > p_rotationEnums.Length || _rotationIndex == p_rotationIndex || _rotationIndex < 0)
				return;
			
			int sum = -1;
			if(_rotationIndex > p_rotationIndex)
				sum = 1;
			while(_rotationIndex != p_rotationIndex)
			{
				p_rotationIndex+= sum;
					
				Quaternion rotationQuaternion = Quaternion.Euler( 0, 0, p_rotationEnums[ p_rotationIndex ] );
				p_thisTransform.rotation = rotationQuaternion;
				
				ResetGhost( true, rotationQuaternion );
				
				foreach( S_BrickTile brickTile in p_brickTileList )
				{
					brickTile.SetTileOffsetFromRotationIndex( p_rotationIndex );
				}
				
				OnBrickRotation();
			}
		}

		/** special function to override in bricks with special action */
		protected virtual void OnBrickRotation()
		{
			
		}

		#endregion
		
		#region materials

		/** set the material colour of the brick to red */
		public void ChangeMaterial_Red()
		{
			for( int i = 0; i < 4; i++ )
			{
				p_brickMaterials[ i ].color = redColor;
			}
		}

		/** set the material colour of the brick to grey */
		public void ChangeMaterial_Grey()
		{
			for( int i = 0; i < 4; i++ )
			{
				p_brickMaterials[ i ].color = p_greyColor;
			}
		}

		/** set the material colour of the brick to normal */
		public void ChangeMaterial_Normal()
		{
			for( int i = 0; i < 4; i++ )
			{
				p_brickMaterials[ i ].color = p_normalColor;
			}
		}

		#endregion

		/// <summary>
		/// Sets the brick's own rotation back to identity and has each tile recompute its
		/// translation, so the rotated shape is then held in the tile transforms instead of the
		/// parent's rotation.
		/// </summary>
		private void ConvertRotationToTranslate()
		{
			CheckRotationIndex();
			
			p_thisTransform.rotation = Quaternion.identity;
			
			SetTranslateFromRotation();
		}
		
		/** changes the rotation of the brickTiles */
		private void SetTranslateFromRotation()
		{
			// Three separate passes: every tile is detached before any is moved and reattached
			// only after all have moved, so no tile moves while still parented.
			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				brickTile.Unparent();
			}

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				brickTile.SetTranslateFromRotation( p_thisTransform );
			}

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				brickTile.SetParent( p_thisTransform );
			}
		}
		
		/** check if the brick is falling or not */
		public bool IsFalling()
		{
			// False when no fall has been started or the last fall tween no longer drives this
			// transform.
			if( fallTween == null )
			{
				return false;
			}
			else if( fallTween.IsTweening( p_thisTransform ) )
			{
				return true;
			}

			return false;
		}

		/** main update to make the brick fall */
		public IEnumerator Update_Fall()
		{
			// The grid is moved to the next row before the animation starts, so occupancy checks
			// already see the new cells during the tween.
			FallInArray( );

			Vector3 oldPosition = p_thisTransform.position;

			fallTween = HOTween.To( p_thisTransform, S_GlobalVariables.instance().fallTime, new TweenParms().Prop( "position", p_thisTransform.position - Vector3.up ));

			yield return StartCoroutine( fallTween.WaitForCompletion() );

			// Snaps to exactly one unit below the start once the tween completes, e.g. y 5 ends at
			// 4.
			p_thisTransform.position = oldPosition - Vector3.up;
		}
		/** actualize the array position of the brick */
		protected void FallInArray( )
		{
			// All tiles are cleared first and then reinserted, so a tile moving into a cell
			// another tile of this brick just left is not wiped by a later clear.
			brickManagerScript.DeleteBrickFromArray( p_brickTileList );

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				// Computed from the main index before it is lowered, e.g. main (3,5) with offset
				// (1,0) gives (4,5), inserted at (4,4); the main index then becomes (3,4).
				Vector2 position = GetBrickTileIndex( brickTile );

				position -= Vector2.up;

				brickManagerScript.InsertIntoArray( (int) position.x,(int)  position.y,brickTile);
			}

			p_mainTileIndex -= Vector2.up;
		}
		
		#region update_followMouse
		/** start the update fucntion according to editor and game mode */
		public void StartUpdateFollowMouse()
		{
			if( !brickManagerScript.isEditor )
			{
				StartCoroutine( Update_FollowMouse() );
			}
			else
			{
				StartCoroutine( Update_FollowMouseEditor() );
			}
		}

		/** recalculate the brick position according to the mouse position */
		private void SetBrickPosition()
		{
			Vector3 currentMousePosition;
			
			// The same airZ is passed as the depth for ScreenToWorldPoint and then forced onto the
			// result, so the brick always floats on that plane.
			float zPosition = S_GlobalVariables.instance().airZ;
			
			currentMousePosition = new Vector3( Input.mousePosition.x, 
			                                   Input.mousePosition.y,
			                                   zPosition);
			
			Vector3 mousePosition = brickManagerScript.GetBrickCamera().ScreenToWorldPoint( currentMousePosition );
			
			mousePosition.z = zPosition;
			
			p_thisTransform.position = mousePosition;
			
			brickManagerScript.SetAlphaMaskTextureOffset( mousePosition );

			// The manager derives the brick's grid index from the new position, which
			// CheckIfCanInsert then reads through the tiles.
			brickManagerScript.SetBrickIndex( this );
		}
		/** set the ghost in the real position of the brick, to be able to detect if the brick focus the ghost*/
		public void ResetGhost( bool setToActive, Quaternion rotationQuaternion )
		{
			// Hide path: the ghost is told to reset only if it was visible, then hidden. Show
			// path: it is activated, rotated to match, then reset.
			if( !setToActive )
			{
				if( p_ghost.activeSelf )
				{
					p_ghost.SendMessage( "ResetGhost" );
				}
				
				p_ghost.SetActive( false );
			}
			else if( p_ghost )
			{
				p_ghost.SetActive( true );
				p_ghost.transform.rotation = rotationQuaternion;
				
				p_ghost.SendMessage( "ResetGhost" );
			}
		}

		public IEnumerator Update_FollowMouse()
		{
			SetBrickPosition();

			S_CursorManager cursorManager = S_CursorManager.instance();
			
			// The first position is set before the wait so the brick appears under the cursor on
			// its first frame.
			yield return new WaitForFixedUpdate();

			// The loop also ends when Time.timeScale is 0.1 or lower, e.g. a pause setting it to
			// 0, and nothing here restarts it.
			while( status == BrickStatus.AIR
			      && Time.timeScale > 0.1f ) {

				if( cursorManager.CursorMoved )
				{
					SetBrickPosition();
				}
				
				// A rotate press takes the whole frame, so rotating and placing never happen in
				// the same frame.
				if( Input.GetButtonDown( "Rotate" ) ) 
				{
					RotateTransform( true );		
				}
				else if( brickManagerScript.CheckIfActiveFieldContainsBrick( this ) )
				{
					// Inside the field with all four cells free: ghost shown, normal color, and
					// select places the brick; with any cell taken the ghost hides and the brick
					// turns red.
					if( CheckIfCanInsert() )
					{
						p_ghost.SetActive( true );
						
						ChangeMaterial_Normal();
						
						if( Input.GetButtonDown( "Select" ) || Input.GetButtonDown( "SelectMouse" ))
						{
							OnChange_AIR_ACTIVE();
							
							// After placement status is no longer AIR, so the loop exits once this
							// wait ends.
							yield return StartCoroutine( WaitForFrame() );
						}
					}
					else
					{
						ResetGhost( false, Quaternion.identity );
						
						ChangeMaterial_Red();
					}
				}
				else
				{					
					// Outside the field the brick turns grey, and select hands it back to its
					// origin button if it has one.
					ResetGhost( false, Quaternion.identity );
					
					ChangeMaterial_Grey();

					if( Input.GetButtonDown( "Select" ) || Input.GetButtonDown( "SelectMouse" ))
					{
						if( originButton )
						{
							originButton.ReturnBrick( true );
						}
					}
				}
				
				yield return null;
			}
		}

		/** similar than update_followMouse but in editor and with no wait for frame. This update is not prepared for some special bricks */
		private IEnumerator Update_FollowMouseEditor()
		{
			// Editor variant: recomputes the position every frame rather than only on cursor
			// movement, and ignores time scale.
			while( status == BrickStatus.AIR ) 
			{
				float zPosition = S_GlobalVariables.instance().airZ;
				
				Vector3 mousePosition = new Vector3( Input.mousePosition.x, Input.mousePosition.y, zPosition);
				
				Vector3 newPosition = brickManagerScript.GetBrickCamera().ScreenToWorldPoint( mousePosition );
				
				newPosition.z = zPosition;
				
				
				p_thisTransform.position = newPosition;
				
				brickManagerScript.SetAlphaMaskTextureOffset( newPosition );
				
				brickManagerScript.SetBrickIndex( this );
				
				
				if( Input.GetButtonDown( "Rotate" ) ) 
				{
					RotateTransform( true );	
				}
				else if( brickManagerScript.CheckIfActiveFieldContainsBrick( this ) )
				{
					p_thisTransform.localScale = Vector3.one;
					
					if( CheckIfCanInsert() )
					{
						p_ghost.SetActive( true );
						
						ChangeMaterial_Normal();
						
						if( Input.GetButtonDown( "Select" ) || Input.GetButtonDown( "SelectMouse" ))
						{
							OnChange_AIR_ACTIVE();
						}
					}
					else
					{
						ResetGhost( false, Quaternion.identity );
						
						ChangeMaterial_Red();
					}
				}
				else if( IsInPuzzleBrickArea() )
				{
					// In the puzzle area the brick is shown at half scale with no ghost, and
					// select adds it to the puzzle and returns the editor to INTERACT.
					p_thisTransform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );
					
					p_ghost.SetActive( false );
					
					ChangeMaterial_Normal();
					
					if( Input.GetButtonDown( "Select" ) || Input.GetButtonDown( "SelectMouse" ))
					{
						S_LevelEditor.instance().ActionAddToPuzzle();
						
						S_LevelEditor.instance().SetCurrentEditorStatus( S_LevelEditor.EditorStatus.INTERACT );
					}
				}
				else
				{					
					// Anywhere else the brick is red at full scale, and select just returns the
					// editor to INTERACT.
					p_thisTransform.localScale = Vector3.one;
					
					ResetGhost( false, Quaternion.identity );
					
					ChangeMaterial_Red();
					
					if( Input.GetButtonDown( "Select" ) || Input.GetButtonDown( "SelectMouse" ))
					{
						S_LevelEditor.instance().SetCurrentEditorStatus( S_LevelEditor.EditorStatus.INTERACT );
					}
				}
				
				yield return StartCoroutine( WaitForFrame() );
			}
		}
		#endregion

		/** some special action when the brick lives the mouse */
		public virtual void OnChange_AIR_ACTIVE()
		{
			// Order: the origin button count drops and it starts TakeMore, the manager is told,
			// the brick is inserted as JUST_CREATED with stats, then its rotation is moved into
			// the tiles; the ghost stays visible only when the manager is in active pause.
			if( originButton )
			{
				originButton.brickQuantity--;

				originButton.UpdateText();

				StartCoroutine( originButton.TakeMore() );
			}
			
			brickManagerScript.OnInsertBrickToArray( this );
			
			InsertIntoActiveField( BrickStatus.JUST_CREATED, true );
			
			ConvertRotationToTranslate();

			p_pause = brickManagerScript.isActivePause;

			if(!p_pause)
				p_ghost.SetActive( false );
		}

		/** used in transform to drag bricks */
		private bool IsInPuzzleBrickArea()
		{
			bool isInArea = false;
			
			// Row 9 and above counts as the puzzle area, e.g. main index y 9 gives true and y 8
			// gives false.
			if( p_mainTileIndex.y >= 9 ) {
				isInArea = true;
			}

			return isInArea;
		}

		#region destroyment
		/** standar brick destruction, can be different in another bricks */
		public void DeleteImmediately()
		{
			// Coroutines stop first so the follow and fall loops cannot act on tiles that are
			// about to be destroyed; grid cells are cleared before the tiles go.
			StopAllCoroutines();
			
			brickManagerScript.DeleteBrickFromArray( p_brickTileList );
			
			// Iterating from the end keeps the remaining indices valid if a destroyed tile is
			// removed from the list.
			for( int i = p_brickTileList.Count - 1; i > -1; i-- )
			{
				p_brickTileList[ i ].DestroyTileNoEffects();
			}
			
			// The GameObject is removed one fixed timestep later rather than at once.
			Destroy( gameObject, Time.fixedDeltaTime );
		}

		/// <summary>
		/// Same sequence as DeleteImmediately, but each tile is destroyed with the effects for the
		/// given destroy type.
		/// </summary>
		public virtual void DestroyBrick( S_BrickTile.TileDestroyType howDestroyed )
		{
			StopAllCoroutines();

			brickManagerScript.DeleteBrickFromArray( p_brickTileList );

			for( int i = p_brickTileList.Count - 1; i > -1; i-- )
			{
				p_brickTileList[ i ].DestroyTile( howDestroyed );
			}

			Destroy( gameObject, Time.fixedDeltaTime );
		}

		public virtual void DeleteBrickFromArrayNoEffects()
		{
			DeleteImmediately();
		}
		
		/// <summary>
		/// Shows the focus overlay at the given intensity, then registers the brick with the
		/// manager as one to destroy.
		/// </summary>
		public virtual void SetBrickToDestroy(int intensity)
		{
			AddFocusMaterial();
			
			SetFocusMaterialIntensity(intensity);

			brickManagerScript.SetBrickToDestroy( this, p_thisTransform );
		}

		public virtual void RemoveAsABrickToDestroy()
		{
			ChangeMaterial_Normal();

			RemoveFocusMaterial();
		}

		private void OnDestroy()
		{
			// Runs for every removal path: the brick leaves the manager's active list, clears the
			// hand if it was the held brick, and takes its ghost with it.
			brickManagerScript.RemoveFromActiveBrickArray( this );

			if( brickManagerScript.IsBrickInHand() && brickManagerScript.BrickInHand.Equals( gameObject ) )
			{
				brickManagerScript.SetActualBrickToNull();
			}

			Destroy( p_ghost );
		}

		public void InstantiateDestroyParticle( Vector3 position, S_BrickTile.TileDestroyType howDestroyed )
		{
			// Acid destruction spawns no particle; any type not listed uses the normal destroy
			// particle.
			switch( howDestroyed )
			{
				case S_BrickTile.TileDestroyType.DESTROY:
					Instantiate( p_brickDestroyParticle, position, Quaternion.identity );
					break;

				case S_BrickTile.TileDestroyType.DESTROY_BY_ACID:
					
					break;

				case S_BrickTile.TileDestroyType.EXPLODE:
					Instantiate( p_brickExplodeParticle, position, Quaternion.identity );
					break;

				default:
					Instantiate( p_brickDestroyParticle, position, Quaternion.identity );
					break;
			}
		}

		public void InstantiateDestroySound( S_BrickTile.TileDestroyType howDestroyed )
		{
			switch( howDestroyed )
			{
			case S_BrickTile.TileDestroyType.DESTROY:
				AudioController.Play( p_brickDestroySoundId );
				break;
			case S_BrickTile.TileDestroyType.DESTROY_BY_ACID:
				AudioController.Play( p_brickDestroyInAcidSoundId );

				break;
				
			case S_BrickTile.TileDestroyType.EXPLODE:
				AudioController.Play( p_brickExplodeSoundId );
				break;
				
			default:
				AudioController.Play( p_brickDestroySoundId );
				break;
			}
		}

		#endregion


		/// <summary>
		/// For each tile not in liquid, checks the cell below: an out-of-bounds or static cell, or
		/// a tile of another brick, gets an impact particle half a unit below the tile, while an
		/// empty cell or a tile of this brick gets none.
		/// </summary>
		public void InstantiateAndSetBrickImpactParticle()
		{
			Vector2 arrayTarget = Vector3.zero;
			S_BrickTile brickTileTarget = null;

			//aray the down limit of the brickTile
			//I don't use the fact that, for example, a tile of the Z is always impacting a std tile, 
			//because it would be necesary to check the level of liquid, etc

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				 arrayTarget = brickTile.GetArrayIndex() - Vector2.up;

				S_ArrayElement element = null;

				if(!brickManagerScript.CheckIfLiquidElementOnIndex(brickTile.GetArrayIndex()))
				{
					//in the limit of the array
					if( brickManagerScript.CheckIfIndexOutOfBounds( arrayTarget ) 
						|| brickManagerScript.CheckIfIndexIsStaticElement( arrayTarget ) )
					{
						Instantiate( impactParticle, brickTile.GetWorldPosition() - Vector3.up /2.0f, Quaternion.identity );
					}
					else if( element = brickManagerScript.GetArrayIndex( arrayTarget ) )
					{
						brickTileTarget = element as S_BrickTile;
						
						//if brickTileTarget is mine, it will not be necesary to instantiate anithing
						if( brickTileTarget.GetBrick().Equals( this ) )
						{
							continue;
						}
						
						InstantiateBrickImpactParticleOnTilePosition( brickTile.GetWorldPosition() );
					}
				}
			}
		}

		public void InstantiateBrickImpactParticleOnTilePosition( Vector3 tilePosition )
		{
			Instantiate( impactParticle, tilePosition - new Vector3(0.0f,0.5f,0.0f), Quaternion.identity );
		}

		public virtual void CheckIfTilesInLiquid()
		{
			Vector2 index;

			foreach( S_BrickTile brickTile in p_brickTileList )
			{
				index = brickTile.GetArrayIndex();
		
				// Reads the liquid grid directly with the tile's index, so every tile must lie
				// inside the grid bounds.
				S_LiquidElement liquidFound = brickManagerScript.liquidElements[ (int) index.x, (int) index.y ];

				if(liquidFound != null)
				{
					// Acid starts the tile's acid coroutine only outside the editor; any other
					// liquid marks it IN_WATER, and no liquid resets it to NONE.
					if( liquidFound.elementType == S_ArrayElement.Type.ACID_ELEMENT )
					{
						if(!brickManagerScript.isEditor)
								StartCoroutine( brickTile.AcidUpdate() );

					}
					else
					{
						brickTile.SetLiquidStatus( S_BrickTile.InLiquid.IN_WATER );
					}
				}
				else
				{
					brickTile.SetLiquidStatus( S_BrickTile.InLiquid.NONE );
				}
			}
		}
		#region gets&sets
		public int GetRealRotationEnumIndex()
		{
			// Converts the angle to quarter turns, e.g. -180 gives -2 and -270 gives -3.
			return p_rotationEnums[ p_rotationIndex ] / 90;
		}

		public Transform GetBrickTransform()
		{
			return p_thisTransform;
		}

		public Quaternion GetRotation()
		{
			return Quaternion.Euler( 0, 0, p_rotationEnums[ p_rotationIndex ] );
		}
		//returns the default brickTile, which has offset 0,0
		public S_BrickTile GetMainTile()
		{
			return p_brickTileArray[ 0 ];
		}

		public Vector2 GetMainTileIndex()
		{
			return p_mainTileIndex;
		}
		
		/** retunrs the brick tile array index */
		public Vector2 GetBrickTileIndex( S_BrickTile tile )
		{
			// Main index plus the tile's offset, e.g. main (2,3) with offset (0,1) gives (2,4).
			return p_mainTileIndex + tile.GetTileOffset();
		}

		public Vector3 GetWorldPosition()
		{
			return p_thisTransform.position;
		}

		public void SetMainTileIndex( int index_X, int index_Y )
		{
			p_mainTileIndex.x = index_X;
			p_mainTileIndex.y = index_Y;
		}

		public void SetMainTileIndexWithVector( Vector2 index )
		{
			p_mainTileIndex = index;
		}

		public BrickStatus GetStatus()
		{
			return status;
		}

		public virtual void SetStatus( BrickStatus newStatus )
		{
			// Setting the same status again does nothing, so landing effects play once per change.
			if( newStatus == status )
				return;

			// Sound and impact particles play only when a falling brick lands as ACTIVE in a
			// loaded level.
			if( newStatus == BrickStatus.ACTIVE && status == BrickStatus.FALLING && brickManagerScript.GetLevelLoaded() )
			{
				AudioController.Play("BrickPutted");
				InstantiateAndSetBrickImpactParticle();
			}

			status = newStatus;

			// Liquid status is rechecked whenever the brick settles as ACTIVE or JUST_CREATED.
			if( status == BrickStatus.ACTIVE || status == BrickStatus.JUST_CREATED )
			{
				CheckIfTilesInLiquid();
			}
		}

		public virtual void SetCursorOnMouseOver(int intensity)
		{
			// Intensity 2 selects the ready cursor; any other value selects the idle cursor.
			if( intensity == 2 )
			{
				S_CursorManager.instance().ChangeCursor( S_CursorManager.CursorType.DESTROY_GAME_READY );
			}
			else
			{
				S_CursorManager.instance().ChangeCursor( S_CursorManager.CursorType.DESTROY_GAME_IDLE );
			}
		}
		
		public void SetBrickOriginButton( S_BrickButton button )
		{
			originButton = button;
		}

		public S_BrickButton GetBrickOriginButton()
		{
			return originButton;
		}

		public void SetPrefabIndex(int index)
		{
			prefabIndex = index;
		}

		public int GetPrefabIndex()
		{
			return prefabIndex;
		}
		
		public Material GetFocusMaterial()
		{
			return p_focusMaterial;
		}

		public S_Brick_Manager BrickManagerScript
		{
			get { return brickManagerScript; }
			set { brickManagerScript = value; }
		}
		
		public int BrickID
		{
			get { return brickID; }
			set { brickID = value; }
		}
		#endregion
		
		#endregion
	}
