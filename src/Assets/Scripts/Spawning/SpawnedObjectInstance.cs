/*
 * Handle to one spawned object. It keeps the Poolable only when the object came from a pool, so
 * Despawn returns it there and otherwise destroys it.
 */
using UnityEngine;

public struct SpawnedObjectInstance {
    public GameObject obj;
    private Poolable poolable;

    public SpawnedObjectInstance(GameObject target, bool isPoolable) {
        this.obj = target;
        if (isPoolable) {
            this.poolable = target.GetComponent<Poolable>();
        } else {
            this.poolable = null;
        }
    }

    public void Despawn() {
        if (poolable != null) {
            poolable.Deinstantiate();
        } else {
            Object.Destroy(obj);
        }
    }
}
