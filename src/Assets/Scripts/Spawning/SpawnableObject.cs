/*
 * Describes something a spawner can place: the prefab, its Poolable component if it has one, and a
 * rough radius used to test for room before spawning. Spawn takes a pooled instance or
 * instantiates the prefab, then returns a handle that knows how to undo it.
 */
using UnityEngine;

public struct SpawnableObject {
    private GameObject target;
    private Poolable poolable;

    private float radius;

    public SpawnableObject(GameObject target) {
        this.target = target;
        poolable = target.GetComponent<Poolable>();

        // find collider
        Vector2 extents = Vector2.zero;
        var collider = target.GetComponent<Collider2D>();
        if (collider as CircleCollider2D != null)
        {
            radius = (collider as CircleCollider2D).radius;
        }
        else
        {
            // Without a circle collider, the radius is half the length of the renderer's bounds
            // extents; for example, extents (2, 1) give about 1.12.
            var r = target.GetComponent<Renderer>();
            if (r == null)
                r = target.GetComponentInChildren<Renderer>();
            radius = (r.bounds.extents).magnitude * 0.5f;
        }
    }

    public SpawnedObjectInstance Spawn(Vector3 pos, Quaternion rotation) {
        GameObject instance;
        if (poolable != null) {
            instance = poolable.GetInstanceFromPool(pos, rotation).gameObject;
        } else {
            instance = Object.Instantiate(target, pos, rotation);
        }

        return new SpawnedObjectInstance(instance, poolable != null);
    }

    public bool Overlaps(Vector2 position, float angle, float scale, LayerMask layerMask) {
        return Physics2D.OverlapCircle(position, radius * scale) != null;
    }

}
