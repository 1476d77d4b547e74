/*
 * Reuses instances of prefabs instead of destroying and re-creating them. GetInstanceFromPool is
 * called on the prefab, which serves as the key into the static pool and count tables. It hands
 * out a queued instance or instantiates a new one that remembers its prefab. Deinstantiate on an
 * instance notifies onDespawned listeners. It then either disables the instance and queues it
 * under its prefab or, if the instance has no prefab, destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Poolable : MonoBehaviour {
    public static Dictionary<Poolable, Queue<Poolable>> pool = new Dictionary<Poolable, Queue<Poolable>>();
    /// <summary>
    /// Number of clones created per prefab that still exist; decremented in OnDestroy.
    /// </summary>
    public static Dictionary<Poolable, int> instanceCounts = new Dictionary<Poolable, int>();

    protected Poolable original;
    [SerializeField]
    protected bool deinstantiateOnLevelEnd;

    protected Vector3 OriginalScale { get; private set; }

    public static int GetInstanceCount(Poolable prefab) {
        if (!pool.ContainsKey(prefab)) {
            return 0;
        }

        // Clones currently in use. For example, 5 created with 2 waiting in the queue gives 3.
        return instanceCounts[prefab] - pool[prefab].Count;
    }

    public Poolable GetInstanceFromPool(Vector3 position) {
        return GetInstanceFromPool(position, Quaternion.identity);
    }

    public Poolable GetInstanceFromPool(Vector3 position, Quaternion rotation) {
        if (pool.ContainsKey(this)) {
            Queue<Poolable> queue = pool[this];
            Poolable result = null;
            // Skips queue entries whose objects were destroyed, since Unity compares those equal
            // to null.
            while (queue.Count > 0 && result == null) {
                result = queue.Dequeue();
            }
            if (result != null) {
                Transform transform = result.transform;
                transform.position = position;
                transform.rotation = rotation;
                // Reused instances get back the prefab scale recorded at first use, undoing any
                // scaling applied while they were active.
                transform.localScale = OriginalScale;
                result.EnableObject();
                result.inPool = false;
                return result;
            }
        } else {
            // The first request for this prefab registers its tables and records its scale.
            instanceCounts[this] = 0;
            pool[this] = new Queue<Poolable>();
            OriginalScale = transform.localScale;
        }
        Poolable newInstance = Instantiate(this, position, rotation);
        instanceCounts[this]++;
        // Without this link, Deinstantiate would destroy the clone instead of returning it to the
        // pool.
        newInstance.original = this;
        newInstance.OriginalScale = OriginalScale;
        return newInstance;
    }

    public event System.Action<Poolable> onDespawned;

    public void Deinstantiate() {
        // Prevents the same instance from being queued twice.
        if (inPool) {
            return;
        }
        onDespawned?.Invoke(this);
        // Listeners are dropped so they do not fire again after the instance is reused.
        onDespawned = null;
        if (original == null) {
            Destroy(gameObject);
        } else {
            inPool = true;
            pool[original].Enqueue(this);
            DisableObject();
        }
    }
 
    private bool inPool;

    protected virtual void DisableObject() {
        gameObject.SetActive(false);
    }

    protected virtual void EnableObject() {
        gameObject.SetActive(true);
    }

    private void OnDestroy() {
        if (original != null) {
            instanceCounts[original]--;
        }
    }

    public static void CleanupPoolablesOnLevelEnd() {
        Poolable[] poolables = FindObjectsOfType<Poolable>();
        foreach (Poolable poolable in poolables) {
            if (poolable.deinstantiateOnLevelEnd) {
                poolable.Deinstantiate();
            }
        }
    }
}
