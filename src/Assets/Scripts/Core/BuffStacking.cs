/// <summary>
/// Members are implicitly numbered and Unity serializes enums as integers, so reordering changes
/// saved values.
/// </summary>
public enum BuffStacking
{
    /// <summary>
    /// If the buff's already active, reject the new buff
    /// </summary>
    DontStack,
    /// <summary>
    /// The buffs stack; the value and duration of the new buff will be added to the currently active buff
    /// </summary>
    Combine,
    /// <summary>
    /// The buffs stack; the value of the new buff will be added to the currently active buff,
    /// but the duration will be compared for the maximum
    /// </summary>
    Reset
}
