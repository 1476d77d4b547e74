/*
 * Collects transforms entering this trigger. When shouldLookAtFood is set, it turns smoothly
 * toward the nearest one still existing, or along the parent's right when none exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class EaterGraphic : MonoBehaviour
{
    [SerializeField] private bool shouldLookAtFood;

    private List<Transform> targets = new List<Transform>();

    private float targetRotation;
    private float currentRotation;
    private float rotationChangeVelocity;

    private Eater parent;

    private void OnEnable()
    {
        parent = GetComponentInParent<Eater>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // No filtering happens here, so every collider that enters counts, and one transform can
        // appear more than once.
        targets.Add(other.transform);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        targets.Remove(other.transform);
    }

    private void FixedUpdate()
    {
        if (shouldLookAtFood)
        {
            LookAtFood();
        }      
    }

    private void LookAtFood()
    {
        var position = transform.position;
        Transform closest = null;
        float closestDist = float.MaxValue;
        for (int i = 0; i < targets.Count; i++)
        {
            Transform target = targets[i];
            // Destroyed targets are skipped but stay in the list.
            if (!target) continue;

            var dist = Vector3.SqrMagnitude(position - target.position);

            // The first existing target is always accepted, then replaced only by a strictly
            // closer one.
            if (!closest || dist < closestDist)
            {
                closest = target;
                closestDist = dist;
            }
        }

        targetRotation = Math2D.AngleBetweenPoints(position, closest ? closest.position : position + transform.parent.right);
        // Eases toward the target angle with a one-second smoothing time, taking the shorter way
        // around.
        currentRotation = Mathf.SmoothDampAngle(currentRotation, targetRotation, ref rotationChangeVelocity, 1f);
        transform.rotation = Math2D.AngleToRotation(currentRotation);
    }
}
