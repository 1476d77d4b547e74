/*
 * Pooled shell that lives for a set time and strips the listed buffs from its zooid on every
 * physics step. When it dies, it notifies listeners, spawns a destroy effect and returns to the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shell : Poolable
{
    [SerializeField]
    private float lifetime = 5.0f;
    [SerializeField]
    private SimpleEffect destroyEffect;
    [SerializeField]
    private List<Buff> buffsToRemove;
    public event System.Action onDeath;
    private Zooid owner;

    private float timer;
    public Shell Create(Vector3 position, float angle, Zooid creator)
    {

        Shell shell = GetInstanceFromPool(position) as Shell;

        shell.transform.eulerAngles = new Vector3(0, 0, angle);
        shell.owner = creator;
        // The negative start delays expiry by 0.1 s per unit of distance from the siphonophore
        // position plus up to 0.05 s, so a zooid 3 units out keeps its shell about 0.3–0.35 s
        // longer.
        float randomness = Random.value * 0.05f + 0.1f * (creator.rig.position - creator.Siphonophore.Position).magnitude;
        shell.timer = -randomness;
        return shell;
    }
    public void FixedUpdate()
    {
        timer += Time.fixedDeltaTime;
        foreach (var buff in buffsToRemove)
        {
            owner.BuffManager.RemoveBuff(buff);
        }
        if (timer > lifetime)
        {
            Die();
        }
    }
    public Object GetOwner()
    {
        return owner.Siphonophore;
    }

    public void Die()
    {
        onDeath?.Invoke();
        // Cleared so that subscribers do not carry over to the next pooled use.
        onDeath = null;
        destroyEffect.GetInstanceFromPool(transform.position);
        Deinstantiate();
    }
}
