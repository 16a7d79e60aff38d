// Stand-in for the TextMesh Pro asset's TMPro.TMP_FontAsset: a font asset that is only passed around; nothing drawn.
using UnityEngine;

namespace TMPro
{
	/// <summary>
	/// A TextMesh Pro font; the game only hands it to its dialogue box.
	/// </summary>
	public class TMP_FontAsset : ScriptableObject
	{
	}
}
