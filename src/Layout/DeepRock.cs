/*
 * Background rock placed at a random depth in Start; the depth sets its shader mip bias and tint.
 * Each LateUpdate it applies parallax, so deeper rocks follow the camera more and shrink more. Its
 * scale also follows the camera's orthographic size relative to 10.
 */
using UnityEngine;

public class DeepRock : Poolable {
    Vector3 initialPosition;
    Vector3 initialScale;

    const float minDepth = 50f;
    const float maxDepth = 90f;
    [Tooltip("Reference value for max depth. Having object of this depth would mean it's infinitely deep - no parallax.")]
    const float totalDepth = 100f;

    float depth;
    float normalizedDepth;
    Camera mainCamera;

    public void Start(){
        initialPosition = transform.position;
        initialScale = transform.localScale;

        // Depth 50 to 90 gives normalizedDepth 0.5 to 0.9. For example, 70 gives 0.7, a mip bias
        // of sqrt(3.5)+1 ≈ 2.87 and a tint weight of lerp(0.1, 0.9, 0.49) = 0.492.
        depth = Random.Range(minDepth, maxDepth);
        normalizedDepth = depth / totalDepth;
        initialPosition.z = depth;
        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        Renderer renderer = GetComponent<Renderer>();
        renderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat("_MipBias", Mathf.Pow(5 * normalizedDepth, 0.5f) + 1);
        float tintWeight = Mathf.Lerp(0.1f, 0.9f, normalizedDepth * normalizedDepth);
        propertyBlock.SetFloat("_TintWeight", tintWeight);
        renderer.SetPropertyBlock(propertyBlock);
    }

    private void LateUpdate()
    {
        if(mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        Vector3 cameraPosition = mainCamera.transform.position;
        cameraPosition.z = initialPosition.z;
        // Equals 1 at orthographic size 10; at size 20 the scale target doubles.
        float cameraZoom = mainCamera.orthographicSize/10;
        Vector3 newPositionTarget = Vector3.Lerp(initialPosition, cameraPosition, normalizedDepth);
        Vector3 newScaleTarget = Vector3.LerpUnclamped(Vector3.zero, initialScale, cameraZoom);
        transform.localScale = Vector3.LerpUnclamped(initialScale, newScaleTarget, normalizedDepth);
        // Places the rock between the camera and the parallax target by the current scale ratio,
        // so a rock shrinking toward zero collapses onto the camera position.
        transform.position = Vector3.LerpUnclamped(cameraPosition, newPositionTarget, transform.localScale.x/initialScale.x);
    }
}
