/*
 * Skill provider that applies a debuff to at most maxTargetCount zooids of other siphonophores
 * within a radius of 2, picking them in random order. Candidates come from an overlap on the zooid
 * layer, capped at 32 colliders. Zooids that already carry the debuff are skipped, and the cast
 * effect plays even when nothing is hit.
 */
using UnityEngine;

/// <summary>
/// Applies a buff to surrounding Siphonophores.
/// </summary>
public class Volter : ZooidComponent, ISkillProvider
{
    [SerializeField] Skill skill;
    [SerializeField] Buff debuff;
    [SerializeField] SimpleEffect castEffect;
    const float radius = 2f;
    int maxTargetCount = 3;
    Collider2D[] overlapColliders = new Collider2D[32];

    public void ActivateSkill()
    {
        int overlapCount = Physics2D.OverlapCircleNonAlloc(transform.position, radius, overlapColliders,
            GameLayers.ZooidLayerMask);

        int cellsCount = 0;
        int remaining = overlapCount;

        // This is a partial Fisher–Yates shuffle: each pass picks a random index in the unvisited
        // prefix and swaps it to the end, so each collider is visited at most once. For example,
        // with 3 hits the first pick is from 0..2 and is moved to slot 2.
        while (remaining > 0)
        {
            remaining -= 1;
            int random = Random.Range(0, remaining + 1);

            Collider2D selected = overlapColliders[random];
            overlapColliders[random] = overlapColliders[remaining];
            overlapColliders[remaining] = selected;

            Zooid zooid = selected.GetComponent<Zooid>();
            if (zooid == null)
                continue;

            if (zooid.Siphonophore != this.siphonophore && !zooid.BuffManager.HasBuff(debuff))
            {
                zooid.BuffManager.AddBuff(debuff);
                cellsCount += 1;
                if (cellsCount >= maxTargetCount)
                    break;
            }
        }

        DebugUtils.DrawCircle(transform.position, radius, 2f);
        castEffect.Create(transform.position, radius);
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
