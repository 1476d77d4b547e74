/*
 * Pooled particle effect that follows a target Transform every frame. Create is called on the
 * template: it takes a pooled instance at the target's position, moves it into the target's scene,
 * scales it relative to the template and gives it a random roll. When the target is gone or Remove
 * is called, emission stops, and the instance returns to the pool once its particles have died
 * out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FollowingEffect : Poolable
{
    private Transform target;

    [SerializeField]
    private ParticleSystem particleSystem = default;
    private ParticleSystem.EmissionModule emissionModule;

    private const float sqrEffectCutoffDistancePerFrame = 100f;

    [SerializeField]
    private bool followRotation = default;

    private bool remove;

    private void Awake()
    {
        emissionModule = particleSystem.emission;
    }

    public FollowingEffect Create(Transform target, float scale = 1f, bool autoRemove = false)
    {
        FollowingEffect instance = GetInstanceFromPool(target.position) as FollowingEffect;
        SceneManager.MoveGameObjectToScene(instance.gameObject, target.gameObject.scene);
        // Scale is relative to the template's own scale.
        instance.transform.localScale = transform.localScale * scale;
        instance.transform.rotation = Math2D.AngleToRotation(Random.value * 360f);
        instance.target = target;
        instance.remove = autoRemove;
        instance.particleSystem.Play(true);
        return instance;
    }

    public void Remove()
    {
        // Guards against stopping more than once.
        if (remove) return; // Already removed
        particleSystem.Stop();
        remove = true;
    }

    public void Update()
    {
        if (target)
        {
            // Emission is off on any frame where the target is 10 units or more from the effect,
            // as after a teleport.
            emissionModule.enabled = (transform.position - target.position).sqrMagnitude < sqrEffectCutoffDistancePerFrame;

            transform.position = target.position;
            if (followRotation)
            {
                transform.rotation = target.rotation;
            }
        }
        else
        {
            Remove();
        }

        // Waits for the remaining particles to fade before returning to the pool.
        if (remove && !particleSystem.IsAlive())
        {
            Deinstantiate();
        }
    }
}
