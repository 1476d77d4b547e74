/*
 * Feeds two limb Animators with Forward and Backwards floats taken from the last force direction
 * projected on transform.up. The value fades linearly to zero over one second after the last Move.
 * The right animator receives the two values swapped, and the visibility callbacks stop updates
 * while off-screen.
 */
using System;
using UnityEngine;

public class MoverGraphicsBone : MonoBehaviour {
    private int forwardParameterHash = Animator.StringToHash("Forward");
    private int backwardsParameterHash = Animator.StringToHash("Backwards");

    [SerializeField]
    private Animator animatorRight;
    [SerializeField]
    private Animator animatorLeft;
    private ZooidGraphics zooidGraphics;
    private Mover mover;
    private Rigidbody2D rig;
    private float timeOffset;

    private void Awake() {
        this.zooidGraphics = GetComponent<ZooidGraphics>();
        this.mover = GetComponent<Mover>();
        this.timeOffset = UnityEngine.Random.value * 10;
        this.rig = GetComponent<Rigidbody2D>();
    }

    private void OnBecameVisible() {
        this.enabled = true;
    }

    private void OnBecameInvisible() {
        this.enabled = false;
    }


    private void Update() {
        float dot = Vector2.Dot(mover.LastForceDirection, transform.up);
        // Fade factor: 0.5 s after the last Move the projection is halved, and after 1 s it is 0.
        dot *= 1 - Mathf.Clamp01(Time.time - this.mover.LastMovementTime);

        var backwards = Mathf.Max(0, -dot);
        var forward = Mathf.Max(0, dot);

        // The right animator gets forward and backward swapped relative to the left one.
        this.animatorRight.SetFloat(this.forwardParameterHash, backwards);
        this.animatorRight.SetFloat(this.backwardsParameterHash, forward);
        this.animatorLeft.SetFloat(this.forwardParameterHash, forward);
        this.animatorLeft.SetFloat(this.backwardsParameterHash, backwards);
    }
}
