/*
 * Pooled visual stretched between two transforms. Initialize stores, in each transform's local
 * space, an offset pointing toward the other transform. UpdatePositions places the object at the
 * midpoint of the two offset points, turns it along the line between them and scales x to their
 * distance plus margin. It only follows the transforms while a caller keeps calling
 * UpdatePositions.
 */
using UnityEngine;

public class GraphicsConnector : Poolable
{
    public float margin = 0.1f;

    Transform transformA;
    Transform transformB;
    Vector3 offsetA;
    Vector3 offsetB;

    public GraphicsConnector Create(Transform transformA, Transform transformB, float offsetA, float offsetB)
    {
        var obj = GetInstanceFromPool(Vector3.zero) as GraphicsConnector;
        obj.Initialize(transformA, transformB, offsetA, offsetB);
        return obj;
    }

    public void Despawn()
    {
        Deinstantiate();
    }

    public void Initialize(Transform transformA, Transform transformB, float offsetA, float offsetB)
    {
        this.transformA = transformA;
        this.transformB = transformB;

        var aPosition = transformA.position;
        var bPosition = transformB.position;

        var p = bPosition - aPosition;
        var direction = p.normalized;

        // Offsets are stored in local space so they rotate with each transform; for example,
        // offsetA 0.05 puts A's end 0.05 units toward B.
        this.offsetA = Quaternion.Inverse(transformA.rotation) * (direction * offsetA);
        this.offsetB = Quaternion.Inverse(transformB.rotation) * ((-direction) * offsetB);
    }

    public void UpdatePositions()
    {
        var aPosition = transformA.position + transformA.rotation * offsetA;

        Debug.DrawLine(aPosition, transformA.position);

        var bPosition = transformB.position + transformB.rotation * offsetB;

        var difference = aPosition - bPosition;

        transform.rotation = Math2D.LookRotation(difference);
        transform.position = (aPosition + bPosition) / 2;

        // With margin 0.1 and a 2-unit gap, the x scale becomes 2.2.
        transform.localScale = new Vector3(difference.magnitude * (1 + margin), 1, 1);
    }
}
