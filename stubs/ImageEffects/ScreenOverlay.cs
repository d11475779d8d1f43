// Stand-in for Unity's standard-assets ScreenOverlay (not available on .NET): a component the game enables and tweens.
using UnityEngine;

public class ScreenOverlay : PostEffectsBase
{
	public float intensity = 1f;
}
