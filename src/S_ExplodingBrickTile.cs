/*
 * A tile of an exploding brick: a mouse touch arms the brick, and destroying the tile arms it and
 * remaps its area, moving the counter first if this tile carries it.
 */
using UnityEngine;

public class S_ExplodingBrickTile : S_BrickTile
{
    [SerializeField]
    private S_ExplodingBrick p_explodingBrickScript;
    [SerializeField]
    private bool p_linkedToCounter = false;

    public override S_Mouse.MouseState OnMouseTouch(MouseTouch touchType, S_Mouse mouseScript)
    {
		// Later touches still start ArmBomb, which returns at once because the brick is already
		// armed.
		StartCoroutine(p_explodingBrickScript.ArmBomb());

		return base.OnMouseTouch(touchType, mouseScript);
	}

	public override void OnTileDestroy(TileDestroyType howDestroyed)
	{
		if (p_linkedToCounter)
		{
			p_explodingBrickScript.StartRepositionAndArmCoroutine();
		}
		else
		{
			p_explodingBrickScript.StartArmCoroutine();
		}

		p_explodingBrickScript.StartMapExplodeAreaCoroutine();
		base.OnTileDestroy(howDestroyed);
	}

	public void SetLinkedToCounter(bool isLinked)
    {
        p_linkedToCounter = isLinked;
    }
}
