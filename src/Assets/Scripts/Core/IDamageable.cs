/*
 * Damage target exposing its collider and owner; the damage source siphonophore is optional.
 */
using UnityEngine;

public interface IDamageable
{
    Collider2D GetCollider();
    Object GetOwner();
    void Damage(int amount, Siphonophore damageSource = null);
    bool IsAlive();
}
