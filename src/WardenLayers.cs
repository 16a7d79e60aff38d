/// <summary>
/// Physics layer numbers the weapons test and set. They agree with the layer table (LayerMask): the level's
/// geometry is on Level/LevelGeom and the player on Entities/Player; a weapon to pick up lies on the default layer,
/// where the player's Use finds it.
/// </summary>
public enum WardenLayers
{
	Collectible = 0,
	Player = 9,
	LevelStatic = 10,
	Enemy = 11,
	WeaponCollide = 12,
	EnemyBlock = 13,
	EnemyWeapon = 14
}
