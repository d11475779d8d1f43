// Stand-in for Unity's standard-assets SunShafts (not available on .NET): a component the game enables and tweens.
using UnityEngine;

public class SunShafts : PostEffectsBase
{
	public float sunShaftIntensity = 1.15f;
}
