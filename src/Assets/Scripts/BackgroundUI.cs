/*
 * Snaps this object to the main siphonophore's position (with z forced to 0) and rotation every
 * late update, and shows its child renderers only while BuildUITransition.transitionState is above
 * zero.
 */
using UnityEngine;

public class BackgroundUI : MonoBehaviour
{
    Renderer[] renderers;

    bool hadToRender = false;

    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();

        // Starts as true, so the first LateUpdate with a zero transition state switches every
        // child renderer off.
        hadToRender = true;
    }

    private void LateUpdate()
    {
        var main = MainSiphonophore.Instance;

        if (!main)
            return;

        var position = main.transform.position;
        position.z = 0;

        transform.position = position;
        transform.rotation = main.transform.rotation;

        bool shouldRender = BuildUITransition.transitionState > 0;

        if (hadToRender != shouldRender)
        {
            foreach (var renderer in renderers)
                renderer.enabled = shouldRender;

            hadToRender = shouldRender;
        }
    }
}
