/*
 * Tests the player's center of mass against the area's collider each Update. It calls OnActivated
 * on entry, OnDeactivated on exit or disable, and OnStay every frame inside. Overrides of Start
 * and Update must call the base versions, which fetch the collider and drive this state.
 */
using UnityEngine;

//Area which when activated triggers a function
public abstract class InteractiveArea : MonoBehaviour {
    protected bool Activated { get; private set; }
    protected float DistanceToPoint { get; private set; }

    private new Collider2D collider;

    protected virtual void Start() {
        collider = GetComponent<Collider2D>();
    }

    private void OnDisable() {
        if (Activated) {
            OnDeactivated();
            Activated = false;
        }
    }

    protected virtual void Update() {
        if (MainSiphonophore.Instance == null) {
            return;
        }
        Vector2 center = MainSiphonophore.Instance.CenterOfMass;
        if (collider.OverlapPoint(center)) {
            if (!Activated) {
                Activated = true;
                OnActivated();
            }
            // Measured from the transform position, not the collider, and keeps its last value
            // after the player exits.
            DistanceToPoint = ((Vector2)transform.position - center).magnitude;
        } else if (Activated) {
            Activated = false;
            OnDeactivated();
        }
        if (Activated) {
            OnStay();
        }
    }

    protected bool IsActivated() {
        return Activated;
    }

    protected virtual void OnActivated() { }
    protected virtual void OnDeactivated() { }
    protected virtual void OnStay() { }
}
