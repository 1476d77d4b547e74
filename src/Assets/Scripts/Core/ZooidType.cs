/// <summary>
/// Zooid categories used for the growth groups, plus a separate Head kind.
/// </summary>
public enum ZooidType
{
    Movement,
    Utility,
    Structure,
    Combat,
    Head
}
