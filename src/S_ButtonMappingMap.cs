/*
 * Adapts the mapping for the world map, which has two modes. In cog mode, left and right step
 * through the world map's spawned cogs, and up or down leaves for uiElements 0 or 1. In the other
 * mode the base neighbour navigation runs, and some moves switch back to cog mode.
 * PopulateWithCogsFromWorldMap must run first: it fills the cog list and points three neighbour
 * slots at the start cog.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class S_ButtonMappingMap : S_ButtonMapping 
{
	public int currentCogIndex;
	
	private S_WorldMap currentWorldMap;
	/// <summary>
	/// Navigation starts in cog mode.
	/// </summary>
	private bool p_selectingCogs = true;
	private List<S_Cog> cogUiElements = new List<S_Cog>();
	
	public override void SetThisButtonMapping()
	{
		S_InputManager.instance().SetAndInitMapping(this, false);
	}
	
	public void PopulateWithCogsFromWorldMap(S_WorldMap _currentWorldMap)
	{
		currentWorldMap = _currentWorldMap;
		cogUiElements = currentWorldMap.spawnedCogs;
		if(cogUiElements.Count >0)
		{
			// Slots 3, 6 and 10 are element 0 DOWN, element 1 UP and element 2 UP, so these moves
			// return to the start cog.
			uiElementsNeighbours[3] = GetStartElementTransform();
			uiElementsNeighbours[6] = GetStartElementTransform();
			uiElementsNeighbours[10] = GetStartElementTransform();
			S_CursorManager.instance().GoToPosition(GetStartElementPosition(), false);
		}
	}
	
	public override Vector3 GetStartElementPosition()
	{
		int level = S_LevelLoader.instance().GetLevelNumber();
		// Cogs are counted from the end of the list: level -1 picks the last cog and level n picks
		// Count-1-n. For example, with 10 cogs, level 3 gives index 6.
		currentCogIndex = cogUiElements.Count-1-(level == -1 ? 0 : level);
		return cogUiElements[currentCogIndex].GetTransform().position;
	}
	
	/// <summary>
	/// Uses the same level-to-cog rule as GetStartElementPosition but leaves currentCogIndex
	/// unchanged.
	/// </summary>
	public Transform GetStartElementTransform()
	{
		int level = S_LevelLoader.instance().GetLevelNumber();
		if(level == -1)
		{
			return cogUiElements[cogUiElements.Count-1].GetTransform();
		}
		else
		{
			return cogUiElements[cogUiElements.Count-1-level].GetTransform();
		}
	}
	
	public override NeighbourExists CheckIfNextUiElementExists(MappingMovement movement)
	{
		if(p_selectingCogs)
		{
			if(movement == MappingMovement.LEFT)
			{
				if(currentCogIndex > 0)
				{
					return NeighbourExists.YES;
				}
				else
				{
					return NeighbourExists.NO;
				}
			}
			else if(movement == MappingMovement.RIGHT)
			{
				if(currentCogIndex < cogUiElements.Count-1)
				{
					return NeighbourExists.YES;
				}
				else
				{
					return NeighbourExists.NO;
				}
			}
			else
			{
				// UP and DOWN always count as available in cog mode.
				return NeighbourExists.YES;
			}
		}
		else
		{
			return base.CheckIfNextUiElementExists(movement);
		}
	}
	
	public override Vector3 GetNextUiElementPosition(MappingMovement movement, NeighbourExists ifExists)
	{
		if(p_selectingCogs)
		{
			switch (movement) 
			{
				case MappingMovement.DOWN:
					p_selectingCogs = false;
					// DOWN goes to element 1 and UP to element 0.
					currentUiElementIndex = 1;
					return uiElements[currentUiElementIndex].position;
				case MappingMovement.UP:
					p_selectingCogs = false;
					currentUiElementIndex = 0;
					return uiElements[currentUiElementIndex].position;
				case MappingMovement.LEFT:
					currentCogIndex--;
					return cogUiElements[currentCogIndex].GetTransform().position;
				case MappingMovement.RIGHT:
					currentCogIndex++;
					return cogUiElements[currentCogIndex].GetTransform().position;
				default:
					return Vector3.zero;
			}
		}
		else
		{
			// The flag flips before the base call, which returns the neighbour stored for this
			// move. For the slots set in PopulateWithCogsFromWorldMap that is the start cog. The
			// next move then runs in cog mode with currentCogIndex as it was.
			if(currentUiElementIndex == 0)
			{
				if(movement == MappingMovement.DOWN)
				{
					p_selectingCogs = true;
				}
			}
			else
			{
				if(movement == MappingMovement.UP)
				{
					p_selectingCogs = true;
				}
			}
			return base.GetNextUiElementPosition(movement, ifExists);
		}
	}
}
