/// <summary>
/// Marks an entity's head (WEntity.head): where it looks from and where others aim at it.
/// </summary>
public class WHeadHeight : WardenBehaviour
{
}
