/*
 * Damages damageable objects that hit it, playing one cut effect per damage point on the victim.
 * Non-damageable hits show a chip effect at the contact point, except on the food layer. Dead
 * targets and zero-damage results are ignored.
 */
using UnityEngine;

public class EnvironmentSpike : MonoBehaviour {
    public float spikeDamage;

    [SerializeField]
    private FollowingEffect cutEffectPrefab;
    [SerializeField]
    private SimpleEffect chipEffectPrefab;

    /// <summary>
    /// A one-slot buffer; only the first contact point is read.
    /// </summary>
    private ContactPoint2D[] contacts = new ContactPoint2D[1];

    public void OnCollisionEnter2D(Collision2D coll)
    {
        IDamageable damageable = coll.gameObject.GetComponent<IDamageable>();
        int damage = CalculateDamage(coll.relativeVelocity.magnitude);
        if (damage < 1)
            return;
        if (damageable != null)
        {
            if (!damageable.IsAlive())
                return;
            DealDamage(damageable, damage);
        }
        else
        {
            //layer 11 - no visible particles
            if (coll.gameObject.layer != GameLayers.FoodLayer)
            {
                coll.GetContacts(contacts);
                chipEffectPrefab.Create(contacts[0].point, 1);
            }
        }
    }

    private void DealDamage(IDamageable damageable, int damage)
    {
        // The cut effect follows the victim's transform, so it plays only when the damageable is a
        // MonoBehaviour.
        MonoBehaviour monoBehaviour = damageable as MonoBehaviour;
        if (monoBehaviour)
        {
            for (int i = 0; i < damage; ++i) {
                cutEffectPrefab.Create(monoBehaviour.transform, 1, true);
            }
        }
        damageable.Damage(damage);
    }

    private int CalculateDamage(float impactVelocity)
    {
        float killVelocity = 2;
        float strongestImpactKillVelocityDiff = 6;
        float weakestImpactDamage = 2;
        float strongestImpactDamage = 4;

        // Speeds above 8 give 4 × spikeDamage and any lower speed gives 2 × spikeDamage,
        // truncated. For example, spikeDamage 1.5 gives 6 or 3; below 0.5 the result is 0 and the
        // hit is ignored.
        float impactTestVelocity = Mathf.Max(0, impactVelocity - killVelocity);
        float damage = impactTestVelocity > strongestImpactKillVelocityDiff
            ? strongestImpactDamage
            : weakestImpactDamage;
        damage *= spikeDamage;
        return (int)damage;
        
    }
}
