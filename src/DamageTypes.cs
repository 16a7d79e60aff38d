/// <summary>
/// The kind of a hit, passed to Hurt. Enemies resist stab, slash and smash by their DamageResistance; magical is
/// special-cased by boss hearts.
/// </summary>
public enum DamageTypes
{
	none,
	slash,
	stab,
	smash,
	magical
}
