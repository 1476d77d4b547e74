/*
 * While the siphonophore lacks nutrition or health, pulls nearby food rigidbodies toward the
 * living, unstunned zooid and pushes the zooid by the opposite total force. pullFood is recomputed
 * on enable, on nutrition changes and on the zooid's death.
 */
using UnityEngine;

public class Eater : ZooidComponent
{
    [SerializeField] private float magnetRadius = 1.0f;
    [SerializeField] private float magnetForce = 3.0f;

    /// <summary>
    /// Reused buffer: at most four food colliders are pulled per step.
    /// </summary>
    private Collider2D[] colliderOverlapArray = new Collider2D[4];

    private bool pullFood;

    protected override void OnEnable()
    {
        base.OnEnable();
        siphonophore.onNutritionChanged += ToggleFoodMagnet;

        Zooid.onDeath += ToggleFoodMagnet;
        ToggleFoodMagnet();
    }

    private void FixedUpdate()
    {
        if (!Zooid.Alive) return;
        // pullFood is not refreshed when stun changes, so liveness and stun are rechecked every
        // step.
        if (Zooid.Stunned) return;
        if (!pullFood) return;

        float multiplier = Zooid.stats.foodPull.Value;

        float radius = magnetRadius * multiplier;
        Vector2 origin = Zooid.rig.position;
        int count = Physics2D.OverlapCircleNonAlloc(origin, radius, colliderOverlapArray, GameLayers.FoodLayerMask);
        
        bool foundFood = false;
        Vector2 compensationForce = Vector2.zero;

        for (int i = 0; i < count; i++)
        {
            Collider2D c = colliderOverlapArray[i];
            Rigidbody2D food = c.attachedRigidbody;
            if (food != null)
            {
                // Pull grows with distance, e.g. magnetForce 3, multiplier 1, radius 1 and food
                // 0.5 away gives 1.5, rising to 3 at the edge.
                var force = (origin - food.position) * magnetForce * multiplier / radius;
                food.AddForce(force);
                compensationForce += force;
                foundFood = true;
            }
        }

        if (foundFood)
        {
            // Equal and opposite, so the zooid and its food get no added net force.
            Zooid.rig.AddForce(-compensationForce);
        }
    }

    private void OnDisable()
    {
        siphonophore.onNutritionChanged -= ToggleFoodMagnet;
        Zooid.onDeath -= ToggleFoodMagnet;
    }

    private void ToggleFoodMagnet()
    {
        pullFood = (siphonophore.Nutrition < siphonophore.MaxNutrition || siphonophore.TotalHealthDeficit > 0) && !Zooid.Stunned && Zooid.Alive;
    }
}
