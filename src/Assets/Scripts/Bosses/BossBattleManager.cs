using UnityEngine;

// Tracks the boss fight of the area scene that holds it
public class BossBattleManager : MonoBehaviour
{
    public static bool BossKilled { get; private set; }

    void Awake()
    {
        GameSceneManager.onAreaLoaded -= OnAreaLoaded;
        GameSceneManager.onAreaLoaded += OnAreaLoaded;
    }

    void Start()
    {
        foreach (EnemyBoss boss in FindObjectsOfType<EnemyBoss>())
        {
            boss.GetComponent<Siphonophore>().onDeath += OnBossDeath;
        }
    }

    static void OnAreaLoaded(int environmentIndex, int levelIndex, int areaIndex)
    {
        BossKilled = false;
    }

    void OnBossDeath()
    {
        if (BossKilled)
        {
            return;
        }
        BossKilled = true;

        bool lastEnvironment = GameSceneManager.CurrentEnvironmentIndex == GameSceneManager.gameScenes.environments.Length - 1;
        if (lastEnvironment && GameEndUI.instance != null)
        {
            GameEndUI.instance.ShowEndUI();
        }
    }
}
