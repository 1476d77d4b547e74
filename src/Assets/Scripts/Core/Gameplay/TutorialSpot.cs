/*
 * Interactive area whose child canvas fades in when activated and out when deactivated, scaling by
 * a tuning curve as it fades in and dimming as the build-mode transition progresses.
 */
using UnityEngine;

public class TutorialSpot : InteractiveArea
{
    private CanvasGroup canvas;

    private float targetFade;
    private float currentFade;

    protected override void Start()
    {
        base.Start();
        canvas = GetComponentInChildren<CanvasGroup>();
        canvas.alpha = 0;
    }
    protected override void Update()
    {
        base.Update();
        // The fade moves at 2 units per second, so a full fade in or out takes half a second.
        currentFade = Mathf.MoveTowards(currentFade, targetFade, Time.deltaTime * 2);
        // Scale stays at its last size while fading out.
        if (targetFade != 0)
        {
            transform.localScale = Vector3.one * GameParameters.Instance.tutorialTextScaling.Evaluate(currentFade);
        }
        canvas.gameObject.SetActive(currentFade > 0);
        float transitionFade = currentFade * (1 - BuildUITransition.transitionState);
        canvas.alpha = transitionFade;
    }

    protected override void OnActivated()
    {
        targetFade = 1;
    }

    protected override void OnDeactivated()
    {
        targetFade = 0;
    }
}
