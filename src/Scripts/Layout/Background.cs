using UnityEngine;

public class Background : MonoBehaviour
{
    Transform target;

    private void Start()
    {
        // Captured once, so a main camera that changes later is not followed.
        target = Camera.main.transform;
    }

    // Using LateUpdate to snap to position at the end of frame, because it's a UI element
    private void LateUpdate()
    {
        Vector3 targetPos = target.position;
        targetPos.z = transform.position.z; //keep original z
        transform.position = targetPos;
    }
}
