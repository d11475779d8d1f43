/*
 * Moves a focus cursor across a fixed set of UI transforms by direction. For each element, up to
 * three flat neighbour arrays are looked up by element index and movement, tried in order:
 * primary, then secondary, then third. A caller first asks CheckIfNextUiElementExists for the tier
 * to use, then passes that tier to GetNextUiElementPosition, which makes the neighbour the current
 * element and returns where the cursor should go. For slider elements the position is the slider's
 * knob, and the slider is handed to the input manager.
 */
using UnityEngine;

[System.Serializable]
public class S_ButtonMapping : MonoBehaviour 
{	
	/// <summary>
	/// The numeric values 0 to 3 are used as offsets inside each element's block of four neighbour
	/// slots, so this order must match the neighbour arrays.
	/// </summary>
	public enum MappingMovement
	{
		LEFT , 
		RIGHT, 
		UP, 
		DOWN, 
	};
	
	public enum MappingType
	{
		MAIN_MENU,
		MAP,
		OPTIONS_MENU,
		GAME,
		GAME_PAUSE,
		GAME_PAUSE_OPTIONS,
		VIDEO_PLAYBACK,
		LOADER,
		REWARDS,
		VIDEOS,
		ACHIEVEMENTS,
		STATS,
		CREDITS,
		LEADERBOARDS,
		LEVEL_EDITOR,
		LEVEL_EDITOR_MENU,
		BRICK_PRESENTER,
		BLUE_PRINT,
		GAMEOVER_EDITOR_PANEL,
		GAMEOVER_PANEL,
		WIN_PANEL
	}
	
	public MappingType thisMapping;
	
	public Transform[] uiElements;
	[HideInInspector]
	public int currentUiElementIndex;
	/// <summary>
	/// Element 2 moving UP reads slot 2*4+2 = 10; the secondary and third arrays below use the same
	/// layout and must be at least as long.
	/// </summary>
	public Transform[] uiElementsNeighbours; // 4 per element: left, right, up, down.
	public Transform[] secondaryUIElementsNeighbours;
	public Transform[] thirdlyUIElementsNeighbours;
	
	/// <summary>
	/// Parallel to uiElements, so it must have one entry per element.
	/// </summary>
	public bool[] isSlider;
	public enum NeighbourExists
	{
		NO, 
		YES, 
		SECONDARY,
		THIRDLY,
	}
	
	public virtual void SetThisButtonMapping()
	{
		S_InputManager.instance().SetAndInitMapping(this);
	}
	
	public void ResetThisButtonMapping()
	{
		currentUiElementIndex = 0;
	}
	
	public virtual Vector3 GetStartElementPosition()
	{
		if(uiElements[0] != null)
		{
			return GetCurrentUiElementPosition();
		}
		// If the first element is unassigned, a fixed point is returned instead of reading any
		// element.
		return new Vector3(0,5000,0);
	}
	
	public virtual NeighbourExists CheckIfNextUiElementExists(MappingMovement movement)
	{
		Transform neighbour = uiElementsNeighbours[currentUiElementIndex*4+(int)movement];
		// A neighbour that is missing or whose GameObject is inactive falls through to the next
		// tier.
		if(neighbour != null && neighbour.gameObject.activeSelf)
		{
			return NeighbourExists.YES;
		}
		{
			neighbour = secondaryUIElementsNeighbours[currentUiElementIndex*4+(int)movement];
			if(neighbour != null && neighbour.gameObject.activeSelf)
			{
				return NeighbourExists.SECONDARY;
			}
			
			neighbour = thirdlyUIElementsNeighbours[currentUiElementIndex*4+(int)movement];
			if(neighbour != null && neighbour.gameObject.activeSelf)
			{
				return NeighbourExists.THIRDLY;
			}
		}
		
		return NeighbourExists.NO;
	}
	
	/// <summary>
	/// ifExists should come from CheckIfNextUiElementExists for the same movement and current
	/// index; any value other than YES or SECONDARY, NO included, reads the third array.
	/// </summary>
	public virtual Vector3 GetNextUiElementPosition(MappingMovement movement, NeighbourExists ifExists)
	{
		int neighbourIndex = currentUiElementIndex*4+(int)movement;
		Transform neighbour = null;
		if(ifExists == NeighbourExists.YES)
		{
			neighbour = uiElementsNeighbours[neighbourIndex];	
		}
		else if(ifExists == NeighbourExists.SECONDARY)
		{
			neighbour = secondaryUIElementsNeighbours[neighbourIndex];	
		}
		else //thirdly
		{
			neighbour = thirdlyUIElementsNeighbours[neighbourIndex];	
		}
		
		
		// If the neighbour is not in uiElements, currentUiElementIndex stays the same, and the
		// slider test below uses the old element.
		for (int i = 0; i < uiElements.Length; i++) 
		{
			if(uiElements[i] !=null && uiElements[i].Equals(neighbour))
			{
				currentUiElementIndex = i;
			}
		}
		Transform next;
		// A slider sends the cursor to its knob and lets the slider take over input; any other
		// element clears that override.
		if(isSlider[currentUiElementIndex])
		{
			UISlider uiSlider = neighbour.GetComponent<UISlider>();
			next = uiSlider.GetKnob().transform;
			S_InputManager.instance().InputOverridingSlider = uiSlider;
		}
		else
		{
			S_InputManager.instance().InputOverridingSlider = null;
			next = neighbour;
		}
		return next.position;
	}
	
	public Vector3 GetCurrentUiElementPosition()
	{
		if(isSlider[currentUiElementIndex])
		{
			UISlider uiSlider = uiElements[currentUiElementIndex].GetComponent<UISlider>();
			return uiSlider.GetKnob().transform.position;
		}
		else
		{
			return uiElements[currentUiElementIndex].position;
		}
	}
}
