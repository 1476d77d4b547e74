/*
 * Popup that animates DNA progress toward unlocking a breed whenever LongtermProgress raises
 * OnProgressChanged. DisplayProgressInternal starts or extends a five-second showing and sets the
 * target. Update fades the popup in and out and eases the bar in unscaled time, so it keeps moving
 * while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongtermProgressUI : MonoBehaviour
{
    [SerializeField]
    private Image bar;

    [SerializeField]
    private Image icon;

    private int targetProgressValue;
    private float currentVelocity;
    private float currentAmount;
    private Text text;
    private CanvasGroup canvasGroup;

    private static LongtermProgressUI instance;

    /// <summary>
    /// float.MaxValue marks the popup as idle, so the first event starts a fresh showing.
    /// </summary>
    private float currentDuration = float.MaxValue;
    private int maxProgressValue = 1;
    private float fadeInDuration = 0.75f;
    private float animationDuration = 0.5f;
    private float maxDuration = 5f;

    private void OnEnable()
    {
        instance = this;

        text = GetComponentInChildren<Text>();
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;

        LongtermProgress.OnProgressChanged += DisplayProgressInternal;
    }

    private void OnDisable()
    {
        LongtermProgress.OnProgressChanged -= DisplayProgressInternal;
    }

    void Update()
    {
        if (currentDuration < maxDuration)
        {
            currentDuration += Time.unscaledDeltaTime;

            // Fades in over the first 0.75 s and out over the last 0.75 s: at 0.375 s alpha is
            // 0.5, at 3 s it is 1, at 4.625 s it is 0.5 again.
            float alpha = Mathf.Clamp01(Mathf.Min(currentDuration / fadeInDuration, (maxDuration - currentDuration) / fadeInDuration));
            canvasGroup.alpha = alpha;

            if (currentDuration > fadeInDuration)
            {
                currentAmount = Mathf.SmoothDamp(currentAmount, targetProgressValue, ref currentVelocity, animationDuration, float.MaxValue, Time.unscaledDeltaTime);
            }

            bar.fillAmount = currentAmount / maxProgressValue;
            text.text = string.Format("DNA collected: {0}/{1}", Mathf.RoundToInt(currentAmount), maxProgressValue);
        }
    }
    
    private void DisplayProgressInternal(ZooidInfo.ZooidBreed targetBreed, int currentProgress, int amount)
    {
        // Events whose current progress already meets the breed's requirement are ignored.
        if(currentProgress >= LongtermProgress.GetProgressRequiredToUnlock(targetBreed))
        {
            return;
        }

        // A new showing takes its scale from the breed's requirement, at least 1 so the fill
        // division never divides by zero; an event during a showing keeps the current breed and
        // scale.
        if (currentDuration > maxDuration)
        {
            maxProgressValue = Mathf.Max(LongtermProgress.GetProgressRequiredToUnlock(targetBreed), 1);
            currentDuration = 0f;
            currentVelocity = 0f;
            currentAmount = currentProgress;
            icon.sprite = ZooidRoster.GetBreedZooidInfo(targetBreed).UIImage;
        }

        // Rewinding to the end of the fade-in keeps the popup fully visible for another 4.25 s.
        if (currentDuration > fadeInDuration)
        {
            currentDuration = fadeInDuration;
        }

        // Example: requirement 10, progress 4 and amount 3 move the bar from 4 toward 7 and the
        // text to 7/10.
        targetProgressValue = Mathf.Min(currentProgress + amount, maxProgressValue);
    }
}
