// Stand-in for Unity's UnityEngine.Light: intensity, range and shadow strength kept, nothing lit.
namespace UnityEngine
{
	/// <summary>Lights nothing; keeps its settings.</summary>
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;

		public float range { get; set; } = 10f;

		public float shadowStrength { get; set; } = 1f;
	}
}
