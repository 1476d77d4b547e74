/*
 * Tracks the buffs active on one zooid, at most one entry per Buff asset. AddBuff either creates
 * an ActiveBuff with an absolute end time and applies its stats, effects and drag at once, or
 * stacks onto the existing entry for that asset. FixedUpdate ticks every entry's periodic damage
 * and then removes each expired one. RemoveBuff ends a buff early. Both removal paths call
 * DeactivateBuff before dropping the entry, so its effects and stats are undone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffManager : ZooidComponent
{
    public List<ActiveBuff> activeBuffs = new List<ActiveBuff>();


    private void FixedUpdate()
    {
        // Walks backwards so that RemoveAt(i) only shifts entries that have already been visited.
        for (int i = activeBuffs.Count - 1; i >= 0; i--)
        {
            activeBuffs[i].TickBuff();

            if (activeBuffs[i].ShouldDeactivate())
            {
                activeBuffs[i].DeactivateBuff();
                activeBuffs.RemoveAt(i);
            }
        }
    }

    public void AddBuff(Buff buff)
    {
        ActiveBuff existingBuff = GetActiveBuffFromList(buff);

        if (existingBuff == null)
        {
            // The end time is absolute game time, compared later against Time.time in
            // ShouldDeactivate.
            existingBuff = new ActiveBuff(buff, Time.time + buff.duration, Zooid);
            
            existingBuff.ActivateBuff();
            activeBuffs.Add(existingBuff);

        }
        else
        {
            // Applying an asset that is already active never adds a second entry; StackBuff
            // changes only its end time.
            existingBuff.StackBuff();
        }
    }

    public bool HasBuff(Buff buff)
    {
        return GetActiveBuffFromList(buff) != null;
    }

    public void RemoveBuff(Buff target)
    {
        for (int i = activeBuffs.Count - 1; i >= 0; i--)
        {
            if (activeBuffs[i].buff == target)
            {
                activeBuffs[i].DeactivateBuff();
                activeBuffs.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Matches by Buff asset reference and returns the first hit, or null when the asset is not
    /// active.
    /// </summary>
    private ActiveBuff GetActiveBuffFromList(Buff wanted)
    {
        foreach (ActiveBuff active in activeBuffs)
        {
            if (active.buff == wanted)
            {
                return active;
            }
        }
        return null;
    }

    [System.Serializable]
    public class ActiveBuff
    {
        public Buff buff;
        public float deactivationTime;
        private float nextDamageTime;

        private FollowingEffect buffEffect;

        private Zooid target;

        public ActiveBuff(Buff b , float deactivationTime, Zooid target)
        {
            this.buff = b;
            this.target = target;
            this.deactivationTime = deactivationTime;
            // The first damage tick is due one interval after creation, not immediately.
            this.nextDamageTime = Time.time + buff.damageOverTimeInterval;
        }

        public bool ShouldDeactivate()
        {
            // Strictly greater, so the buff is still active on the exact deactivation instant.
            return Time.time > deactivationTime;
        }

        public void ActivateBuff()
        {
            if (buff.appliesInitialEffect)
            {
                // The initial effect's result is not kept, while the following effect's instance
                // is stored so that DeactivateBuff can remove it.
                buff.initialEffect.Create(target.transform, target.transform.lossyScale.x, true);
            }

            if (buff.appliesEffect)
            {
                buffEffect = buff.followingEffect.Create(target.transform, 1, false);
            }

            if (buff.appliesStats)
            {
                int previous = target.MaxHealth;
                target.stats = target.stats + buff.stats;
                // Health rises by the gain in MaxHealth, e.g. MaxHealth 10 to 15 adds 5 health, so
                // the current-to-max gap stays the same.
                int diff = target.MaxHealth - previous;
                target.Health += diff;
                
            }

            // Drag is added only to a living target; DeactivateBuff subtracts it under the same
            // condition.
            if (buff.drag > 0 && target.IsAlive())
            {
                target.rig.drag += buff.drag;
            }
        }

        public void DeactivateBuff()
        {
            if (buff.appliesEffect)
            {
                buffEffect.Remove();
            }

            if (buff.appliesStats)
            {
                target.stats = target.stats - buff.stats;
            }

            if (buff.drag > 0 && target.IsAlive())
            {
                target.rig.drag -= buff.drag;
            }
        }

        public void TickBuff()
        {
            if (buff.dealsDamageOverTime)
            {
                // At most one tick per FixedUpdate, and the next one is scheduled from the current
                // time, not from the previous due time.
                if (Time.time > nextDamageTime)
                {
                    int damage = buff.damageOverTime;
                    int health = target.Health;

                    // Limit Damage to not be lethal
                    if (!buff.damageOverTimeIsLethal && damage >= health)
                    {
                        // Example: damageOverTime 5 against 3 health gives damage 2, leaving 1
                        // health.
                        damage = health - 1;
                    }

                    target.Damage(damage, null);
                    nextDamageTime = Time.time + buff.damageOverTimeInterval;
                }
            }
        }

        public void StackBuff()
        {
            switch (buff.stackingType)
            {
                // Combine adds a full duration to the remaining time, e.g. 2 s left with duration
                // 5 becomes 7 s. Reset restarts at 5 s. Any other stacking value leaves the end
                // time unchanged.
                case BuffStacking.Combine:
                    this.deactivationTime += buff.duration;
                    break;
                case BuffStacking.Reset:
                    this.deactivationTime = Time.time + buff.duration;
                    break;
            }
        }
    }
}
