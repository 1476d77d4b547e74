/*
 * Serializable enemy behavior settings: how strongly it reacts to another breed, whether it
 * attacks its own faction, and three distances for aggro, food checks and spreading out.
 */
using UnityEngine;

[System.Serializable]
public struct EnemySettings
{
    public enum AggresivenessLevel
    {
        IgnoreDamage,
        ReactToDamage,
        AttackAnyoneIfNoFoodIsAround,
        FocusOnOtherFactionIfNearby,
        FocusOnOtherFactionAlways
    }

    public AggresivenessLevel aggresivenessTowardsOtherBreed;
    public bool attackOwnFaction;
    public float aggroRange;
    public float foodCheckRange;
    public float spreadOutDistance;
}
