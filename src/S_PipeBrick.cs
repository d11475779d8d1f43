/*
 * A brick whose rotation hook is empty, so rotating it does no extra work.
 */
using UnityEngine;

public class S_PipeBrick : S_Brick
{
	protected override void OnBrickRotation()
	{
	}
}
