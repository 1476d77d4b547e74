/*
 * Abstract poolable whose subclasses spawn a cloud at a pose with an owning Siphonophore.
 */
using UnityEngine;

public abstract class Cloud : Poolable
{
    public abstract Cloud Create(Vector3 position, Quaternion rotation, Siphonophore owner);
}
