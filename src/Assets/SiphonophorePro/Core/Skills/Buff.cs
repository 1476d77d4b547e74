/*
 * Data asset for a timed buff: how long it lasts, how a repeat application stacks, an optional
 * stat bonus, start and ongoing effects, periodic damage and extra drag, read by
 * BuffManager.ActiveBuff.
 */
using UnityEngine;

[System.Serializable]
public class Buff : ScriptableObject
{
    public float duration;
    public BuffStacking stackingType;

    public bool appliesStats;
    public ZooidStats stats;

    public bool appliesInitialEffect;
    public FollowingEffect initialEffect;

    public bool appliesEffect;
    public FollowingEffect followingEffect;

    public ZooidType[] affectedZooidTypes;

    public bool dealsDamageOverTime;
    public int damageOverTime;
    public float damageOverTimeInterval;
    /// <summary>
    /// When false, a damage tick is capped so that it leaves the target with 1 health.
    /// </summary>
    public bool damageOverTimeIsLethal = true;
    public float drag;
}
