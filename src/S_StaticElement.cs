/*
 * A fixed level block that registers itself in the manager's grid. It picks one of mesh indices 0
 * to 18 from which of its four neighbours are not static elements. Init must run before SetMesh,
 * because Init sets the index and the manager reference. Each SetMesh call adds the chosen mesh to
 * the manager's combined static mesh and removes the previous entry first. RemoveFromArray also
 * removes the combined entry.
 */
using UnityEngine;

public class S_StaticElement : S_ArrayElement
{
  [SerializeField]
  private MeshFilter p_meshFilter;

  private S_Brick_Manager p_brickManager;

  private CombineInstance p_combinedMeshInstance;

  private bool meshAdded = false;

  // Use this for initialization
	private void Awake()
	{
		elementType = Type.STATIC_ELEMENT;
	}
  
    /// <summary>
    /// This must be called before SetMesh or RemoveFromArray, because both use p_brickManager. The
    /// index is cast to int for the grid.
    /// </summary>
    public void Init(Vector2 _arrayIndex)
  {
    arrayIndex = _arrayIndex;
    p_brickManager = S_Brick_Manager.instance();
    p_brickManager.InsertIntoArray((int)arrayIndex.x, (int)arrayIndex.y, this);
    p_brickManager.SetPositionWithIndex(arrayIndex, p_thisTransform);
  }

  public override void SetMesh(bool hideRenderer = true)
  {
    // allEdges collects the directions of open sides, meaning neighbours that are not static, in
    // the order right, left, up, down.
    Vector2[] allEdges = new Vector2[0];
    Vector2[] tempEdges = new Vector2[0];
    int index = 0;

    if (!p_brickManager.CheckIfIndexIsStaticElement(arrayIndex + Vector2.right))
    {
      // Pre-incrementing index makes the new array one longer than before. index is then reset to
      // the length, so at the end it equals the number of open sides.
      allEdges = AddNewEdge(Vector2.right, allEdges, tempEdges, ++index);
      index = allEdges.Length;
    }

    if (!p_brickManager.CheckIfIndexIsStaticElement(arrayIndex - Vector2.right))
    {
      allEdges = AddNewEdge(-Vector2.right, allEdges, tempEdges, ++index);
      index = allEdges.Length;
    }

    if (!p_brickManager.CheckIfIndexIsStaticElement(arrayIndex + Vector2.up))
    {
      allEdges = AddNewEdge(Vector2.up, allEdges, tempEdges, ++index);
      index = allEdges.Length;
    }

    if (!p_brickManager.CheckIfIndexIsStaticElement(arrayIndex - Vector2.up))
    {
      allEdges = AddNewEdge(-Vector2.up, allEdges, tempEdges, ++index);
      index = allEdges.Length;
    }

    // With 0 open sides the block is enclosed and gets a random mesh from 14 to 17, since the int
    // Range excludes 18. With 4 open sides it stands alone and gets 18.
    switch (index)
    {
      case 0:
        int rand = UnityEngine.Random.Range(14, 18);
        p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(rand);
        break;

      case 4:
        p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(18);
        break;

      // Three unit vectors sum to the opposite of the closed side. For example, closed left gives
      // right+up+down = (1,0), which is mesh 11. Closed right gives (-1,0), mesh 12. Closed down
      // gives (0,1), mesh 13. Closed up gives mesh 10.
      case 3:
        Vector2 tempVec = Vector2.zero;
        foreach (Vector2 vec in allEdges)
        {
          tempVec += vec;
        }

        if (tempVec.y == 0)
        {
          if (tempVec.x == 1)
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(11);
          }
          else
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(12);
          }
        }//corners
        else if (tempVec.y == 1)
        {
          p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(13);
        }
        else
        {
          p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(10);
        }
        break;

      // Opposite open sides cancel to zero. Then allEdges[0].y == 0 means left and right are open
      // (mesh 9); otherwise up and down are open (mesh 8). Any other pair is a corner, for example
      // right+up = (1,1), which is mesh 7.
      case 2:
        tempVec = Vector2.zero;
        foreach (Vector2 vec in allEdges)
        {
          tempVec += vec;
        }

        if (tempVec == Vector2.zero)
        {
          if (allEdges[0].y == 0)
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(9);
          }
          else
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(8);
          }
        }//paralel
        else if (tempVec.y > 0) //up
        {
          if (tempVec.x > 0)//up right
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(7);
          }
          else//up left
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(5);
          }
        }
        else//down
        {
          if (tempVec.x > 0)//down right
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(6);
          }
          else//down left
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(4);
          }//corners
        }
        break;

      // With one open side, allEdges[0] is that direction.
      case 1:
        if (allEdges[0].y == 0)
        {
          if (allEdges[0].x == 1)
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(2);//right wall
          }
          else
          {
            p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(1);//left wall
          }
        }//paralels
        else if (allEdges[0].y == 1)
        {
          p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(3);//up wall
        }
        else
        {
          p_meshFilter.sharedMesh = p_brickManager.GetStaticElementMesh(0);//down wall
        }//orthogonals
        break;
    }

    // On later calls the old combined entry is removed first, so the combined mesh holds one entry
    // per element.
    if (meshAdded)
    {
      RemoveFromCombinedMesh(); 
    }
    else
    { meshAdded = true; }

    p_combinedMeshInstance = 
      p_brickManager.AddStaticElementMesh(p_meshFilter.sharedMesh, p_thisTransform);

    // By default the combined mesh draws the block and its own renderer is turned off.
    renderer.enabled = !hideRenderer;
  }

  private void RemoveFromCombinedMesh()
  {
    p_brickManager.RemoveStaticElementMesh(p_combinedMeshInstance);
  }

  /// <summary>
  /// This copies edges into a new array of length actualIndex and puts edge in the last slot.
  /// Callers pass edges.Length + 1.
  /// </summary>
  private Vector2[] AddNewEdge(
    Vector2 edge, Vector2[] edges, Vector2[] tempEdges, int actualIndex)
  {
    tempEdges = new Vector2[edges.Length];
    for (int i = 0; i < edges.Length; i++)
    {
      tempEdges[i] = edges[i];
    }
    edges = new Vector2[actualIndex];
    for (int i = 0; i < tempEdges.Length; i++)
    {
      edges[i] = tempEdges[i];
    }
    edges[actualIndex - 1] = edge;
    return edges;
  }

  public override void RemoveFromArray()
  {
    base.RemoveFromArray();
    
    p_brickManager.RemoveStaticElementMesh(p_combinedMeshInstance);
  }
}
