using UnityEngine;

// Rotates the transform by given amount over time
public class Rotate : MonoBehaviour {
    public float degreesPerSecond;
    void Update() {
        // Spins about Z only, at a frame-rate independent speed. The sign of degreesPerSecond
        // picks the direction.
        transform.Rotate(new Vector3(0, 0, degreesPerSecond * Time.deltaTime));
    }
}
