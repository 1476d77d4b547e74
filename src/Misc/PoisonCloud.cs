/*
 * Pooled cloud that drifts with random impulses and poisons zooids along its path by
 * circle-casting between sampled positions. Every 0.125 s while active it casts from its current
 * position and queues that position. After an initial 0.85 s delay, queued positions are dequeued
 * one at a time and cast again, so the trail keeps poisoning after the cloud has moved on. Each
 * zooid poisoned uses up one penetration. The cloud stops at zero penetration or at the end of its
 * duration, and it is deinstantiated only once its particles have died and the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonCloud : Cloud {
    public float duration = 5;
    public float cloudSpeed = 1;
    public float radius = 1;
    public int penetration = 1;

    public Siphonophore owner;

    public Buff poisonDebuff;
    public bool ignorePoisoned = false;
    /// <summary>
    /// Counts down per zooid poisoned; at 0, CheckCollisions does nothing more.
    /// </summary>
    private int remainingPenetration;

    private float colliderCheckTime = float.MinValue;
    private float colliderCheckInterval = 0.125f;
    private float positionCheckTime = float.MinValue;
    private float positionCheckDelay = 0.85f;
    private float startTime = float.MinValue;
    private bool active = false;
    /// <summary>
    /// A cast reports at most 8 hits.
    /// </summary>
    private RaycastHit2D[] overlapResults = new RaycastHit2D[8];
    private Queue<Vector2> positionsToCheck = new Queue<Vector2>();

    private new ParticleSystem particleSystem;
    private Rigidbody2D rig;

    private void Awake() {
        this.rig = GetComponent<Rigidbody2D>();
        this.particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    public override Cloud Create(Vector3 position, Quaternion rotation, Siphonophore owner) {
        PoisonCloud cloud = GetInstanceFromPool(position, rotation) as PoisonCloud;
        cloud.owner = owner;
        cloud.startTime = Time.time;

        cloud.particleSystem.Play();
        cloud.rig.isKinematic = false;
        cloud.rig.AddRelativeForce(Vector3.right * 5 * this.cloudSpeed, ForceMode2D.Impulse);

        cloud.colliderCheckTime = float.MinValue;
        // Rechecks start about 0.85 + 0.125 s after spawn.
        cloud.positionCheckTime = Time.time + this.positionCheckDelay;
        cloud.active = true;
        cloud.remainingPenetration = this.penetration;

        cloud.positionsToCheck.Clear();

        return cloud;
    }

    private void FixedUpdate() {
        float timeElapsed = Time.time - startTime;
        float normalizedAge = timeElapsed / this.duration;

        // Chaos Force

        if(normalizedAge <= 1) {
            // Impulse of length cloudSpeed/5, offset by up to ±45 from the body's rotation.
            Vector2 direction = (Math2D.AngleToVector(this.rig.rotation + (Random.value - 0.5f) * 90)).normalized / 5f * cloudSpeed;
            this.rig.AddForce(direction, ForceMode2D.Impulse);

            if(Time.time >= this.colliderCheckTime + this.colliderCheckInterval) {
                var thisPosition = this.rig.position;
                // Peek returns the oldest queued position, so the cast spans from now back to that
                // point.
                var lastPosition = positionsToCheck.Count > 0 ? positionsToCheck.Peek() : this.rig.position;
                CheckCollisions(thisPosition, lastPosition);
                positionsToCheck.Enqueue(thisPosition);
                this.colliderCheckTime = Time.time;
            }
        }

        // Dequeues the oldest position and casts to the next one, or to the current position. This
        // keeps draining the queue after the cloud is inactive.
        if(Time.time >= this.positionCheckTime + this.colliderCheckInterval && positionsToCheck.Count > 0) {

            var checkPosition = positionsToCheck.Dequeue();
            var lastPosition = positionsToCheck.Count > 0 ? positionsToCheck.Peek() : this.rig.position;
            CheckCollisions(checkPosition, lastPosition);
            this.positionCheckTime = Time.time;

        }

        // Ends on age or on exhausted penetration, whichever comes first.
        if(normalizedAge >= 1 || this.remainingPenetration < 1) {
            if(this.active) {
                this.rig.velocity = Vector2.zero;
                this.rig.isKinematic = true;
                this.particleSystem.Stop();
                this.active = false;
            }
            if(!this.particleSystem.IsAlive() && positionsToCheck.Count == 0) {
                this.Deinstantiate();
            }
        }
    }

    private void CheckCollisions(Vector2 startPosition, Vector2 endPosition) {
        if(this.remainingPenetration < 1) {
            return;
        }

        var delta = endPosition - startPosition;

        // Casts the circle along the segment; a zero delta gives distance 0.
        int count = Physics2D.CircleCastNonAlloc(startPosition, this.radius, delta, this.overlapResults, delta.magnitude, GameLayers.ZooidLayerMask);
        for(int i = 0; i < count; i++) {
            var raycastHit = this.overlapResults[i];
            Zooid zooid = raycastHit.collider.GetComponent<Zooid>();
            if(zooid == null) {
                continue;
            }
            // A null owner skips nobody.
            if(this.owner != null && zooid.Siphonophore == this.owner) {
                continue;
            }
            var debuffManager = zooid.BuffManager;
            if(this.ignorePoisoned && debuffManager.HasBuff(this.poisonDebuff)) {
                continue;
            }
            debuffManager.AddBuff(this.poisonDebuff);

            // The decrement happens before the test, so a penetration of 1 stops after the first
            // zooid.
            if(--this.remainingPenetration < 1) {
                break;
            }
        }
    }

    private void OnDrawGizmos() {
    }
}
