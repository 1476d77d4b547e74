/*
 * Pooled cloud that is launched with an impulse and, on each physics step until its duration ends,
 * drags moving bodies within its radius and pushes other clouds apart. The drag opposes velocity
 * and is scaled by two curves, one over distance ratio and one over age. At the end it runs one
 * last check, stops, turns kinematic and halts its particles. It returns to the pool once the
 * particles have died.
 */
using System.Collections.Generic;
using UnityEngine;

public class MuckCloud : Cloud {
    public float duration = 5;
    public float cloudSpeed = 1;
    public float radius = 1;
    public float dragRatio = 0.2f;

    public Siphonophore owner;

    public Buff poisonDebuff;

    private float colliderCheckTime = float.MinValue;
    private float colliderCheckInterval = 0.01f;
    private float startTime = float.MinValue;
    private bool active = false;
    private Collider2D[] overlapResults = new Collider2D[16];

    public AnimationCurve dragPerDistanceRatio;
    public AnimationCurve dragPerAgeRatio;

    private new ParticleSystem particleSystem;
    private Rigidbody2D rig;

    private static float currentFixedUnscaledTime;

    private void Awake() {
        this.rig = GetComponent<Rigidbody2D>();
        this.particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// cloudSpeed is read from the object Create is called on, while all state is reset on the
    /// returned pooled instance.
    /// </summary>
    public override Cloud Create(Vector3 position, Quaternion rotation, Siphonophore owner) {
        MuckCloud cloud = GetInstanceFromPool(position, rotation) as MuckCloud;
        cloud.owner = owner;
        cloud.startTime = Time.time;

        cloud.particleSystem.Play();
        cloud.rig.isKinematic = false;
        cloud.rig.AddRelativeForce(Vector3.right * 5 * this.cloudSpeed, ForceMode2D.Impulse);

        // Pooled instances keep old values, so timing and the active flag are reset here.
        cloud.colliderCheckTime = float.MinValue;
        cloud.active = true;

        return cloud;
    }

    private void FixedUpdate() {
        float timeElapsed = Time.time - startTime;
        float normalizedAge = timeElapsed / this.duration;

        if(normalizedAge < 1) {

            CheckCollisions(normalizedAge);
            this.colliderCheckTime = Time.time;
        }

        // The last check runs once with normalizedAge ≥ 1, and the age curve is evaluated past its
        // end.
        if(normalizedAge >= 1) {
            if(this.active) {
                CheckCollisions(normalizedAge);
                this.rig.velocity = Vector2.zero;
                this.rig.isKinematic = true;
                this.particleSystem.Stop();
                this.active = false;
            }
            // Deinstantiate waits for the remaining particles to finish.
            if(!this.particleSystem.IsAlive()) {
                this.Deinstantiate();
            }
        }
    }

    static HashSet<Rigidbody2D> affectedBodies = new HashSet<Rigidbody2D>();

    private void CheckCollisions(float normalizedAge) {
        if(!this.active) {
            return;
        }

        // Results are capped at the 16-entry buffer; extra colliders are ignored.
        int count = Physics2D.OverlapCircleNonAlloc(this.rig.position, this.radius, this.overlapResults, 171521);
        for(int i = 0; i < count; i++) {
            var collider2D = this.overlapResults[i];
            var body = collider2D.attachedRigidbody;
            if(body == null) {
                continue;
            }
            var velocity = body.velocity;
            var velocityMag = velocity.magnitude;
            // Non-cloud bodies slower than 0.5 are skipped. This also keeps velocityMag nonzero
            // for the division below.
            if(collider2D.gameObject.layer != GameLayers.CloudLayer && velocityMag < 0.5f) {
                continue;
            }
            var positionDiff = body.position - this.rig.position;
            var distance = positionDiff.magnitude;
            var closenessRatio = distance / this.radius;
            var dragAmount = this.dragPerDistanceRatio.Evaluate(closenessRatio) * this.dragPerAgeRatio.Evaluate(normalizedAge);

            Vector2 forceToApply = Vector2.zero;
            if(collider2D.gameObject.layer == GameLayers.CloudLayer) {
                // Clouds are pushed outward; e.g. at half the radius the force is 0.5 × 10 = 5.
                forceToApply = positionDiff.normalized * (1f - closenessRatio) * 10;
            } else {
                Vector2 velocityDirection = velocity / velocityMag;
                // E.g. speed 0.5 gives 1.5³ = 3.375. Any speed above about 0.71 hits the cap of 5.
                float velocityFactor = Mathf.Min(Mathf.Pow(velocityMag + 1f, 3f), 5f);
                Vector2 forceAmount = velocityDirection * velocityFactor;
                forceToApply = -forceAmount;
            }

            // Scaled by fixedDeltaTime, so the drag rate does not depend on the physics step
            // length.
            body.AddForce(forceToApply * this.dragRatio * dragAmount * Time.fixedDeltaTime);
        }
    }
}
