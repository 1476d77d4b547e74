/*
 * Melee claw for a zooid. ActivateSkill only fires the Animator's Attack trigger. The hit happens
 * in DealDamage: it damages living IDamageables inside a circle at attackPoint whose owner differs
 * from the zooid's, then pushes the zooid forward and plays its sound.
 */
using UnityEngine;

public class ClawWeapon : ZooidComponent, ISkillProvider
{
    [SerializeField] private float attackRadius = 0.6f;
    [SerializeField] private Transform attackPoint;
    [SerializeField] private Skill skill;

    private Animator animator;

    /// <summary>
    /// Reused buffer: OverlapCircleNonAlloc reports at most five colliders per hit and ignores the
    /// rest.
    /// </summary>
    private Collider2D[] overlapResults = new Collider2D[5];

    private int attackTriggerId = Animator.StringToHash("Attack");

    private AudioSource audioSource;

    /// <summary>
    /// Rounds the meleeDamage stat to the nearest int, e.g. 7.6 becomes 8.
    /// </summary>
    public int Damage => Mathf.RoundToInt(Zooid.stats.meleeDamage.Value);

    protected override void OnEnable()
    {
        base.OnEnable();
        animator = GetComponent<Animator>();

        audioSource = GetComponent<AudioSource>();
    }

    public void DealDamage()
    {
        if (!Zooid.Alive) return;
        int nInOverlapArea = Physics2D.OverlapCircleNonAlloc((Vector2)attackPoint.position, attackRadius, overlapResults, GameLayers.SolidsLayerMask);
        for (int i = 0; i < nInOverlapArea; i++)
        {
            IDamageable damageable = overlapResults[i].gameObject.GetComponent<IDamageable>();
            if (damageable != null)
            {
                if (!damageable.IsAlive()) continue;
                if (damageable.GetOwner() == Zooid.GetOwner()) continue;

                DebugUtils.DrawCross(overlapResults[i].transform.position, 1, Color.red);
                damageable.Damage(Damage, siphonophore);
            }
        }

        // The lunge is applied along the zooid's local right; with a fixed step of 0.02 s it is
        // 1200 / 30 = 40.
        Zooid.rig.AddRelativeForce(Vector2.right * 1200 / (Time.fixedDeltaTime * 1500));
        audioSource.Play();
    }

    public void ActivateSkill()
    {
        animator.SetTrigger(attackTriggerId);
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
