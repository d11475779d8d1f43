/*
 * Base class for a liquid cell of the grid. Init registers the cell in the brick manager's liquid
 * array and places it; SetMesh then picks matching frame and liquid meshes from the manager, based
 * on which of the four neighbours are static or off the grid and whether the same liquid lies
 * above. Outside the editor the frame mesh goes into the manager's combined frame mesh, and the
 * returned instance is kept so it can be swapped or removed later. Touch, splash and electric
 * hooks do nothing here and are meant for subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class S_LiquidElement : S_ArrayElement
{
	[SerializeField]
	protected GameObject p_liquidParticle;

	/// <summary>
	/// Stored only through SetMaxY and read through GetMaxY; this class does not use it.
	/// </summary>
	protected int maxY;

	[SerializeField]
	private Transform p_frameTransform;
	[SerializeField]
	protected Transform p_liquidTransform;

	[SerializeField]
	private Renderer p_frameRenderer;
	[SerializeField]
	protected Renderer p_liquidRenderer;

	[SerializeField]
	private MeshFilter p_frameMesh;

	/// <summary>
	/// The instance returned by AddLiquidFrameMesh, kept so the same piece can be removed again.
	/// </summary>
	CombineInstance p_combinedFrameMeshInstance;
	/// <summary>
	/// True while this cell's frame is in the combined mesh.
	/// </summary>
	bool frameMeshAdded = false;

	[SerializeField]
	protected MeshFilter p_liquidMesh;

	/// <summary>
	/// The liquid counterparts are not used in this class.
	/// </summary>
	protected CombineInstance p_combinedLiquidMeshInstance;
	protected bool liquidMeshAdded = false;

	protected S_Brick_Manager brickManager;

	/// <summary>
	/// Must run before SetMesh, Reset or RemoveFromArray, because it sets brickManager.
	/// </summary>
	public void Init(Vector2 _arrayIndex)
	{
		brickManager = S_Brick_Manager.instance();
		arrayIndex = _arrayIndex;
		brickManager.InsertIntoLiquidArray(arrayIndex, this);
		brickManager.SetPositionWithIndex(arrayIndex, p_thisTransform);
	}

	/// <summary>
	/// Registers the cell again at its stored index without moving it.
	/// </summary>
	public void Reset()
	{
		brickManager.InsertIntoLiquidArray(arrayIndex, this);
	}

	public override void SetMesh(bool hideRenderer = true)
	{
		int numberOfNeighbors = 0;

		// Neighbour order is up, right, down, left, and these positions are what the list below
		// records; an off-grid neighbour counts the same as a static one.
		Vector2[] neighborsIndexes = new Vector2[4];
		neighborsIndexes[0] = arrayIndex + Vector2.up;
		neighborsIndexes[1] = arrayIndex + Vector2.right;
		neighborsIndexes[2] = arrayIndex - Vector2.up;
		neighborsIndexes[3] = arrayIndex - Vector2.right;

		List<int> neighborsWithStaticElementsIndex = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			if (brickManager.CheckIfIndexIsStaticElement(neighborsIndexes[i]))
			{
				neighborsWithStaticElementsIndex.Add(i);
				numberOfNeighbors++;
			}
			else if (brickManager.CheckIfIndexOutOfBounds(neighborsIndexes[i]))
			{
				neighborsWithStaticElementsIndex.Add(i);
				numberOfNeighbors++;
			}
		}
			
		// The same index selects both frame and liquid mesh. For example, with only the cell below
		// blocked and no same liquid above, mesh 14 is used; with that liquid above, 2 plus side 2
		// gives mesh 4.
		switch (numberOfNeighbors)
		{
			case 0:
				// With no walls and the same liquid above, no frame is drawn.
				if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
				{
					p_frameMesh.sharedMesh = null;
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(0);
				}
				else
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(2);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(2);
				}
				break;
			case 1:
				if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(2 + neighborsWithStaticElementsIndex[0]);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(2 + neighborsWithStaticElementsIndex[0]);
				}
				else if (neighborsWithStaticElementsIndex.Contains(2))
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(14);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(14);
				}
				else if (neighborsWithStaticElementsIndex.Contains(1))
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(7);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(7);
				}
				else if (neighborsWithStaticElementsIndex.Contains(3))
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(11);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(11);
				}
				else
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(1);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(1);
				}
				break;
			case 2:
				// With two walls, the branch depends on whether the top is blocked; without a top
				// wall the same liquid above picks a different mesh.
				if (!neighborsWithStaticElementsIndex.Contains(0))
				{
					if (neighborsWithStaticElementsIndex.Contains(2))
					{
						if (neighborsWithStaticElementsIndex.Contains(1))
						{
							if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
							{
								p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(8);
								p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(8);
							}
							else
							{
								p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(18);
								p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(18);
							}
						}
						else if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
						{
							p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(9);
							p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(9);
						}
						else
						{
							p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(21);
							p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(21);
						}
					}
					else if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(12);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(12);
					}
					else
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(16);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(16);
					}
				}
				else
				{
					if (neighborsWithStaticElementsIndex.Contains(2))
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(13);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(13);
					}
					else if (neighborsWithStaticElementsIndex.Contains(1))
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(6);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(6);
					}
					else
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(10);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(10);
					}
					// This break and the one after it both leave the switch.
					break;
				}	break;
			case 3:
				// With three walls, the open side decides the mesh; if the top is open, liquid
				// above matters again.
				if (neighborsWithStaticElementsIndex.Contains(0))
				{
					if (neighborsWithStaticElementsIndex.Contains(1))
					{
						if (neighborsWithStaticElementsIndex.Contains(3))
						{
							p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(15);
							p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(15);
						}
						else
						{
							p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(17);
							p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(17);
						}
					}
					else
					{
						p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(20);
						p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(20);
					}
				}
				else if (brickManager.CheckIfLiquidElementOnIndexOfType(neighborsIndexes[0], elementType))
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(19);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(19);
				}
				else
				{
					p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(23);
					p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(23);
				}
				break;
			case 4:
				p_frameMesh.sharedMesh = brickManager.GetLiquidFrameMesh(22);
				p_liquidMesh.sharedMesh = brickManager.GetLiquidElementMesh(22);
				break;
		}

		if (!brickManager.isEditor)
		{
			// Before adding the new piece, the old one is removed so the frame is never in the
			// combined mesh twice.
			if (p_frameMesh != null && p_frameMesh.sharedMesh != null)
			{
				if (frameMeshAdded)
				{
					RemoveFromCombinedFrameMesh();
				}
				else
				{
					frameMeshAdded = true;
				}

				p_combinedFrameMeshInstance = brickManager.AddLiquidFrameMesh(p_frameMesh.sharedMesh, p_frameTransform);
				// The frame's own renderer stays hidden by default because the combined mesh draws
				// it.
				p_frameRenderer.enabled = !hideRenderer;
			}
			else if (frameMeshAdded)
			{
				RemoveFromCombinedFrameMesh();
				frameMeshAdded = false;
			}
		}
	}

	protected virtual void RemoveFromCombinedFrameMesh()
	{
		if(p_frameMesh != null)
		{
			// Removes the stored instance from the combined frame mesh.
			brickManager.RemoveLiquidFrameMesh(p_combinedFrameMeshInstance);
		}
	}

	public virtual IEnumerator OnLiquidTouch(float timeToWait, S_Mouse mouseScript)
	{
		yield return null;
	}

	public virtual void InstantiateSplashEffect()
	{

	}

	public override void RemoveFromArray()
	{
		// Leaves the liquid array and the combined frame mesh before the object is destroyed.
		brickManager.RemoveFromLiquidArray(arrayIndex);
		brickManager.RemoveLiquidFrameMesh(p_combinedFrameMeshInstance);
		Destroy(gameObject);
	}

	public virtual void ResetIsElectric() { }

	public virtual void SetIsElectric(bool valueToSet) { }

	/// <summary>
	/// The base liquid is never electric; the setters do nothing.
	/// </summary>
	public virtual bool GetIsElectric()
	{
		return false;
	}

	public override void DestroyObject()
	{
		RemoveFromArray();
	}

	public int GetMaxY()
	{
		return maxY;
	}

	public void SetMaxY(int _maxY)
	{
		maxY = _maxY;
	}
}
