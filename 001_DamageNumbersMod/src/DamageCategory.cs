/// <summary>
/// Classifies damage by its source; Ignored is zero, the enum's default value.
/// </summary>
public enum DamageCategory
{
    Ignored = 0,
    PlayerDirect = 1,
    PlayerProjectileExplosion = 2,
    PlayerMolotov = 3,
    PlayerRobotic = 4,
    Bleed = 5,
    Environment = 6,
    Other = 7
}
