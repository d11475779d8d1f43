/*
 * Runs the level editor's grid. It loads a level from XML into bricks, solid cells, water and acid
 * pools, stars, rats, destroy collectibles, a reel and a cheese. Mouse-driven coroutines add and
 * remove these objects, and the result is pushed back into S_MouseCraftEditor for saving. Start
 * either builds a blank 15-wide level or calls InitFromXmlString, which creates the objects it
 * finds before setting initiated and calling Init. Init is also the resize entry point: it stops
 * running coroutines, has InitArrays rebuild the element and liquid arrays at the new width while
 * keeping what still fits, and restarts gravity and the camera drag loop. Liquid pools share a
 * maximum row, computed by AssignStartYRecursive and used by the FillStep flood fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using System.Xml;

public class S_Brick_ManagerEditor : S_Brick_Manager 
{
	/// <summary>
	/// Set in Start from S_LevelEditor.instance(). The insertion coroutines poll its editor status
	/// to know when to stop, and InitArrays writes the level width into its size label.
	/// </summary>
	private S_LevelEditor levelEditorScript;
	
	/// <summary>
	/// GameObjects of the solid cells. CombineStaticElements merges their meshes, and InitArrays
	/// rebuilds this list on resize, destroying entries in dropped columns.
	/// </summary>
	private List<GameObject>staticElementsList = new List<GameObject>();
	
	[HideInInspector]
	public S_ReelEditor reelEditorScript;
	[HideInInspector]
	public S_CheeseEditor cheeseEditorScript;
	/// <summary>
	/// Collectibles are tracked in these lists rather than in p_arrayElements. Lookups by cell scan
	/// the lists, and saving reads positions from them.
	/// </summary>
	private List<S_StarEditor> starList = new List<S_StarEditor>();
	private List<S_RatEditor> ratList = new List<S_RatEditor>();
	private List<S_DestroyEditor> destroyList = new List<S_DestroyEditor>();
	
	/// <summary>
	/// Read from the second attribute of the level tag, or 1 when that attribute is absent.
	/// ClearAll also resets it to 1.
	/// </summary>
	private int labNumber = 1;
	
	/// <summary>
	/// Each of these holds the object just created by an insert and is set back to null when the
	/// insert ends.
	/// </summary>
	private S_StarEditor currentStarToInsert;
	private S_RatEditor currentRatToInsert;
	private S_DestroyEditor currentDestroyToInsert;
	
	/// <summary>
	/// Filled from the first attribute of the level tag on load. Saving sets Puzzle mode regardless
	/// of this value.
	/// </summary>
	private string gameMode = string.Empty;
	
	/// <summary>
	/// False until the first level has been built. InitArrays uses it to choose between starting
	/// empty lists and resizing the existing level, and Init uses it to decide whether to halt
	/// coroutines.
	/// </summary>
	private bool initiated = false;
	
	/// <summary>
	/// Width before the current resize. InitArrays uses it as the column bound when scanning the
	/// previous liquid array, and it takes the smaller of this and the new width to decide how many
	/// columns are copied.
	/// </summary>
	private int oldArrayWidth = 15;
	
	/// <summary>
	/// Cell indexes of the cheese and reel. Awake sets both to -666 on each axis, and MoveCheese
	/// and MoveReel keep them in step with the objects. They are saved only while the matching
	/// editor script exists.
	/// </summary>
	public Vector2 currentCheesePosition;
	public Vector2 currentReelPosition;
	
	public Camera cameraLayer2;
	public Camera dragCamera;
	
	[HideInInspector]
	public int currentMiceNumber;
	[HideInInspector]
	public int currentDestroyTimes;
	
	private int lastMouseXPosition;
	/// <summary>
	/// Zoom limits. minCamerasSize depends on the screen aspect ratio, and maxCameraSize is the
	/// size that frames the whole level width. sizeRatio places the current zoom between them, from
	/// 0 at the minimum to 1 at the maximum.
	/// </summary>
	private float minCamerasSize;
	private float maxCameraSize;
	private float cameraSizeDenominator;
	private float sizeRatio;
	/// <summary>
	/// Saved by ResetCameras so that ReturnCamerasToPreResetState can undo the reset.
	/// </summary>
	private float lastOrthoSize;
	/// <summary>
	/// Scales the horizontal pan limit in ProcessCameraInput.
	/// </summary>
	private float diffDelta = 8f;
	private Vector3 lastMainCameraPos = Vector3.zero;
	
	/// <summary>
	/// Registers this object as the shared S_Brick_Manager instance unless one already exists, in
	/// which case this GameObject is destroyed. Prefab loading and the initial cheese and reel
	/// positions run in both cases.
	/// </summary>
	protected override void Awake ()
	{
		if (S_Brick_Manager.Instance == null) 
		{
			S_Brick_Manager.Instance = this;   //assign static instance to this very object			
		}
		else //otherwise destroy the object
		{
			GameObject.Destroy(gameObject);
		}
		
		LoadPrefabsForCurrentWorld();
		
		currentCheesePosition = new Vector2(-666f,-666f);
		currentReelPosition = new Vector2(-666f,-666f);
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		// The grid and editor singletons must be fetched before Init, because InitArrays calls
		// gridScript.Init and writes to the editor's size label.
		gridScript = S_Grid.instance();
		levelEditorScript = S_LevelEditor.instance();
		
		// Runs before Init, since Init ends with ResetCameras and DragCoroutine, which work on the
		// cameras.
		InitAllCameras();
		
		if(S_LevelLoader.instance().creatingNewLevel)
		{
			// A new level starts 15 wide with arcade brick type 0 enabled, both in the editor
			// flags and in S_MouseCraftEditor. The creatingNewLevel flag is then cleared, so the
			// next Start takes the XML path.
			Init (15);
			
			//create the first basic puzzle brick
			levelEditorScript.brickTypesArcade[0] = true;
			//add the first arcade brick
			S_MouseCraftEditor.instance.AddArcadeBrickType(0);
			
			S_LevelLoader.instance().creatingNewLevel = false;
			
			levelEditorScript.ShowArcadePanel(false);
			
			levelEditorScript.modeToggle.SetToggleState("Puzzle");
		}
		else
		{
			// Both panels stay hidden while the level is built from XML, and the puzzle panel is
			// shown again afterwards.
			levelEditorScript.ShowPuzzlePanel(false);
			levelEditorScript.ShowArcadePanel(false);
			
			InitFromXmlString(S_LevelLoader.instance().currentLevelToLoadXmlString);
			
			levelEditorScript.ShowPuzzlePanel(true);
			levelEditorScript.modeToggle.SetToggleState("Puzzle");
		}
		
		// Runs on both paths after the puzzle brick list and arcade flags are filled, so the
		// editor's lists match the new or loaded level.
		levelEditorScript.ResetPuzzleBricksList(true);
		
		levelEditorScript.InitPuzzleList();
		levelEditorScript.InitToggles();
		
		Time.timeScale = 1f;
		
		// Brings every loaded destroy collectible to scale one with a zero duration.
		ShowDestroys(0f);
	}
	
	/// <summary>
	/// Values are read by attribute position, not by name, so attribute order in the XML matters. A
	/// malformed number or a missing width, destroyTimes or mice tag makes the load throw part way
	/// through. Objects are built in a fixed order: reel and cheese, collectibles, solid cells,
	/// liquids, pool heights, merged mesh, bricks, then brick lists.
	/// </summary>
	public void InitFromXmlString(string xmlData)
	{				
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xmlData);
		
		//find the lab number
		XmlNode labNumberNode = (doc.GetElementsByTagName("level"))[0];
		// The level tag carries the game mode first and an optional lab number second. With two
		// attributes labNumber comes from the second; with one it is 1.
		if (labNumberNode.Attributes.Count > 1)
		{
			labNumber = int.Parse(labNumberNode.Attributes[1].Value);
		}
		else
		{
			labNumber = 1;
		}
		
		StartCoroutine(levelEditorScript.SetLabNumberToggleBtn(labNumber));
		
		
		//find the width of the level
		XmlNode levelSize = (doc.GetElementsByTagName("width"))[0];
		// The width is read before the arrays are built, so they are sized for the loaded level.
		p_arrayWidth = int.Parse( levelSize.Attributes[0].Value);
		
		//find the destroy times
		XmlNode destroyTimes = (doc.GetElementsByTagName("destroyTimes"))[0];
		currentDestroyTimes = int.Parse( destroyTimes.Attributes[0].Value);
		
		//find the mice number
		XmlNode miceNumber = (doc.GetElementsByTagName("mice"))[0];
		currentMiceNumber = int.Parse( miceNumber.Attributes[0].Value);
		
		//find the gameMode -- NOT USED CURRENTLY
		gameMode = doc.GetElementsByTagName("level")[0].Attributes[0].Value;
		
		
		//++fundamental--reinit all arrays and lists
		InitArrays(false);
		
		//create the reel
		XmlNodeList reel = doc.GetElementsByTagName("reel");
		
		// The reel and cheese are optional, and only the first tag of each is used. Passing
		// loadedLevel true places each one directly at its index instead of attaching it to the
		// cursor.
		if (reel.Count > 0)
		{
			XmlNode reelNode = reel[0];
			currentReelPosition.x = float.Parse(reelNode.Attributes[0].Value);
			currentReelPosition.y = float.Parse(reelNode.Attributes[1].Value);
			InstantiateReel(currentReelPosition, true);
		}

		
		//create the cheese
		XmlNodeList cheese = doc.GetElementsByTagName("cheese");
		
		if (cheese.Count > 0)
		{
			XmlNode cheeseNode = cheese[0];
			currentCheesePosition.x = float.Parse(cheeseNode.Attributes[0].Value);
			currentCheesePosition.y = float.Parse(cheeseNode.Attributes[1].Value);
			InstantiateCheese(currentCheesePosition, true);
		}
		
		// Stars, rats and destroy collectibles go through the same Insert methods as mouse
		// placement. Destroys are read last, so if a star and a destroy collectible share a cell,
		// only the destroy collectible remains. Solid cells are loaded afterwards, so the
		// solid-cell check never blocks a collectible here.
		XmlNodeList starsNodes = doc.GetElementsByTagName("star");
		foreach(XmlNode node in starsNodes)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			InsertStar(arrayIndex);
		}
		
		XmlNodeList ratsNodes = doc.GetElementsByTagName("rat");
		foreach(XmlNode node in ratsNodes)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			InsertRat(arrayIndex);
		}
		
		XmlNodeList destroyNodes = doc.GetElementsByTagName("destroy");
		foreach(XmlNode node in destroyNodes)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			InsertDestroyCollectible(arrayIndex);
		}
		
		//create solid elements
		XmlNodeList solidNodesList = doc.GetElementsByTagName("solidElement");
		//create water elements
		XmlNodeList waterNodesList = doc.GetElementsByTagName("waterElement");
		//create acid elements
		XmlNodeList acidNodesList = doc.GetElementsByTagName("acidElement");
		
		// Solid cells are created before liquids and bricks. AddStaticElementFromFile also records
		// each one in S_MouseCraftEditor.
		foreach(XmlNode node in solidNodesList)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			AddStaticElementFromFile(arrayIndex);			
		}
		
		// Liquid cells are placed one at a time without flood filling. Their pool heights are
		// assigned afterwards.
		foreach(XmlNode node in waterNodesList)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			AddWaterElementFromFile(arrayIndex);			
		}
		
		foreach(XmlNode node in acidNodesList)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			AddAcidElementFromFile(arrayIndex);			
		}
		
		// Needs every liquid in place, because it groups connected liquid cells into pools and
		// gives each pool the row of its highest cell as maximum Y.
		AssignStartYRecursive();
		
		SetLiquidMeshes();
		
		// Merges the solid cells loaded above into the single static mesh.
		CombineStaticElements();
		
		//create all bricks
		XmlNodeList bricksList = doc.GetElementsByTagName("brick");
		// Brick attributes in order are x, y, shape number, type and rotation count. The prefab is
		// picked as shape plus seven times type.
		foreach (XmlNode node in bricksList)
		{
			Vector2 arrayIndex = Vector2.zero;
			arrayIndex.x = float.Parse(node.Attributes[0].Value);
			arrayIndex.y = float.Parse(node.Attributes[1].Value);
			int brickNumber = int.Parse(node.Attributes[2].Value);
			int brickType = int.Parse(node.Attributes[3].Value);
			int rotation = int.Parse(node.Attributes[4].Value);
			
			AddBrickFromFile(arrayIndex, brickNumber, brickType, rotation);			
		}
		
		//create arcade types
		XmlNodeList arcadeTypesList = doc.GetElementsByTagName("brickType");
		
		foreach (XmlNode node in arcadeTypesList)
		{
			int brickTypeInt = int.Parse(node.Attributes[0].Value);
			
			// Each listed arcade type is switched on both in the editor flags and in
			// S_MouseCraftEditor.
			levelEditorScript.brickTypesArcade[brickTypeInt] = true;
			S_MouseCraftEditor.instance.AddArcadeBrickType(brickTypeInt);
		}
		
		
		//create puzzle bricks
		XmlNodeList puzzleBricksList = doc.GetElementsByTagName("puzzleBrick");
		
		foreach (XmlNode node in puzzleBricksList)
		{
			int shape = int.Parse(node.Attributes[0].Value);
			int type = int.Parse(node.Attributes[1].Value);
			int quantity = int.Parse(node.Attributes[2].Value);
			
			// Each puzzle entry holds shape, type and quantity. The integer type is cast straight
			// to S_Brick.BrickType.
			levelEditorScript.bricksPuzzle.Add ( new PUZZLEBRICK_INFO(shape, (S_Brick.BrickType)type, quantity) );
		}
		
		// Setting initiated before Init makes Init take its resize path with the loaded width as
		// both the old and new width. InitArrays then keeps and re-initialises everything built
		// above instead of starting empty lists.
		initiated = true;
		Init (p_arrayWidth);
	}
	
	/// <summary>
	/// Sets the level width and rebuilds the arrays. On the first call it only records the width.
	/// On later calls it halts the coroutines of active bricks and of this manager, and keeps the
	/// previous width in oldArrayWidth so InitArrays can carry elements across. Gravity and the
	/// drag loop are restarted at the end of every call.
	/// </summary>
	public void Init(int newArrayWidth = 15)
	{
		if (!initiated)
		{
			oldArrayWidth = newArrayWidth;
		}
		else
		{
			// Brick coroutines are stopped before their cells are cleared and the bricks
			// reinserted.
			foreach (S_Brick activeBrick in p_activeBrickArray) 
			{
				activeBrick.StopAllCoroutines();
			}
			
			// Must be read before p_arrayWidth is overwritten below.
			oldArrayWidth = p_arrayWidth;
			
			checkingGravity = false;
			// Stops every coroutine started on this component, including any running insertion
			// loop, Update_GlobalFall and DragCoroutine. The last two are started again at the end
			// of Init.
			StopAllCoroutines();
		}
		
		p_arrayWidth = newArrayWidth;
		// The mice count comes from S_MouseCraftEditor and replaces any value read from XML.
		currentMiceNumber = S_MouseCraftEditor.instance.GetNumberOfMice();
		
		InitArrays(false);
			
		S_Grid.instance().SetGridVisible(true);
		
		if(!initiated)
		{
			initiated = true;
		}
		
		// Started again on every call, since later calls stop it in the branch above.
		StartCoroutine(Update_GlobalFall());
		
		ResetCameras();
		
		StartCoroutine(DragCoroutine());
	}
	
	#region "ARRAY FUNCTIONS"
	
	/// <summary>
	/// Rebuilds p_arrayElements and liquidElements for p_arrayWidth columns. With initiated false
	/// it only starts empty lists. With initiated true it carries over what still fits: bricks
	/// fully inside the grid stay, cell objects in the first min(old, new) columns are
	/// re-initialised at their index, and out-of-bounds collectibles are removed while the rest are
	/// repositioned. Solid cells in dropped columns are destroyed.
	/// </summary>
	protected override void InitArrays(bool repeat)
	{		
		//----FIRST INIT AND BASIC CALCULATIONS
		gridScript.Init(this);
		
		// Example: width 15 gives a half width of 7.5, so with the grid at x 0 gridHalfXpos is
		// -7.5. The half height is fixed at 5.
		arrayHalfWidth = (float)(p_arrayWidth)/2;
		arrayHalfHeight = 5f;
		
		gridHalfXpos = gridScript.GetTransform().position.x - arrayHalfWidth;
		gridHalfYpos = gridScript.GetTransform().position.y - arrayHalfHeight;
		
		//show the size of the level
		levelEditorScript.levelSizeTexMesh.text = p_arrayWidth.ToString();
		
		//resize the array
		S_ArrayElement[,] oldArrayElements = p_arrayElements;
		// The old array stays in oldArrayElements for the copy step below. The new one starts
		// empty and is refilled by brick reinsertion and by that copy.
		p_arrayElements = new S_ArrayElement[p_arrayWidth,p_arrayHeight]; 
		
		for(int i = 0; i < p_arrayWidth; i++)
		{
			for(int j = 0; j < p_arrayHeight; j++)
			{
				p_arrayElements[i,j] = null;
			}
		}
		
		//for the water elements
		
		S_LiquidElement[,] oldLiquidElements = liquidElements;

		// Old liquids are scanned across oldArrayWidth columns, the width of the old array. Those
		// CheckIfIndexOutOfBounds reports outside the new size are destroyed, and the rest are
		// copied across further down.
		if (liquidElements != null)
		{
			for(int i = 0; i < oldArrayWidth; i++)
			{
				for(int j = 0; j < p_arrayHeight; j++)
				{
					if (liquidElements[i,j] != null)
					{
						if (CheckIfIndexOutOfBounds(new Vector2(i,j)))
						{
							Destroy ( liquidElements[i,j].gameObject );
						}
					}
				}
			}
		}
		liquidElements = new S_LiquidElement[p_arrayWidth,p_arrayHeight];
		for(int i = 0; i < p_arrayWidth; i++)
		{
			for(int j = 0; j < p_arrayHeight; j++)
			{
				if (liquidElements[i,j])
				{	
					liquidElements[i,j] = null;
				}
			}
		}
		

		if (initiated)
		{
			//----INIT THE LEVEL WITH THE GIVEN SIZE AND REPOSITION STATIC ELEMENTS
			List<GameObject> staticElementRemains = new List<GameObject>();
			// The old list becomes the set of leftovers. Entries moved into the new list below are
			// kept, and whatever is still left at the end is destroyed.
			staticElementRemains = staticElementsList;
			staticElementsList = new List<GameObject>();
			
			// Both mesh lists start empty, so the rebuild below does not mix in meshes from the
			// previous layout.
			p_staticElementMeshes = new List<CombineInstance>();
			p_liquidFrameElementMeshes = new List<CombineInstance>();
			
			//find minimal width
			int minWidth = Mathf.Min(p_arrayWidth,oldArrayWidth);
			
			List<S_StarEditor> remainingStars = new List<S_StarEditor>(starList);
			List<S_RatEditor> remainingRats = new List<S_RatEditor>(ratList);
			
			// save bricks before deleting
			List<S_Brick> remainingBricks = new List<S_Brick>(p_activeBrickArray);
			List<S_DestroyEditor> remainingDestroys = new List<S_DestroyEditor>(destroyList);
			
			///delete all bricks whose tiles are not fully in the array
			for (int i = (p_activeBrickArray.Count - 1); i > -1; i--) 
			{				
				// A brick partly outside the new width is destroyed. A brick that fits has its
				// tiles cleared with DeleteBrickFromArray so it can be inserted again. Walking the
				// list backwards keeps indexes valid if DestroyBrick takes the brick out of
				// p_activeBrickArray.
				if ( CheckIfBrickOutOfBounds(p_activeBrickArray[i]) )
				{
					remainingBricks.Remove(p_activeBrickArray[i]);
					p_activeBrickArray[i].DestroyBrick(S_BrickTile.TileDestroyType.DESTROY);
				}
				else
				{				
					//delete brick from p_array
					DeleteBrickFromArray(p_activeBrickArray[i].p_brickTileList);
				}
			}
			
			//delete all stars whose index is not in the array
			
			for (int i = (starList.Count - 1); i > -1; i--) 
			{
				S_StarEditor star = starList[i];
				// RemoveStar deletes from starList, hence the backward loop. A kept star is placed
				// again at the world position CalculateBrickPosition gives for its unchanged index
				// under the new width.
				if ( CheckIfIndexOutOfBounds(star.arrayIndex) )
				{
					//delete because it is too far
					RemoveStar(star);
				}
				else
				{				
					//just reposition
					star.transform.position = CalculateBrickPosition(star.arrayIndex, star.transform);
				}
			}
			
			//delete all rats whose index is not in the array
			
			for (int i = (ratList.Count - 1); i > -1; i--) 
			{
				S_RatEditor rat = ratList[i];
				// Same rule for rats: drop those outside the new bounds and reposition the rest.
				if ( CheckIfIndexOutOfBounds(rat.arrayIndex) )
				{
					//delete because it is too far
					RemoveRat(rat);
				}
				else
				{				
					//just reposition
					rat.transform.position = CalculateBrickPosition(rat.arrayIndex, rat.transform);
				}
			}
			
			//delete all destroys whose index is not in the array
			
			for (int i = (destroyList.Count - 1); i > -1; i--) 
			{
				S_DestroyEditor destroy = destroyList[i];
				// Same rule for destroy collectibles.
				if ( CheckIfIndexOutOfBounds(destroy.arrayIndex) )
				{
					//delete because it is too far
					RemoveDestroy(destroy);
				}
				else
				{				
					//just reposition
					destroy.transform.position = CalculateBrickPosition(destroy.arrayIndex, destroy.transform);
				}
			}
			
			///clear and reset bricks and recreate p_array
			p_activeBrickArray.Clear();
			// The kept bricks are put back through InsertIntoActiveField with ACTIVE status, which
			// refills the fresh list and array.
			p_activeBrickArray = new List<S_Brick>();
			
			for (int i = 0; i < remainingBricks.Count; i++) 
			{
				remainingBricks[i].InsertIntoActiveField(S_Brick.BrickStatus.ACTIVE, false);
			}
			
			remainingBricks.Clear();
			
			//FILL THE ARRAYS THAT CAN BE REFILLED
			for(int i = 0; i < minWidth; i++)
			{
				// Only the first minWidth columns are copied. Example: shrinking from 20 to 15
				// copies columns 0 to 14; growing from 15 to 20 copies columns 0 to 14 and leaves
				// 15 to 19 empty.
				for(int j = 0; j < p_arrayHeight; j++)
				{
					if (oldArrayElements[i,j] != null)
					{
						GameObject newObject = oldArrayElements[i,j].gameObject;
						// A solid cell found among the leftovers moves to the new list, is
						// re-initialised at its index and has its mesh set. Brick tiles are
						// skipped because their bricks were reinserted above, and other cell types
						// are only re-initialised.
						if (staticElementRemains.Contains(newObject))
						{
							//use same array element
							staticElementRemains.Remove(newObject);
							
							//init
							newObject.SendMessage("Init",new Vector2(i,j));

							staticElementsList.Add(newObject);
							//SetMesh
							newObject.SendMessage("SetMesh", true);
							
						}
						else if (oldArrayElements[i,j].elementType != S_ArrayElement.Type.BRICK_TILE)
						{
							newObject.SendMessage("Init",new Vector2(i,j));
						}

					}
					
					// Liquids are carried across unchanged. Those in dropped columns were already
					// destroyed above.
					liquidElements[i,j] = oldLiquidElements[i,j];
					//create and place new WATER Element
					if (liquidElements[i,j] != null)
					{
						
						liquidElements[i,j].Init(new Vector2(i,j));

					}
							
				}
			}
			
			// Merges the solid cells kept by the copy into the static mesh.
			CombineStaticElements();
			
			// Solid cells never moved into the new list lay in dropped columns and are destroyed
			// now.
			for (int i = staticElementRemains.Count - 1; i > -1; i--) 
			{
				Destroy(staticElementRemains[i]);
			}
			
			
			///**// CHEESE REPOSITION
			if (cheeseEditorScript != null)
			{
				// The cheese is kept only if its x is below width minus one, the same limit
				// MoveCheese uses; otherwise its index is reset and its object destroyed. Example:
				// at width 15, x 13 is kept and x 14 is removed.
				if(currentCheesePosition.x < p_arrayWidth-1)
				{
					cheeseEditorScript.MoveToIndex(currentCheesePosition);
				}
				else
				{
					cheeseEditorScript.ResetIndex();
					cheeseEditorScript.DestroyMovableObject();
				}
			}
			
			///**// REEL REPOSITION			
			if (reelEditorScript != null)
			{
				// Same width rule for the reel.
				if(currentReelPosition.x < p_arrayWidth-1)
				{
					reelEditorScript.MoveToIndex(currentReelPosition);
				}
				else
				{
					reelEditorScript.ResetIndex();
					reelEditorScript.DestroyMovableObject();
				}
			}	
			
			// Lets kept pools spread into neighbouring free cells up to their maximum row, then
			// rebuilds the liquid meshes.
			RefillWithLiquid();	
			SetLiquidMeshes();
		}
		else
		{
			// First build: empty lists that loaded or new objects add themselves to afterwards.
			staticElementsList = new List<GameObject>();
			p_staticElementMeshes = new List<CombineInstance>();
			p_liquidFrameElementMeshes = new List<CombineInstance>();
			p_activeBrickArray = new List<S_Brick>();
		}

	}
	
	/// <summary>
	/// If no reel exists yet, one is created. A mouse-placed reel is flagged to be picked up at
	/// start, while a loaded one is moved to arrayIndex, which is the only case that reads
	/// arrayIndex. If a reel already exists and the editor is not in MOVE status, the camera jumps
	/// to the reel and it is picked up with the cursor locked around the call. In MOVE status the
	/// editor just switches to INTERACT.
	/// </summary>
	public void InstantiateReel(Vector2 arrayIndex, bool loadedLevel = false)
	{
		if (reelEditorScript == null)
		{
			GameObject newReelInstance = Instantiate(reelPrefab) as GameObject;
			reelEditorScript = newReelInstance.GetComponent<S_ReelEditor>();
			
			if(!loadedLevel)
			{
				reelEditorScript.SetPickUpAtStartFlag(true);
			}
			else
			{
				reelEditorScript.SetPickUpAtStartFlag(false);
				reelEditorScript.MoveToIndex(arrayIndex);
			}
		}
		else
		{
			if (levelEditorScript.currentEditorStatus != S_LevelEditor.EditorStatus.MOVE)
			{
				SnapCameraToIndex(currentReelPosition);
				Screen.lockCursor = true;
				reelEditorScript.PickUp();
				Screen.lockCursor = false;
			}
			else
			{
				levelEditorScript.SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
			}
		}
	}
	
	/// <summary>
	/// Same flow as InstantiateReel, applied to the cheese.
	/// </summary>
	public void InstantiateCheese(Vector2 arrayIndex, bool loadedLevel = false)
	{		
		if (cheeseEditorScript == null)
		{
			GameObject newCheeseInstance = Instantiate(cheesePrefab) as GameObject;
			cheeseEditorScript = newCheeseInstance.GetComponent<S_CheeseEditor>();
			
			if (!loadedLevel)
			{
				cheeseEditorScript.SetPickUpAtStartFlag(true);
			}
			else
			{
				cheeseEditorScript.SetPickUpAtStartFlag(false);
				cheeseEditorScript.MoveToIndex(arrayIndex);
			}
		}
		else
		{
			if (levelEditorScript.currentEditorStatus != S_LevelEditor.EditorStatus.MOVE)
			{
				SnapCameraToIndex(currentCheesePosition);
				Screen.lockCursor = true;
				cheeseEditorScript.PickUp();
				Screen.lockCursor = false;
			}
			else
			{
				levelEditorScript.SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
			}
		}
	}
	
	/// <summary>
	/// Moves by moveVector only if the target stays on the grid with x below width minus one;
	/// otherwise nothing happens. Example: at width 15 with the reel at x 13, a move of (1,0) gives
	/// 14 and is rejected. The stored position and the object move together so they stay in step.
	/// </summary>
	public void MoveReel(Vector2 moveVector)
	{
		Vector2 tempArrayIndex = currentReelPosition + moveVector;
		if (tempArrayIndex.x < (p_arrayWidth-1) && tempArrayIndex.x >= 0 && tempArrayIndex.y < p_arrayHeight && tempArrayIndex.y >= 0)
		{
			currentReelPosition += moveVector;
			reelEditorScript.Move(moveVector);	
		}
	}
	
	/// <summary>
	/// Same bounds rule as MoveReel, for the cheese.
	/// </summary>
	public void MoveCheese(Vector2 moveVector)
	{
		Vector2 tempArrayIndex = currentCheesePosition + moveVector;
		if (tempArrayIndex.x < (p_arrayWidth-1) && tempArrayIndex.x >= 0 && tempArrayIndex.y < p_arrayHeight && tempArrayIndex.y >= 0)
		{
			currentCheesePosition += moveVector;
			cheeseEditorScript.Move(moveVector);	
		}
	}
	
	#endregion
	
	#region "EDIT LEVEL FUNCTIONS"
	
	/// <summary>
	/// Each Start...Coroutine method launches a loop that ends by itself once the editor leaves the
	/// matching status.
	/// </summary>
	public void StartInsertStaticElementsCoroutine()
	{
		StartCoroutine(InsertStaticElements());
	}
	
	/// <summary>
	/// Each frame converts the mouse position to a world point through the brick camera. While
	/// interaction is allowed and the left button is held away from the GUI, the cell under the
	/// cursor is filled, so dragging paints solid cells. On release, the liquid and merged static
	/// meshes are rebuilt once instead of on every painted frame.
	/// </summary>
	private IEnumerator InsertStaticElements()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.BUILD_STATIC)
		{
			// airZ is used as the depth for ScreenToWorldPoint, and z is then forced back to airZ
			// so the point lies on the air plane.
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButton(0))
				{					
					if (!levelEditorScript.IsCursorOnGUI())
					{
						AddStaticElement(newPosition);
					}	
				}
				else if(Input.GetMouseButtonUp(0))
				{
					SetLiquidMeshes();
					CombineStaticElements();
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Creates a solid cell during load without clearing anything already in the cell, and records
	/// it in S_MouseCraftEditor. Out-of-range indexes are ignored. The merged mesh is built later
	/// by InitFromXmlString.
	/// </summary>
	private void AddStaticElementFromFile(Vector2 arrayIndex)
	{
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			GameObject newStaticElement = Instantiate(solidElementPrefab) as GameObject;
			
			newStaticElement.SendMessage("Init",arrayIndex);
			
			
			staticElementsList.Add(newStaticElement);
			
			// RequireReceiver makes Unity report an error if the prefab has no SetMesh handler.
			newStaticElement.SendMessage("SetMesh",false,SendMessageOptions.RequireReceiver);
			
			S_MouseCraftEditor.instance.InsertSolidElementAtPosition((int)arrayIndex.x, (int)arrayIndex.y);
		}
	}
	
	public void StartInsertWaterElementsCoroutine()
	{
		StartCoroutine(InsertWaterElements());
	}
	
	/// <summary>
	/// Same paint loop as for solid cells, but each held frame flood fills water from the cell
	/// under the cursor. Only the liquid meshes are rebuilt on release.
	/// </summary>
	private IEnumerator InsertWaterElements()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.BUILD_WATER)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButton(0))
				{					
					if (!levelEditorScript.IsCursorOnGUI())
					{
						InsertLiquid(newPosition, S_ArrayElement.Type.WATER_ELEMENT);
					}	
				}
				else if(Input.GetMouseButtonUp(0))
				{
					SetLiquidMeshes();
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Creates one water cell at its saved index without flood filling. The pool height comes later
	/// from AssignStartYRecursive.
	/// </summary>
	private void AddWaterElementFromFile(Vector2 arrayIndex)
	{
		GameObject newWaterElement = Instantiate(waterElementPrefab) as GameObject;
		
		newWaterElement.SendMessage("Init",arrayIndex);
		
		S_MouseCraftEditor.instance.InsertWaterElementAtPosition((int)arrayIndex.x, (int)arrayIndex.y);
	}
	
	public void StartInsertAcidElementsCoroutine()
	{
		StartCoroutine(InsertAcidElements());
	}
	
	/// <summary>
	/// Acid counterpart of InsertWaterElements, using the same flood fill with ACID_ELEMENT.
	/// </summary>
	private IEnumerator InsertAcidElements()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.BUILD_ACID)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButton(0))
				{	
					if (!levelEditorScript.IsCursorOnGUI())
					{
						InsertLiquid(newPosition, S_ArrayElement.Type.ACID_ELEMENT);
					}	
				}
				else if(Input.GetMouseButtonUp(0))
				{
					SetLiquidMeshes();
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	private void AddAcidElementFromFile(Vector2 arrayIndex)
	{
		GameObject newAcidElement = Instantiate(acidElementPrefab) as GameObject;
		
		newAcidElement.SendMessage("Init",arrayIndex);
		
		S_MouseCraftEditor.instance.InsertAcidElementAtPosition((int)arrayIndex.x, (int)arrayIndex.y);
	}
	
	public void StartInsertStarsCoroutine()
	{
		StartCoroutine(InsertStars());
	}
	
	public void StartInsertRatsCoroutine()
	{
		StartCoroutine(InsertRats());
	}
	
	/// <summary>
	/// Unlike the paint loops, this reacts to GetMouseButtonDown, so each click places at most one
	/// star.
	/// </summary>
	private IEnumerator InsertStars()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.INSERT_STAR)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (!levelEditorScript.IsCursorOnGUI())
					{
						InsertStar(CalculateIndex(newPosition));
					}
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	private IEnumerator InsertRats()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.INSERT_RAT)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (!levelEditorScript.IsCursorOnGUI())
					{
						InsertRat(CalculateIndex(newPosition));
					}
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Places a star unless the index is off the grid, the cell holds a solid element, or a star is
	/// already there. A destroy collectible in the same cell is removed first, so the two never
	/// share a cell. Rats, liquids and brick tiles do not block a star.
	/// </summary>
	private void InsertStar(Vector2 arrayIndex)
	{
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			//return if we try to insert here a static element
			S_ArrayElement arrayElement = GetArrayIndex(arrayIndex);
			if (arrayElement != null)
			{
				if (arrayElement.elementType == S_ArrayElement.Type.STATIC_ELEMENT)
				{
					return;
				}
			}
			
			//return if a star is here already
			if (GetStarFromIndex(arrayIndex) != null)
			{
				return;
			}
			
			foreach(S_DestroyEditor destroyToCheck in destroyList)
			{
				// The loop breaks right after RemoveDestroy, because continuing a foreach over
				// destroyList after removing from it would throw.
				if (destroyToCheck.arrayIndex == arrayIndex)
				{
					//delete because a destroy collectible is here
					RemoveDestroy(destroyToCheck);
					break;
				}
			}
			
			GameObject newStar = Instantiate(starPrefab) as GameObject;
			currentStarToInsert = newStar.GetComponent<S_StarEditor>();
			
			SetPositionWithIndex(arrayIndex, currentStarToInsert.transform);
			
			currentStarToInsert.arrayIndex = arrayIndex;
			
			starList.Add(currentStarToInsert);
			currentStarToInsert = null;
		}
	}
	
	
	/// <summary>
	/// Same checks as InsertStar, except that only solid cells and an existing rat block placement.
	/// A rat can share a cell with a star or a destroy collectible.
	/// </summary>
	private void InsertRat(Vector2 arrayIndex)
	{
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			//return if we try to insert here a static element
			S_ArrayElement arrayElement = GetArrayIndex(arrayIndex);
			if (arrayElement != null)
			{
				if (arrayElement.elementType == S_ArrayElement.Type.STATIC_ELEMENT)
				{
					return;
				}
			}
			
			//return if a rat is here already
			if (GetRatFromIndex(arrayIndex) != null)
			{
				return;
			}
			
			GameObject newRat = Instantiate(ratPrefab) as GameObject;
			currentRatToInsert = newRat.GetComponent<S_RatEditor>();
			
			SetPositionWithIndex(arrayIndex, currentRatToInsert.transform);
			
			currentRatToInsert.arrayIndex = arrayIndex;
			
			ratList.Add(currentRatToInsert);
			currentRatToInsert = null;
		}
	}
	
	
	public void StartInsertDestroysCoroutine()
	{
		StartCoroutine(InsertDestroyCollectibles());
	}
	
	private IEnumerator InsertDestroyCollectibles()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.INSERT_DESTROYS)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;
			
			if (S_LevelEditor.instance().CanInteract())
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (!levelEditorScript.IsCursorOnGUI())
					{
						InsertDestroyCollectible(CalculateIndex(newPosition));
					}
				}
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Mirror of InsertStar: a star in the cell is removed first, so the cell ends up holding the
	/// destroy collectible.
	/// </summary>
	private void InsertDestroyCollectible(Vector2 arrayIndex)
	{
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			//return if we try to insert here a static element
			S_ArrayElement arrayElement = GetArrayIndex(arrayIndex);
			if (arrayElement != null)
			{
				if (arrayElement.elementType == S_ArrayElement.Type.STATIC_ELEMENT)
				{
					return;
				}
			}
			
			//return if a destroy collectible is here already
			if (GetDestroyFromIndex(arrayIndex) != null)
			{
				return;
			}
			
			foreach(S_StarEditor star in starList)
			{
				if (star.arrayIndex == arrayIndex)
				{
					//delete because a star is here
					RemoveStar(star);
					// Breaks at once for the same reason as in InsertStar, since starList was just
					// changed.
					break;
				}
			}
			
			GameObject newDestroy = Instantiate(destroyCollectiblePrefab) as GameObject;
			currentDestroyToInsert = newDestroy.GetComponent<S_DestroyEditor>();
			
			SetPositionWithIndex(arrayIndex, currentDestroyToInsert.transform);
			
			currentDestroyToInsert.arrayIndex = arrayIndex;
			
			destroyList.Add(currentDestroyToInsert);
			currentDestroyToInsert = null;
		}
	}
	
	
	/// <summary>
	/// Completes any running tween with the scaleDestroys id so that tweens do not stack, then
	/// scales every destroy collectible to (1,1,1) over the given number of seconds.
	/// </summary>
	public void ShowDestroys(float time)
	{
		Vector3 maxScale = Vector3.one;
		
		HOTween.Complete("scaleDestroys");
		
		foreach(S_DestroyEditor destroyToShow in destroyList)
		{
			HOTween.To(destroyToShow.transform, time, new TweenParms().Prop( "localScale" ,  maxScale).Id ("scaleDestroys"));
		}
	} 
	
	/// <summary>
	/// Tells S_MouseCraftEditor to drop the entry at the star's integer coordinates, removes the
	/// star from starList and destroys its object. RemoveRat and RemoveDestroy follow the same
	/// steps.
	/// </summary>
	public void RemoveStar(S_StarEditor star)
	{
		Vector2 arrayIndex = star.arrayIndex;
		S_MouseCraftEditor.instance.RemoveElementFromList((int)arrayIndex.x, (int)arrayIndex.y);
		starList.Remove(star);
		Destroy (star.gameObject);
	}
	
	public void RemoveRat(S_RatEditor rat)
	{
		Vector2 arrayIndex = rat.arrayIndex;
		S_MouseCraftEditor.instance.RemoveElementFromList((int)arrayIndex.x, (int)arrayIndex.y);
		ratList.Remove(rat);
		Destroy (rat.gameObject);
	}
	
	public void RemoveDestroy(S_DestroyEditor destroy)
	{
		Vector2 arrayIndex = destroy.arrayIndex;
		S_MouseCraftEditor.instance.RemoveElementFromList((int)arrayIndex.x, (int)arrayIndex.y);
		destroyList.Remove(destroy);
		Destroy (destroy.gameObject);
	}
	
	/// <summary>
	/// Asks every liquid cell within the current width to rebuild its mesh.
	/// </summary>
	public void SetLiquidMeshes()
	{
		for (int i = 0; i < p_arrayWidth; i++) 
		{
			for (int j = 0; j < p_arrayHeight; j++) 
			{
				if (liquidElements[i,j] != null)
				{
					liquidElements[i,j].SetMesh(true);
				}
			}
		}
	}
	
	public void StartDestroyArrayElementsCoroutine()
	{
		StartCoroutine(DestroyArrayElement());
	}
	
	/// <summary>
	/// While in DESTROY_MODE with the left button held, removes one thing per frame from the cell
	/// under the cursor and remerges the static mesh. Every frame, held or not, liquids spread
	/// again and their meshes are rebuilt. A pool can therefore flow into a cell freed of its solid
	/// element if that cell lies at or below the pool's maximum row.
	/// </summary>
	private IEnumerator DestroyArrayElement()
	{
		Vector3 mousePos;
		Vector3 newPosition;
		
		while (levelEditorScript.GetCurrentEditorStatus() == S_LevelEditor.EditorStatus.DESTROY_MODE)
		{
			mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, S_GlobalVariables.instance().airZ);
			
			newPosition = p_brickCamera.ScreenToWorldPoint(mousePos);
			
			newPosition.z = S_GlobalVariables.instance().airZ;

			if (Input.GetMouseButton(0))
			{	
				RemoveFromArray(newPosition);
				CombineStaticElements();
			}
			RefillWithLiquid();
			SetLiquidMeshes();
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Turns the cell under the cursor into a solid cell. Cells that are already solid are skipped.
	/// A brick covering the cell is destroyed whole, not just one tile, and any liquid, star,
	/// destroy collectible or rat there is removed before the solid element is created. Nothing is
	/// sent to S_MouseCraftEditor here; SendAllSolidElementsToXml collects solid cells from the
	/// array when saving.
	/// </summary>
	private void AddStaticElement(Vector3 mousePosInWorld)
	{
		Vector2 arrayIndex = CalculateIndex (mousePosInWorld);
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			
			S_ArrayElement currentArrayElementToDelete = p_arrayElements[(int)arrayIndex.x, (int)arrayIndex.y];
			
			if(p_arrayElements[(int)arrayIndex.x, (int)arrayIndex.y] != null)
			{
				if(p_arrayElements[(int)arrayIndex.x, (int)arrayIndex.y].elementType == S_ArrayElement.Type.STATIC_ELEMENT)
				{
					return;
				}
			}
			
			//delete everything which is there already
			if (currentArrayElementToDelete != null)
			{
				if (currentArrayElementToDelete.elementType == S_ArrayElement.Type.BRICK_TILE)
				{
					(currentArrayElementToDelete as S_BrickTile).GetBrick().DestroyBrick(S_BrickTile.TileDestroyType.DESTROY);
				}
			}
			
			if (liquidElements[(int)arrayIndex.x, (int)arrayIndex.y])
			{
				liquidElements[(int)arrayIndex.x, (int)arrayIndex.y].RemoveFromArray();
			}
			S_StarEditor currentStar = GetStarFromIndex(arrayIndex);
			if (currentStar)
			{
				RemoveStar(currentStar);
			}
			
			S_DestroyEditor currentDestroy = GetDestroyFromIndex(arrayIndex);
			if (currentDestroy)
			{
				RemoveDestroy(currentDestroy);
			}
			
			S_RatEditor currentRat = GetRatFromIndex(arrayIndex);
			if (currentRat)
			{
				RemoveRat(currentRat);
			}
			
			//create and place new solid Element
			GameObject newStaticElement = Instantiate(solidElementPrefab) as GameObject;
			
			newStaticElement.SendMessage("Init",arrayIndex);
			
			
			staticElementsList.Add(newStaticElement);
			
			newStaticElement.SendMessage("SetMesh",false, SendMessageOptions.RequireReceiver);
		}
		else
		{
			return;
		}
	}
	
	/// <summary>
	/// Removes at most one thing per call, in this order of priority: the array element (a solid
	/// cell or a whole brick), then a star, a destroy collectible, a rat, and finally the whole
	/// liquid pool. Example: a cell with a star over water loses the star on one frame and the
	/// entire connected pool on a later frame while the button stays held.
	/// </summary>
	public void RemoveFromArray(Vector3 mousePosInWorld)
	{
		Vector2 arrayIndex = CalculateIndex (mousePosInWorld);
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			S_StarEditor currentStar = GetStarFromIndex(arrayIndex);
			S_DestroyEditor currentDestroy = GetDestroyFromIndex(arrayIndex);
			S_RatEditor currentRat = GetRatFromIndex(arrayIndex);
			S_ArrayElement currentArrayElementToDelete = p_arrayElements[(int)arrayIndex.x, (int)arrayIndex.y];
			S_LiquidElement currentLiquidElementToDelete = liquidElements[(int)arrayIndex.x, (int)arrayIndex.y];
			
			//delete everything which is there already
			
			if (currentArrayElementToDelete)
			{
				RemoveFromArrayOnIndex(arrayIndex);
			}
			else
			if (currentStar)
			{
				RemoveStar (currentStar);
			}
			else
			if (currentDestroy)
			{
				RemoveDestroy (currentDestroy);
			}
			else
			if (currentRat)
			{
				RemoveRat (currentRat);
			}
			else if(currentLiquidElementToDelete)
			{
				RemoveLiquidPool (liquidElements[(int)arrayIndex.x, (int)arrayIndex.y]);
			}
		}
		else
		{
			return;
		}
	}
	
	/// <summary>
	/// The clicked row becomes the pool's maximum Y, so the fill spreads sideways and downwards but
	/// never above the click. Example: clicking row 3 fills the connected non-solid cells in rows 0
	/// to 3.
	/// </summary>
	private void InsertLiquid(Vector3 mousePosInWorld, S_ArrayElement.Type liquidType)
	{
		Vector2 arrayIndex = CalculateIndex (mousePosInWorld);
		if (arrayIndex.x > -1 && arrayIndex.y > -1 && arrayIndex.y < GetArrayHeight() && arrayIndex.x < GetArrayWidth())
		{
			FillStep (arrayIndex, (int)arrayIndex.y, liquidType);
			
		}
	}
	
	/// <summary>
	/// Every existing liquid cell pushes its type into its four neighbours, up to that cell's own
	/// maximum row. The loop reads liquidElements live, so cells created during the scan are
	/// visited by later iterations.
	/// </summary>
	public void RefillWithLiquid()
	{
		for (int i = 0; i < p_arrayWidth; i++) 
		{
			for (int j = 0; j < p_arrayHeight; j++) 
			{
				if (liquidElements[i,j] != null)
				{
					Vector2 index = new Vector2(i,j);
					int maxY = liquidElements[i,j].GetMaxY();
					
					FillStep (index - Vector2.right, maxY, liquidElements[i,j].elementType);
					FillStep (index + Vector2.right, maxY, liquidElements[i,j].elementType);
					FillStep (index - Vector2.up, maxY, liquidElements[i,j].elementType);
					FillStep (index + Vector2.up, maxY, liquidElements[i,j].elementType);

				}
			}
		}
		
	}
	
	/// <summary>
	/// Recursive four-way flood fill. A cell is filled when it is in bounds, at or below startY,
	/// not solid, and not already holding this liquid type. A different liquid in the cell is
	/// removed and replaced, and brick tiles do not stop the fill. Recursion stops only at cells
	/// that read back as this type, which relies on the new element's Init registering it in
	/// liquidElements. Recursion depth grows with pool size.
	/// </summary>
	private void FillStep(Vector2 index, int startY, S_ArrayElement.Type liquidType)
	{
		if (index.x >= 0 && index.y >= 0 && index.y < GetArrayHeight() && index.x < GetArrayWidth() && index.y <= startY)
		{
			GameObject liquidPrefabToUse ;
			
			if (liquidType == S_ArrayElement.Type.WATER_ELEMENT)
			{
				liquidPrefabToUse = waterElementPrefab;
			}
			else
			{
				liquidPrefabToUse = acidElementPrefab;
			}
				
			if (p_arrayElements [(int)index.x, (int)index.y] == null || p_arrayElements [(int)index.x, (int)index.y].elementType != S_ArrayElement.Type.STATIC_ELEMENT)
			{
			if (liquidElements [(int)index.x, (int)index.y] == null || liquidElements [(int)index.x, (int)index.y].elementType != liquidType)
			{
				if (liquidElements [(int)index.x, (int)index.y] != null)
				{
					liquidElements [(int)index.x, (int)index.y].RemoveFromArray ();
				}
				
				GameObject newLiquid = Instantiate(liquidPrefabToUse) as GameObject;
				
				newLiquid.SendMessage ("Init", index);
				// Every cell filled in one pass shares the maximum row of the cell where the fill
				// started.
				newLiquid.SendMessage("SetMaxY", startY);

				FillStep (index - Vector2.right, startY, liquidType);
				FillStep (index + Vector2.right, startY, liquidType);
				FillStep (index - Vector2.up, startY, liquidType);
				FillStep (index + Vector2.up, startY, liquidType);
			}
			}
		}
	}
	
	/// <summary>
	/// A non-brick element is removed from the array; if it is a solid cell it is also taken out of
	/// the merged mesh and out of staticElementsList, and it is then destroyed. A brick tile
	/// instead destroys its whole brick.
	/// </summary>
	private void RemoveFromArrayOnIndex(Vector2 arrayIndex)
	{
		S_ArrayElement currentArrayElementToDelete = p_arrayElements[(int)arrayIndex.x, (int)arrayIndex.y];
		if (currentArrayElementToDelete != null)
		{
			if(currentArrayElementToDelete.elementType != S_ArrayElement.Type.BRICK_TILE)
			{
				currentArrayElementToDelete.RemoveFromArray();
				
				if (staticElementsList.Contains(currentArrayElementToDelete.gameObject))
				{
					currentArrayElementToDelete.gameObject.SendMessage("RemoveFromCombinedMesh");
					
					staticElementsList.Remove(currentArrayElementToDelete.gameObject);
				}
				
				Destroy (currentArrayElementToDelete.gameObject);
			}
			else
			{
				//bricktile
				(currentArrayElementToDelete as S_BrickTile).GetBrick().DestroyBrick(S_BrickTile.TileDestroyType.DESTROY);
			}
		}
	}
	
	/// <summary>
	/// Puts a new brick in the player's hand, replacing any brick already held. The prefab index is
	/// brickNum plus seven times brickTypeInt, so shape 2 of type 1 uses prefab 9. The index is
	/// stored on the brick so that SendAllBricksToXml can recover the shape.
	/// </summary>
	public void InstantiateEditorBrick(int brickNum, int brickTypeInt, S_BrickButton brickBtn = null, int rotation = 0)
	{
		//if a brick is already in hand, destroy it
		if(IsBrickInHand())
		{
			Destroy(actualBrick);
		}
		
		actualBrick = Instantiate(p_brickPrefabs[brickNum+brickTypeInt*7]) as GameObject;
		
		S_Brick actualBrickScript = (S_Brick) actualBrick.GetComponent(typeof(S_Brick));
		SetBrickInHand(actualBrickScript, actualBrick);
		
		actualBrickScript.SetPrefabIndex(brickNum+brickTypeInt*7);
		
		actualBrickScript.InitAndStartUpdate(this);
		
		if (rotation != 0)
		{
			actualBrickScript.InstantRotate(rotation);
		}
		
		S_Grid.instance().SetBrickCircleMask();
	}
	
	/// <summary>
	/// Builds a saved brick through SendMessage in a fixed order: prefab index, Init with this
	/// manager, rotation, main tile index, and only then insertion into the field, so the brick is
	/// posed before it claims cells. Rotation is applied as repeated single turns; a saved 3 means
	/// three RotateTransform calls.
	/// </summary>
	public void AddBrickFromFile(Vector2 arrayIndex, int brickNum, int brickType, int rotation)
	{
		GameObject newBrick = Instantiate(p_brickPrefabs[brickNum+brickType*7]) as GameObject;
		
		newBrick.SendMessage("SetPrefabIndex",brickNum+brickType*7,SendMessageOptions.DontRequireReceiver);
		
		newBrick.SendMessage("Init",this,SendMessageOptions.DontRequireReceiver);
		
		for (int i=0; i<rotation; i++)
		{
			newBrick.SendMessage("RotateTransform",false,SendMessageOptions.DontRequireReceiver);
		}
		
		newBrick.SendMessage("SetMainTileIndexWithVector",arrayIndex,SendMessageOptions.DontRequireReceiver);
		
		// Uses the default SendMessage option, RequireReceiver, so unlike the calls above, a
		// missing handler is reported by Unity.
		newBrick.SendMessage("InsertIntoActiveFieldFromEditor");
	}
	
	/// <summary>
	/// Clears the brick's tiles from p_arrayElements. Tiles at or beyond the current width are
	/// skipped, so a freshly narrowed array is not indexed out of range.
	/// </summary>
	public override void DeleteBrickFromArray(List<S_BrickTile> p_brickTileList)
	{
		foreach(S_BrickTile currentTile in p_brickTileList)
		{
			Vector2 currentIndex = currentTile.GetArrayIndex();
			
			int indX = (int)currentIndex.x;
			int indY = (int)currentIndex.y;
			
			if (indX < p_arrayWidth)
			{
				//delete it from p_array
				p_arrayElements[indX, indY] = null;
			}
		}
	}
	
	/// <summary>
	/// Empties the level. It resets S_MouseCraftEditor's data and the lab number, destroys the
	/// bricks in REMOVE mode along with the solid cells, liquids and collectibles, then remerges
	/// the now empty static mesh. The width, cheese and reel are left as they are.
	/// </summary>
	public void ClearAll()
	{
		S_MouseCraftEditor.instance.ClearAll();
		
		labNumber = 1;
		
		for (int i = p_activeBrickArray.Count - 1; i > -1; --i) 
		{
			S_Brick currentBrick = p_activeBrickArray[i];
			// The brick is taken out of the list before DestroyBrick runs on it.
			p_activeBrickArray.RemoveAt(i);
			currentBrick.DestroyBrick(S_BrickTile.TileDestroyType.REMOVE);
		}
		

		
		for (int i = 0; i < p_arrayWidth; i++) 
		{
			for (int j = 0; j < p_arrayHeight; j++) 
			{
				if (p_arrayElements[i, j] != null)
				{
					if (p_arrayElements[i, j].elementType == S_ArrayElement.Type.STATIC_ELEMENT)
					{
						staticElementsList.Remove(p_arrayElements[i, j].gameObject);
						Destroy (p_arrayElements[i, j].gameObject);
					}
					// Each element is removed from the array; solid ones are also destroyed and
					// dropped from staticElementsList above.
					p_arrayElements[i, j].RemoveFromArray();
				}
				if (liquidElements[i, j] != null) 
				{
					liquidElements[i, j].RemoveFromArray();
				}
			}
		}
		
		for(int i = starList.Count-1; i >= 0; i--)
		{
			Destroy( starList[i].gameObject);
			starList.RemoveAt(i);
		}
		
		for(int i = ratList.Count-1; i >= 0; i--)
		{
			Destroy( ratList[i].gameObject);
			ratList.RemoveAt(i);
		}
		
		for(int i = destroyList.Count-1; i >= 0; i--)
		{
			Destroy( destroyList[i].gameObject);
			destroyList.RemoveAt(i);
		}
		
		CombineStaticElements();
	}
	
	/// <summary>
	/// Refreshes each solid cell's mesh, hides the individual renderers, then replaces the merged
	/// mesh with one built from p_staticElementMeshes, merging submeshes and applying each
	/// CombineInstance transform. The previous merged mesh is destroyed first so that repeated
	/// calls do not leave old meshes behind.
	/// </summary>
	public void CombineStaticElements()
	{
		foreach(GameObject element in staticElementsList)
		{			
			element.SendMessage ("SetMesh", false, SendMessageOptions.RequireReceiver);	
		}
		
		foreach(GameObject element in staticElementsList)
		{
			element.renderer.enabled = false;
		}
		
		Destroy (p_staticElementMergedMesh.sharedMesh);
		
		p_staticElementMergedMesh.sharedMesh = (new Mesh());
		p_staticElementMergedMesh.sharedMesh.CombineMeshes(p_staticElementMeshes.ToArray(), true, true);
		p_staticElementMergedMesh.sharedMesh.Optimize();
	}
	
	/// <summary>
	/// Same steps as CombineStaticElements, but the result goes into the liquid frame merged mesh
	/// built from p_liquidFrameElementMeshes. The loops still visit the solid cell list.
	/// </summary>
	public void CombineLiquidFrameElements()
	{
		foreach(GameObject element in staticElementsList)
		{			
			element.SendMessage ("SetMesh", false, SendMessageOptions.RequireReceiver);	
		}
		
		foreach(GameObject element in staticElementsList)
		{
			element.renderer.enabled = false;
		}
		
		Destroy (p_liquidFrameMergedMesh.sharedMesh);
		
		p_liquidFrameMergedMesh.sharedMesh = (new Mesh());
		p_liquidFrameMergedMesh.sharedMesh.CombineMeshes(p_liquidFrameElementMeshes.ToArray(), true, true);
		p_liquidFrameMergedMesh.sharedMesh.Optimize();
	}
	
	/// <summary>
	/// Called when a brick lands in the array: the hand is emptied and the editor returns to
	/// INTERACT.
	/// </summary>
	public override void OnInsertBrickToArray(S_Brick insertedBrick)
	{
		actualBrick = null;
		
		levelEditorScript.SetCurrentEditorStatus(S_LevelEditor.EditorStatus.INTERACT);
	}
	#endregion
	
	#region "EDITOR TO XML FUNCTIONS
	
	/// <summary>
	/// Pushes the whole level into S_MouseCraftEditor, which holds the data to be written. The game
	/// mode is set to Puzzle whatever was loaded. Solid cells and liquids are read from the arrays;
	/// bricks and collectibles are read from their lists.
	/// </summary>
	public void SendDataToXml()
	{
		SendLabNumberToXml();
		S_MouseCraftEditor.instance.SetGameMode(S_Brick_Manager.GameMode.Puzzle);
		SendAllSolidElementsToXml();
		SendAllLiquidElementsToXml();
		SendAllBricksToXml();
		SendAllStarsToXml();
		SendAllRatsToXml();
		SendAllDestroysToXml();
		SendPuzzleBricksAndArcadeTypesToXml();
		SendOptionsToXml();
	}

	
	/// <summary>
	/// Each puzzle entry is sent as shape, type and quantity, and each enabled arcade flag is sent
	/// by its index. These match the puzzleBrick and brickType tags that InitFromXmlString reads.
	/// </summary>
	public void SendPuzzleBricksAndArcadeTypesToXml()
	{
		foreach (PUZZLEBRICK_INFO block in levelEditorScript.bricksPuzzle)
		{
			S_MouseCraftEditor.instance.SetPuzzleBrick(block.shape, (int)block.type, block.quantity);
		}
		
		for (int i = 0; i < levelEditorScript.brickTypesArcade.Length; i++)
		{
			if (levelEditorScript.brickTypesArcade[i])
			{
				S_MouseCraftEditor.instance.AddArcadeBrickType(i);
			}
		}
	}
	
	/// <summary>
	/// Reverses the prefab index formula. Example: a type 1 brick with prefab index 9 is saved as
	/// shape 9 - 7 = 2. Its main tile index is truncated to integers.
	/// </summary>
	public void SendAllBricksToXml()
	{
		foreach(S_Brick brick in p_activeBrickArray)
		{
			int arrayIndexX = (int)brick.p_mainTileIndex.x;
			int arrayIndexY = (int)brick.p_mainTileIndex.y;
			int brickType = (int)brick.p_type;
			int brickPrefabIndex  = brick.GetPrefabIndex() - (brickType*7);
			int rotation = brick.p_rotationIndex;
			
			S_MouseCraftEditor.instance.InsertBrickElementAtPosition(arrayIndexX, arrayIndexY, brickPrefabIndex, brickType ,rotation);
		}
	}
	
	/// <summary>
	/// Scans both full array dimensions, so the saved solid cells are exactly those present in
	/// p_arrayElements.
	/// </summary>
	public void SendAllSolidElementsToXml()
	{
		for (int x = 0; x < p_arrayElements.GetLength(0); x++) 
		{
			for (int y = 0; y < p_arrayElements.GetLength(1); y++) 
			{
				if (p_arrayElements[x, y])
				{
					if (p_arrayElements[x, y].elementType == S_ArrayElement.Type.STATIC_ELEMENT)
					{
						S_MouseCraftEditor.instance.InsertSolidElementAtPosition(x, y);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only acid and water are written; any other element type falls through the switch unsaved.
	/// </summary>
	public void SendAllLiquidElementsToXml()
	{
		for (int x = 0; x < liquidElements.GetLength(0); x++) 
		{
			for (int y = 0; y < liquidElements.GetLength(1); y++) 
			{
				if (liquidElements[x, y])
				{
					S_LiquidElement currentLiquidElement = liquidElements[x, y];
					
					switch (currentLiquidElement.elementType)
					{
					case S_ArrayElement.Type.ACID_ELEMENT:
						S_MouseCraftEditor.instance.InsertAcidElementAtPosition(x, y);
						break;
					case S_ArrayElement.Type.WATER_ELEMENT:
						S_MouseCraftEditor.instance.InsertWaterElementAtPosition(x, y);
						break;
					}
				}
			}
		}
	}
	
	public void SendLabNumberToXml()
	{
		S_MouseCraftEditor.instance.SetLabNumber(labNumber);
	}
	
	/// <summary>
	/// Star indexes are truncated to integers for saving; rats and destroy collectibles below are
	/// handled the same way.
	/// </summary>
	public void SendAllStarsToXml()
	{
		foreach(S_StarEditor star in starList)
		{
			int arrayIndexX = (int)star.arrayIndex.x;
			int arrayIndexY = (int)star.arrayIndex.y;
			
			S_MouseCraftEditor.instance.InsertStarAtPosition(arrayIndexX, arrayIndexY);
		}
	}
	
	public void SendAllRatsToXml()
	{
		foreach(S_RatEditor rat in ratList)
		{
			int arrayIndexX = (int)rat.arrayIndex.x;
			int arrayIndexY = (int)rat.arrayIndex.y;
			
			S_MouseCraftEditor.instance.InsertRatAtPosition(arrayIndexX, arrayIndexY);
		}
	}
	
	public void SendAllDestroysToXml()
	{
		foreach(S_DestroyEditor destroy in destroyList)
		{
			int arrayIndexX = (int)destroy.arrayIndex.x;
			int arrayIndexY = (int)destroy.arrayIndex.y;
			
			S_MouseCraftEditor.instance.InsertDestroyAtPosition(arrayIndexX, arrayIndexY);
		}
	}
	
	/// <summary>
	/// The cheese and reel are written only when their editor script exists. The width, mice count
	/// and destroy count are written on every call.
	/// </summary>
	public void SendOptionsToXml()
	{
		//write cheese data
		if (cheeseEditorScript != null)
		{
			S_MouseCraftEditor.instance.InsertCheeseAtPosition((int)currentCheesePosition.x, (int)currentCheesePosition.y);
		}
		
		//write reel data
		if (reelEditorScript != null)
		{
			S_MouseCraftEditor.instance.InsertReelAtPosition((int)currentReelPosition.x, (int)currentReelPosition.y);
		}
		
		//write level width
		S_MouseCraftEditor.instance.SetLevelWidth(p_arrayWidth);
		
		//write number of mice in arcade level
		S_MouseCraftEditor.instance.SetNumberOfMice(currentMiceNumber);
		
		S_MouseCraftEditor.instance.SetDestroyTimes(currentDestroyTimes);
		
	}
	
	#endregion
	
	#region ETC FUNCTIONS
	
	/// <summary>
	/// Hides the base accessor and returns the shared instance cast to this type, or null when the
	/// shared instance is not an S_Brick_ManagerEditor.
	/// </summary>
	public static new S_Brick_ManagerEditor instance()
	{
		return (S_Brick_Manager.instance() as S_Brick_ManagerEditor);
	}
	
	/// <summary>
	/// Linear scan that returns the first star whose index equals arrayIndex exactly, or null.
	/// InsertStar allows at most one star per cell, so the first match is the only one.
	/// </summary>
	public S_StarEditor GetStarFromIndex(Vector2 arrayIndex)
	{
		S_StarEditor returnStar = null;
		
		foreach (S_StarEditor star in starList)
		{
			if (star.arrayIndex.Equals(arrayIndex))
			{
				returnStar = star;
				break;
			}
		}
		
		return returnStar;
	}
	
	public S_DestroyEditor GetDestroyFromIndex(Vector2 arrayIndex)
	{
		S_DestroyEditor returnDestroy = null;
		
		foreach (S_DestroyEditor dest in destroyList)
		{
			if (dest.arrayIndex.Equals(arrayIndex))
			{
				returnDestroy = dest;
				break;
			}
		}
		
		return returnDestroy;
	}
	
	public S_RatEditor GetRatFromIndex(Vector2 arrayIndex)
	{
		S_RatEditor returnRat = null;
		
		foreach (S_RatEditor rat in ratList)
		{
			if (rat.arrayIndex.Equals(arrayIndex))
			{
				returnRat = rat;
				break;
			}
		}
		
		return returnRat;
	}
	
	
	/// <summary>
	/// State for the pool pass: checkedLiquids collects liquids already given a maximum row, and
	/// currentMaxY holds the top row of the pool being flooded.
	/// </summary>
	private List<S_LiquidElement> checkedLiquids = new List<S_LiquidElement>();
	private List<S_LiquidElement> liquidPoolToRemove = new List<S_LiquidElement>();
	private int currentMaxY = 0;
	
	/// <summary>
	/// Finds the highest unassigned liquid by scanning rows from the top down, and each row from
	/// left to right. It floods that liquid's pool with that row as maximum Y, then repeats until
	/// no unassigned liquid remains. Example: a pool spanning rows 1 to 4 is first met at row 4, so
	/// all its cells get maximum Y 4; a separate pool topping out at row 2 is handled on a later
	/// round.
	/// </summary>
	public void AssignStartYRecursive()
	{
		bool stop = false;
		S_LiquidElement currentCheckElement = null;
		for (int j = liquidElements.GetLength(1)-1; j >= 0; --j) 
		{
			for (int i = 0; i < liquidElements.GetLength(0); i++) 
			{
				if (liquidElements[i,j])
				{
					if (!checkedLiquids.Contains(liquidElements[i,j]))
					{
						currentCheckElement = liquidElements[i,j];
						currentMaxY = j;
						stop = true;
						break;
					}
				}
			}
			if (stop) {break;}
		}
		
		if (currentCheckElement)
		{
			AssignToPool(currentCheckElement);
			
			AssignStartYRecursive();
		}
	}
	
	/// <summary>
	/// Depth-first flood through the four neighbours; water and acid cells that touch count as one
	/// pool. Marking a cell checked before recursing limits each cell to a single visit.
	/// </summary>
	public void AssignToPool(S_LiquidElement liquidElement)
	{
		Vector2[] possibleNeighbors = new Vector2[4];
		possibleNeighbors[0] = liquidElement.arrayIndex + Vector2.up;
		possibleNeighbors[1] = liquidElement.arrayIndex - Vector2.up;
		possibleNeighbors[2] = liquidElement.arrayIndex + Vector2.right;
		possibleNeighbors[3] = liquidElement.arrayIndex - Vector2.right;
		
		
		if (!checkedLiquids.Contains(liquidElement))
		{
			checkedLiquids.Add(liquidElement);
			
			liquidElement.SetMaxY(currentMaxY);
			for (int i = 0; i < possibleNeighbors.GetLength(0); i++) 
			{
				if (!CheckIfIndexOutOfBounds(possibleNeighbors[i]) && liquidElements[(int)possibleNeighbors[i].x, (int)possibleNeighbors[i].y])
				{
					AssignToPool(liquidElements[(int)possibleNeighbors[i].x, (int)possibleNeighbors[i].y]);
				}
			}

		}
	}
	
	/// <summary>
	/// Removes and destroys the whole connected liquid region containing liquidElement, whatever
	/// the liquid type. Destroy only takes effect at the end of the frame, so the recursion ends
	/// only because RemoveFromLiquidArray empties each cell before its neighbours are visited.
	/// </summary>
	public void RemoveLiquidPool(S_LiquidElement liquidElement)
	{
		Vector2[] possibleNeighbors = new Vector2[4];
		possibleNeighbors[0] = liquidElement.arrayIndex + Vector2.up;
		possibleNeighbors[1] = liquidElement.arrayIndex - Vector2.up;
		possibleNeighbors[2] = liquidElement.arrayIndex + Vector2.right;
		possibleNeighbors[3] = liquidElement.arrayIndex - Vector2.right;
		
		
		if (!liquidPoolToRemove.Contains(liquidElement))
		{
			RemoveFromLiquidArray(liquidElement.arrayIndex);
			Destroy ( liquidElement.gameObject );
			
			for (int i = 0; i < possibleNeighbors.GetLength(0); i++) 
			{
				if (!CheckIfIndexOutOfBounds(possibleNeighbors[i]) && liquidElements[(int)possibleNeighbors[i].x, (int)possibleNeighbors[i].y])
				{
					RemoveLiquidPool(liquidElements[(int)possibleNeighbors[i].x, (int)possibleNeighbors[i].y]);
				}
			}
			
		}
	}
	
	#endregion
	
	#region CAMERA AND DRAG
	
	/// <summary>
	/// Pans the main camera by deltaX and clamps x to plus or minus a limit that grows with level
	/// width and shrinks as the view zooms out. Levels narrower than 16 do not pan. Example: width
	/// 30 at minimum zoom (sizeRatio 0) gives (30/15 - 1) * 8 * 1 = 8, so x stays between -8 and 8;
	/// fully zoomed out (sizeRatio 1) the limit is 0.
	/// </summary>
	void ProcessCameraInput(float deltaX)
	{
		if (p_arrayWidth < 16)
		{
			return;
		}
		
		Vector3 movement = new Vector3(deltaX, 0f,0f);
		float tempEditorMaxDragPosAdd = ((float)p_arrayWidth/15 -1 )* diffDelta * (1 - sizeRatio);
		if (tempEditorMaxDragPosAdd < 0)
		{
			tempEditorMaxDragPosAdd = 0;
		}
		
		
		
		p_mainCameraTransform.position += movement;
		if (deltaX < 0)
		{
			tempEditorMaxDragPosAdd = tempEditorMaxDragPosAdd * -1;
			if (p_mainCameraTransform.position.x < tempEditorMaxDragPosAdd)
			{
				// A clamped camera is also reset to y 1 and z 0, the same values ResetCameras
				// uses.
				movement.x = tempEditorMaxDragPosAdd;
				movement.y = 1;
				p_mainCameraTransform.position = movement;
			}
		}
		else
		{
			if (p_mainCameraTransform.position.x > tempEditorMaxDragPosAdd)
			{
				movement.x = tempEditorMaxDragPosAdd;
				movement.y = 1;
				p_mainCameraTransform.position = movement;
			}
		}
	}
	
	/// <summary>
	/// A positive delta zooms in by shrinking every orthographic camera's size, clamped between
	/// minCamerasSize and maxCameraSize.
	/// </summary>
	void ChangeCamerasSize(float delta)
	{
		foreach (Camera cam in allCameras)
		{
			if (cam.isOrthoGraphic)
			{
				cam.orthographicSize -= delta;
					
				if (cam.orthographicSize < minCamerasSize)
				{
					cam.orthographicSize = minCamerasSize;
				}
				else
				if (cam.orthographicSize > maxCameraSize)
				{
					cam.orthographicSize = maxCameraSize;
				}
			}
		}
	}
	
	/// <summary>
	/// Saves the current size and position for ReturnCamerasToPreResetState, then frames the whole
	/// width. Example: at 16:10 minCamerasSize is 7 and the denominator is 15/7, so width 30 gives
	/// size 14 and width 15 gives 7. lastOrthoSize keeps the size of the last orthographic camera
	/// visited.
	/// </summary>
	public void ResetCameras()
	{
		foreach (Camera cam in allCameras)
		{
			if (cam.isOrthoGraphic)
			{
				lastOrthoSize = cam.orthographicSize;
				cam.orthographicSize = p_arrayWidth / cameraSizeDenominator;
			}
		}
		lastMainCameraPos = p_mainCameraTransform.position;
		p_mainCameraTransform.position = new Vector3(0,1f,0);
	}
	
	public void ResetCameras(float time)
	{
		StartCoroutine(ResetCamerasCoroutine(time));
	}
	
	/// <summary>
	/// Eases the camera position to (0,1,0) and the size to the full-width size over the given
	/// seconds using SmoothStep, taking the starting size from cameraLayer2. The exact end values
	/// are set afterwards, since the last frame can stop short of them.
	/// </summary>
	IEnumerator ResetCamerasCoroutine(float time)
	{
		float currentTime = 0f;
		
		
		
		Vector3 startPos = p_mainCameraTransform.position;
		Vector3 endPos = new Vector3(0,1f,0);
		Vector3 currentPos = Vector3.zero;
		
		float startCameraSize = cameraLayer2.orthographicSize;
		float targetCameraSize = p_arrayWidth / cameraSizeDenominator;
		float currentCameraSize = 0f;
		
		while (currentTime < time)
		{
			
			currentPos = Vector3.Lerp (startPos, endPos, Mathf.SmoothStep(0, 1, (currentTime/time)));
			
			currentCameraSize = Mathf.Lerp(startCameraSize, targetCameraSize, Mathf.SmoothStep(0.0f, 1.0f, (currentTime/ time)));
			
			p_mainCameraTransform.position = currentPos;
			
			foreach (Camera cam in allCameras)
			{
				if (cam.isOrthoGraphic)
				{
					cam.orthographicSize = currentCameraSize;
				}
			}
			
			currentTime += Time.deltaTime;
			
			yield return StartCoroutine(WaitForFrame());
		}
		
		p_mainCameraTransform.position = endPos;
		
		foreach (Camera cam in allCameras)
		{
			if (cam.isOrthoGraphic)
			{
				cam.orthographicSize = targetCameraSize;
			}
		}
	}
	
	public void ReturnCamerasToPreResetState()
	{
		foreach (Camera cam in allCameras)
		{
			if (cam.isOrthoGraphic)
			{
				cam.orthographicSize = lastOrthoSize;
			}
		}
		p_mainCameraTransform.position = lastMainCameraPos;
	}
	
	/// <summary>
	/// Centres the camera horizontally on the cell's x only; y stays at 1.
	/// </summary>
	private void SnapCameraToIndex(Vector2 arrayIndex)
	{
		Vector3 newPos = CalculateBrickPosition(arrayIndex, null);
	
		float xPos = newPos.x;
		
		p_mainCameraTransform.position = new Vector3 (xPos, 1f, 0);	
	}
	
	/// <summary>
	/// Runs for the rest of the manager's life once started. It first sets the zoom limits by
	/// aspect ratio. Then, every frame, it recomputes maxCameraSize and sizeRatio for the current
	/// width. While no editor panel is shown it handles panning with the middle button and
	/// horizontal axis, zooming with the scroll wheel and vertical axis, and reframing over 0.3
	/// seconds with F.
	/// </summary>
	private IEnumerator DragCoroutine()
	{
		switch(S_GUIManager.instance().gameRatio)
		{
			case S_GUIManager.aspectRatio.ratio_16_10:
				minCamerasSize = 7f;
				break;
			case S_GUIManager.aspectRatio.ratio_16_9:
				minCamerasSize = 6.6f;
				break;
			case S_GUIManager.aspectRatio.ratio_4_3:
				minCamerasSize = 7.3f;
				break;
			default:
				minCamerasSize = 7.3f;
				break;
		}
		// Chosen so that a 15-wide level fits exactly at the minimum size, since 15 /
		// cameraSizeDenominator = minCamerasSize. Example at 16:9: 15 / 6.6 ≈ 2.27.
		cameraSizeDenominator = 15f / minCamerasSize;
		
		Vector3 mousePos = Input.mousePosition;
		mousePos.z = S_GlobalVariables.instance().airZ;
		
		Vector3 mouseWorldPos = dragCamera.ScreenToWorldPoint(mousePos);
		
		int lastMouseXPosition = (int)mouseWorldPos.x;
		int currentMouseXPosition = (int)mouseWorldPos.x;
		
		while (true)
		{
			maxCameraSize = p_arrayWidth / cameraSizeDenominator;
			sizeRatio = (cameraLayer2.orthographicSize - minCamerasSize)/(maxCameraSize-minCamerasSize);
		
			if (!levelEditorScript.currentDisplayedPanel)
			{
				if (Input.GetMouseButtonDown(2)) //middlebutton   
				{
					mousePos = Input.mousePosition;
					mousePos.z = S_GlobalVariables.instance().airZ;
					mouseWorldPos = (dragCamera.ScreenToWorldPoint(mousePos));
					currentMouseXPosition = (int)mouseWorldPos.x;
					// Pressing the button resets the reference position, so the first held frame
					// does not jump.
					lastMouseXPosition = currentMouseXPosition;
				}
				else
				if (Input.GetMouseButton(2)) //middlebutton   
				{
					mousePos = Input.mousePosition;
					mousePos.z = S_GlobalVariables.instance().airZ;
					mouseWorldPos = (dragCamera.ScreenToWorldPoint(mousePos));
					currentMouseXPosition = (int)mouseWorldPos.x;
	
					if (lastMouseXPosition != currentMouseXPosition)
					{
						// Mouse x is measured in whole world units of dragCamera, and the camera
						// moves opposite to the drag. Example: moving the mouse from x 3 to x 5
						// passes -2, panning the camera left so the level follows the cursor.
						ProcessCameraInput(lastMouseXPosition - currentMouseXPosition);
						lastMouseXPosition = currentMouseXPosition;
					}
				}
			
				ProcessCameraInput(Input.GetAxis("Horizontal")*1);
			
				ChangeCamerasSize(Input.GetAxis("Mouse ScrollWheel"));
				ChangeCamerasSize(Input.GetAxis("Vertical"));
				if (Input.GetKeyDown(KeyCode.F))
				{
					ResetCameras(0.3f);
				}
			}
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	#endregion
	
	#region SET AND GET
	public int LabNumber
	{
		get
		{
			return labNumber;
		}
		set
		{
			labNumber = value;
		}	
	}
	#endregion
}
