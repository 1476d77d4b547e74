/// <summary>
/// The aggressiveness thresholds Enemy compares EnemySettings.aggresivenessTowardsOtherBreed with.
/// </summary>
public static class AggressivenesstowardsOtherBreedState
{
    /// <summary>
    /// Each name is a const alias of an EnemySettings.AggresivenessLevel value, so it can also
    /// serve as a switch case label or a default argument.
    /// </summary>
    public const EnemySettings.AggresivenessLevel Active = EnemySettings.AggresivenessLevel.ReactToDamage;
    public const EnemySettings.AggresivenessLevel Brave = EnemySettings.AggresivenessLevel.AttackAnyoneIfNoFoodIsAround;
    public const EnemySettings.AggresivenessLevel Paranoic = EnemySettings.AggresivenessLevel.FocusOnOtherFactionIfNearby;
}
