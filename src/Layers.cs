/// <summary>
/// Physics layer numbers set on targets and tested by foliage. Attackable is the layer weapons hurt (WardenLayers.Enemy);
/// VulnerableBoss is the one they clank on (WardenLayers.EnemyBlock).
/// </summary>
public enum Layers
{
	Attackable = 11,
	VulnerableBoss = 13,
	SwayCollider = 19,
	HazardMask_Grass = 20
}
