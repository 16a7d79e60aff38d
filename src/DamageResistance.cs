/// <summary>
/// How much an enemy resists a damage type (EnemyScript.ApplyResistance): none takes full damage.
/// </summary>
public enum DamageResistance
{
	none,
	minor,
	half,
	major,
	full,
	twice
}
