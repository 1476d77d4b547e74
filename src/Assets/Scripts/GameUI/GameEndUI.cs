/*
 * Full-screen end panel that, once ShowEndUI is called, pauses the game through TimeMaster, fades
 * its own CanvasGroup in and then reveals each child group in array order. Fade steps wait in
 * unscaled real time, so they run regardless of Time.timeScale. HideEndUI hides the panel and
 * unpauses.
 */
using System.Collections;
using UnityEngine;

public class GameEndUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup[] childGroups;

    private CanvasGroup group;

    private const float fadeSpeed = .02f;
    private const float pauseBetweenElementFades = 1f;
    private const float initialFadeInTime = 2f;

    public static GameEndUI instance;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();

        // Only the first instance to wake is stored; later ones leave the static field unchanged.
        if (instance == null)
        {
            instance = this;
        }

        foreach (CanvasGroup cg in childGroups)
        {
            cg.gameObject.SetActive(false);
        }
    }

    public void ShowEndUI()
    {
        foreach (CanvasGroup cg in childGroups)
        {
            cg.alpha = 0;
        }

        group.blocksRaycasts = true;
        StartCoroutine(FadeInUI());
        TimeMaster.PauseGame(true);
    }

    IEnumerator FadeInUI()
    {
        float backgroundAlpha = 0;

        // The background rises by 0.01 per step with a 0.02 s wait, so about 100 steps or two
        // seconds; each child then waits 1 s and rises by fadeSpeed per step, about 50 steps or
        // one second.
        while (backgroundAlpha < 1)
        {
            backgroundAlpha += 0.01f;
            group.alpha = backgroundAlpha;
            yield return new WaitForSecondsRealtime(fadeSpeed);
        }

        for (int i = 0; i < childGroups.Length; i++)
        {
            yield return new WaitForSecondsRealtime(pauseBetweenElementFades);

            CanvasGroup target = childGroups[i];
            target.gameObject.SetActive(true);
            float alpha = 0;

            while (alpha < 1)
            {
                alpha += fadeSpeed;
                target.alpha = alpha;
                yield return new WaitForSecondsRealtime(fadeSpeed);
            }
        }
    }


    public void HideEndUI()
    {
        group.alpha = 0f;
        group.blocksRaycasts = false;
        TimeMaster.PauseGame(false);
    }

    public void PlayAgain()
    {
        GameSceneManager.ExitGameplay(true);
    }
}
