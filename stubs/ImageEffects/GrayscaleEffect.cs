// Stand-in for Unity's standard-assets GrayscaleEffect (not available on .NET): a component the game keeps a reference to.
using UnityEngine;

/// <summary>
/// Empty here, so the camera image stays in colour; Unity's GrayscaleEffect renders it grey through
/// its ramp texture in OnRenderImage.
/// </summary>
public class GrayscaleEffect : ImageEffectBase
{
}
