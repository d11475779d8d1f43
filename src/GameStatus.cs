using UnityEngine;


/*
 * This is the structure used to save the information of each piece of brick
 */
public struct GameStatus
{
	/// <summary>
	/// A struct field, so it stays false until explicitly set.
	/// </summary>
	public bool inited;

	// Gets the amount of bricks placed by the player
	public int p_brickNum;

	// List of mice during that level
	public GameObject[] miceArray;

	// List of bricks that were placed by the player
	public S_Brick[] p_activeBrickArray;

	public S_BrickButton brickButton;
}
