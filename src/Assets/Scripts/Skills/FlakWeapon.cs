/*
 * Skill that fires one full-damage projectile straight ahead and a fan of half-damage projectiles
 * around it. It then pushes the zooid backward, plays a scale animation and plays a sound.
 * ActivateSkill simply calls Fire. Projectiles inherit extra velocity only when the body is moving
 * forward.
 */
using UnityEngine;

public class FlakWeapon : ZooidComponent, ISkillProvider
{
    public const float ProjectileSpreadRadius = 30;

    [SerializeField]
    private Projectile projectile;

    [SerializeField]
    private Projectile weakProjectile;

    public int weakProjectileCount = 2;

    [SerializeField]
    private Skill skill;

    [SerializeField]
    float recoilForce = 1000;

    AudioSource audio;

    [SerializeField]
    AnimationCurve shootingScaleCurve;

    protected override void OnEnable()
    {
        base.OnEnable();
        audio = GetComponent<AudioSource>();
    }

    public void Fire()
    {
        var body = Zooid.rig;

        var headDirection = body.GetRelativeVector(Vector2.right);

        // The dot product of unit velocity and head direction is clamped to 0..1. Moving straight
        // ahead adds twice the body velocity; moving sideways or backward adds nothing.
        var bonusVelocity = body.velocity * Mathf.Clamp01(Vector2.Dot(body.velocity.normalized, headDirection)) * 2;

        float angleBetweenWeakProjectiles = ProjectileSpreadRadius / weakProjectileCount;

        float angle = transform.eulerAngles.z;

        int damage = Mathf.RoundToInt(Zooid.stats.rangedDamage.Value);

        // With weakProjectileCount 2, halfCount is 1 and the spacing is 15 degrees, so the loop
        // runs i = -1 and 1 and fires at angle-15 and angle+15.
        int halfCount = weakProjectileCount / 2;

        CreateProjectile(projectile, angle, bonusVelocity, damage);

        for (int i = -halfCount; i <= halfCount; i++)
        {
            if (i == 0)
                continue;

            // Integer division rounds down, so 5 damage gives 2 per weak projectile.
            int partialDamage = damage / 2;

            float projectileAngle = angle + angleBetweenWeakProjectiles * i;

            CreateProjectile(weakProjectile, projectileAngle, bonusVelocity, partialDamage);
        }

        // Recoil pushes along the body's local left, opposite to the firing direction.
        Zooid.rig.AddRelativeForce(Vector2.left * recoilForce);

        Zooid.Graphics.AnimateScale(shootingScaleCurve, 0);

        audio.Play();
    }

    void CreateProjectile(Projectile prefab, float angle, Vector2 bonusVelocity, int damage)
    {
        prefab.Create(transform.position, angle, bonusVelocity, siphonophore, damage);
    }

    public void ActivateSkill()
    {
        Fire();
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
