/*
 * A jelly brick. On Awake it caches materials from four fixed tile renderers. On placement it
 * stops its animation, resets scale to 1 and, outside the editor, counts a jelly build stat.
 */
using UnityEngine;

public class S_RubberBrick : S_Brick
{
	[SerializeField]
	protected Renderer[] p_brickTileRenderers = new Renderer[4];

	/// <summary>
	/// This replaces the base Awake and calls InitBricksList and CheckRotationIndex itself. It
	/// needs all four renderers assigned.
	/// </summary>
	public override void Awake()
	{
		InitBricksList();
		CheckRotationIndex();
		
		for(int i = 0; i < 4; i++)
		{
	        p_brickMaterials[i] = p_brickTileRenderers[i].material;
		}
	}

	public override void InsertIntoActiveField(
		BrickStatus newStatus = BrickStatus.JUST_CREATED, 
		bool updateStats = false)
	{
		  if(!S_Brick_Manager.instance().isEditor && updateStats)
		  {
		  	S_StatsInLevel.instance().IncreaseStat(S_StatsManager.StatTypes.BRICKS_JELLY_BUILDED, 1);
		  }
		  animation.Stop();
		  // Scale is forced back to 1 after the animation stops, so the placed brick has its
		  // unscaled size.
		  p_thisTransform.localScale = new Vector3(1f, 1f, 1f);
		  base.InsertIntoActiveField(newStatus, updateStats);
	}
}
