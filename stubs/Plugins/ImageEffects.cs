// Stand-in for the Standard Assets Effects package's UnityStandardAssets.ImageEffects (PostEffectsBase, ImageEffectBase,
// Antialiasing, DepthOfField, Grayscale): the camera effects' settings are kept, nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>The base of the post effects that check their shaders' support; nothing here.</summary>
	public class PostEffectsBase : MonoBehaviour
	{
	}

	/// <summary>The base of the simple image effects that draw with one material; nothing here.</summary>
	public class ImageEffectBase : MonoBehaviour
	{
	}

	/// <summary>Anti-aliasing post effect; switched on and off with enabled.</summary>
	public class Antialiasing : PostEffectsBase
	{
	}

	/// <summary>Depth-of-field post effect: the distance in focus and the depth of the sharp area.</summary>
	public class DepthOfField : PostEffectsBase
	{
		public float focalLength = 10f;
		public float focalSize = 0.05f;
	}

	/// <summary>Greyscale image effect: how far the picture is drained of colour (0 to 1).</summary>
	public class Grayscale : ImageEffectBase
	{
		public float intensity;
	}
}
