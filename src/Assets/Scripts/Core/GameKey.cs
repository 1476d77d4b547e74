/// <summary>
/// Logical game inputs: four directions, strafing, growth-mode actions and confirmation.
/// </summary>
public enum GameKey
{
    Up,
    Down,
    Left,
    Right,
    GrowthToggle,
    Strafe,
    GrowthMovementZooids,
    GrowthUtilityZooids,
    GrowthStructureZooids,
    GrowthCombatZooids,
    GrowthPickZooidToGrow,
    GrowthUngrow,
    Confirm
}
