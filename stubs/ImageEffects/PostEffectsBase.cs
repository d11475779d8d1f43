// Stand-in for the bases of Unity's standard-assets image effects (not available on .NET): nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}

public class ImageEffectBase : MonoBehaviour
{
}
