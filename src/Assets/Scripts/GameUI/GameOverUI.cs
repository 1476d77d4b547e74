/*
 * Death screen for the main siphonophore: Start subscribes ShowDeathUI to its onDeath event and
 * hides every child. On death it fills in the run statistics, adds one info card per zooid adapted
 * in the previous run, and fades the panel in, followed by a slow background fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{

    [SerializeField]
    private Button retryButton;

    [SerializeField]
    private Text deathStatisticsText;

    [SerializeField]
    private ZooidInfoUI adaptedZooidInfoPrefab;

    private CanvasGroup group;
    private Image background;

    // Use this for initialization
    void Start()
    {
        group = GetComponent<CanvasGroup>();
        background = GetComponent<Image>();

        // Retry leaves gameplay with the same argument that PlayAgain on the end screen uses.
        retryButton.onClick.AddListener(() => GameSceneManager.ExitGameplay(true));
        MainSiphonophore.Instance.onDeath += ShowDeathUI;

        SetUIActive(false);
    }

    private void SetUIActive(bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    private void ShowDeathUI()
    {
        SetUIActive(true);
        deathStatisticsText.text = MakeStatisticsText(MainSiphonophore.Instance.Statistics);

        // Cards are clones of the prefab reference placed under its parent; the template is hidden
        // afterwards so only the clones show.
        List<string> unlockedZooids = LongtermProgress.GetZooidsAdaptedInPreviousRun();
        foreach (string zooidID in unlockedZooids)
        {
            ZooidInfoUI info = Instantiate(adaptedZooidInfoPrefab, adaptedZooidInfoPrefab.transform.parent);
            info.Initialize(ZooidRoster.GetZooidFromID(zooidID));
        }
        adaptedZooidInfoPrefab.gameObject.SetActive(false);

        StartCoroutine(FadeIn());
    }

    private string MakeStatisticsText(SiphoStatistics statistics)
    {
        // Example: lifetime 120, 5 zooids killed and 30 nutrition give 120 + 50 + 60 = 230.
        int score = statistics.Lifetime
            + (statistics.KilledZooids * 10)
            + (statistics.NutritionCollected * 2);

        string[] gradeAdjectives = new string[] { "Sea", "Evolved", "Hairy", "Electric", "Slippery","Tough","Happy", "Vengeful", "Agile", "Slimy", "Accurate", "Turbo", "Excellent", "Unique", "Wonderful", "Aggressive", "Strong", "Fast", "Hugry", "Yummy", "Delicious", "Cunning", "Expert" };
        string[] gradeNouns = new string[] { "Wobbler", "Shark", "Catfish", "Plankton", "Fry", "Lion", "Eel", "Crustacean", "Cow", "Goldfish", "Tank", "Puffer", "Squid", "Crab", "Lobster", "Snail", "Sponge","Bob","Jimmy", "Munchkin", "Whale", "Grunt", "Toad", "Clownfish", "Angelfish", "Guppy" };

        // The grade is a random adjective plus a random noun and does not depend on the score.
        string grade = gradeAdjectives[Random.Range(0, gradeAdjectives.Length)] + " " + gradeNouns[Random.Range(0, gradeNouns.Length)];
        return string.Format("Nutrition collected: {0}\n" +
                             "Zooids killed: {1}\n" +
                             "Lifetime: {2}\n" +
                             "Final score: {3}\n" +
                             "Grade: <size=25>{4}</size>", 
                             statistics.NutritionCollected,
                             statistics.KilledZooids,
                             statistics.Lifetime,
                             score,
                             grade);
    }

    private System.Collections.IEnumerator FadeIn()
    {
        // Raycasts are blocked at once, before the panel becomes visible after a one-second wait.
        group.blocksRaycasts = true;

        yield return new WaitForSeconds(1f);

        // Group alpha climbs by frame time, taking about one second; the background alpha then
        // goes from 0 to 1 over about ten seconds, since alpha/10 reaches 1 when alpha reaches 10.
        while (group.alpha < 1)
        {
            group.alpha += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        float alpha = 0;
        while (alpha < 10)
        {
            alpha += Time.deltaTime;
            Color col = background.color;
            col.a = alpha/10;
            background.color = col;
            yield return new WaitForEndOfFrame();
        }
    }
}
