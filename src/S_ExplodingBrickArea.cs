/*
 * Builds and removes the danger-zone markers drawn around an exploding brick. Each marker sits on
 * one in-bounds grid cell next to a tile of the brick, never on the brick's own cells and never
 * twice on the same cell. CheckIfCreateArea rebuilds the markers only when none were made since
 * the last reset, the tile count changed, the lowest tile row moved, or the brick is the current
 * brick-to-destroy and has no markers. CreateExplodingArea picks each marker's prefab by how many
 * of the cell's four sides border neither the brick nor another marker, and turns it toward those
 * open sides.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_ExplodingBrickArea : S_Mono
{
	public S_ExplodingBrick explodingBrickScript;
    /// <summary>
    /// The eight neighbour offsets without (0,0); Explode uses the same list to find tiles to
    /// break.
    /// </summary>
    Vector2[] p_surroundingIndexesArray = new Vector2[] 
    {
        new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1),
        new Vector2(-1, 0), new Vector2(1, 0),
        new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1)
    };

    /// <summary>
    /// Both lists are null while no area exists, which is what IsCreated tests.
    /// </summary>
    private List<Vector2> explodingAreaIndexes;
    private List<GameObject> explodingAreaObjects;
    [SerializeField]
    GameObject[] explodingAreaPrefabs;

    /// <summary>
    /// -1 means no area since the last reset and forces a rebuild.
    /// </summary>
    int numberOfTilesWhenCreated = -1;
    /// <summary>
    /// Starts at 99 and changes only in CheckIfCreateArea.
    /// </summary>
    int lowestYPositionWhenCreated = 99;

    public Vector2[] GetSurroundingIndexes()
    {
        return p_surroundingIndexesArray;
    }

    public bool IsCreated()
    {
        if (explodingAreaObjects == null)
        {
            return false;
        }
        return true;
    }

    public void CheckIfCreateArea()
    {
        bool createArea = false;

        if (numberOfTilesWhenCreated == -1)
        {
            createArea = true;
        }
        else if (numberOfTilesWhenCreated != explodingBrickScript.p_brickTileList.Count)
        {
            createArea = true;
        }
        else
        {
            // Finds the lowest tile row; a change means the brick moved vertically and the markers
            // are stale.
            int newLowestYPosition = 99;
            foreach (S_BrickTile tile in explodingBrickScript.p_brickTileArray)
            {
                int yPosition = (int)tile.GetArrayIndex().y;
                if (yPosition < newLowestYPosition)
                {
                    newLowestYPosition = yPosition;
                }
            }

            if (newLowestYPosition != lowestYPositionWhenCreated)
            {
                createArea = true;
                lowestYPositionWhenCreated = newLowestYPosition;
            }
        }

        S_Brick brickToDestroy = S_Brick_Manager.instance().GetBrickToDestroyScript();

        // A brick chosen for destruction with no markers yet always gets them, whatever the other
        // checks found.
        if (brickToDestroy != null && brickToDestroy.Equals(explodingBrickScript) && explodingAreaObjects == null)
        {
            createArea = true;
        }

        if (createArea)
        {
            CreateExplodingArea();
        }
    }

    public void CreateExplodingArea()
    {
        S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
        // Old markers are destroyed first, and the tile count is recorded for the next
        // CheckIfCreateArea.
        DeleteExplodingArea();
        numberOfTilesWhenCreated = explodingBrickScript.p_brickTileList.Count;

        explodingAreaIndexes = new List<Vector2>();
        explodingAreaObjects = new List<GameObject>();
        Vector2 thisSurroundingIndex = Vector2.zero;

        foreach (S_BrickTile tile in explodingBrickScript.p_brickTileList)
        {
            if (tile != null)
            {
                foreach (Vector2 SurroundingIndex in p_surroundingIndexesArray)
                {
                    thisSurroundingIndex = tile.GetArrayIndex() + SurroundingIndex;

                    // Cells off the grid, cells already listed and cells holding this brick's own
                    // tiles are skipped; cells holding other bricks' tiles stay in the area.
                    if (brickManagerScript.CheckIfIndexOutOfBounds(thisSurroundingIndex))
                    {
                        continue;
                    }

                    if (!CheckIfIndexAlreadyInList(thisSurroundingIndex))
                    {
                        S_ArrayElement elementToCheck = brickManagerScript.GetArrayIndex(thisSurroundingIndex);
                        if (elementToCheck != null && elementToCheck.elementType == S_ArrayElement.Type.BRICK_TILE
                            && (elementToCheck as S_BrickTile).GetBrick() == tile.GetBrick())
                        {
                            continue;
                        }
                        explodingAreaIndexes.Add(thisSurroundingIndex);
                    }
                }
            }
        }

        // Sides are coded 0 up, 1 right, 2 down, 3 left.
        Vector2[] surroundingIndexes = new Vector2[] { Vector2.up, Vector2.right, -Vector2.up, -Vector2.right };

        foreach (Vector2 indexes in explodingAreaIndexes)
        {
            // All four sides start open; a side is closed if it touches a tile of this brick or
            // another area cell.
            List<int> surroundingIndexesScore = new List<int>() { 0, 1, 2, 3 };

            foreach (S_BrickTile tile in explodingBrickScript.p_brickTileList)
            {
                if (tile == null)
                {
                    continue;
                }

                Vector2 tileIndex = tile.GetArrayIndex();

                for (int i = 0; i < surroundingIndexes.Length; i++)
                {
                    Vector2 surroundingIndex = surroundingIndexes[i] + indexes;
                    if ((int)tileIndex.x == (int)surroundingIndex.x
                        && (int)tileIndex.y == (int)surroundingIndex.y)
                    {
                        // Remove takes away the value i; the list holds side codes, not positions.
                        surroundingIndexesScore.Remove(i);
                    }
                }
            }

            foreach (Vector2 index in explodingAreaIndexes)
            {
                if ((int)index.x == (int)indexes.x && (int)index.y == (int)indexes.y)
                {
                    continue;
                }

                for (int i = 0; i < surroundingIndexesScore.Count; i++)
                {
                    Vector2 surroundingScoreIndex = surroundingIndexes[surroundingIndexesScore[i]] + indexes;
                    if ((int)index.x == (int)surroundingScoreIndex.x
                        && (int)index.y == (int)surroundingScoreIndex.y)
                    {
                        surroundingIndexesScore.RemoveAt(i);
                    }
                }
            }

            // For a single tile at (0,0), cell (0,1) is closed below by the tile and on both sides
            // by area cells, leaving {0}: prefab 1, no turn. Corner cell (-1,1) keeps {0,3}:
            // prefab 2 turned 90 degrees.
            GameObject newExpArea = Instantiate(explodingAreaPrefabs[surroundingIndexesScore.Count]) as GameObject;
            Transform newExpAreaTransform = newExpArea.transform;
            newExpAreaTransform.parent = explodingBrickScript.GetBrickTransform();
            explodingAreaObjects.Add(newExpArea);
            brickManagerScript.SetPositionWithIndex(indexes, newExpAreaTransform);

            // The list stays in ascending order, so the pair checks work. One open side turns 90
            // degrees clockwise per side code; the pair 0 and 1 keeps the prefab's own rotation,
            // as do opposite pairs and three or four open sides.
            if (surroundingIndexesScore.Count > 0)
            {
                if (surroundingIndexesScore.Count == 1)
                {
                    newExpAreaTransform.rotation = Quaternion.Euler(0f, 0f, surroundingIndexesScore[0] * -90f);
                }
                else if (surroundingIndexesScore[0] == 1 && surroundingIndexesScore[1] == 2)
                {
                    newExpAreaTransform.rotation = Quaternion.Euler(0,0,-90f);
                }
                else if (surroundingIndexesScore[0] == 2 && surroundingIndexesScore[1] == 3)
                {
                    newExpAreaTransform.rotation = Quaternion.Euler(0, 0, -180f);
                }
                else if (surroundingIndexesScore[0] == 0 && surroundingIndexesScore[1] == 3)
                {
                    newExpAreaTransform.rotation = Quaternion.Euler(0, 0, 90f);
                }
            }
        }
    }

    public void DeleteExplodingArea()
    {
        // Nulls both lists so IsCreated reports false; the tile count is not reset here, so
        // callers that need a rebuild set it to -1.
        if (explodingAreaObjects != null)
        {
            for (int i = explodingAreaObjects.Count - 1; i > -1; i--)
            {
                Destroy(explodingAreaObjects[i]);
            }

            explodingAreaObjects.Clear();
            explodingAreaObjects = null;
            explodingAreaIndexes.Clear();
            explodingAreaIndexes = null;
        }
    }

    /// <summary>
    /// Compares truncated integer coordinates rather than exact floats.
    /// </summary>
    private bool CheckIfIndexAlreadyInList(Vector2 indexToAdd)
    {
        foreach (Vector2 index in explodingAreaIndexes)
        {
            if ((int)index.x == (int)indexToAdd.x && (int)index.y == (int)indexToAdd.y)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Setting -1 forces the next CheckIfCreateArea to rebuild.
	/// </summary>
	public int NumberOfTilesWhenCreated
	{
		get
		{
			return numberOfTilesWhenCreated;
		}
		set
		{
			numberOfTilesWhenCreated = value;
		}
	}
}
