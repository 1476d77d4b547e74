/*
 * Keeps a static BossKilled flag: cleared whenever GameSceneManager reports a loaded area, and set
 * when the assigned boss dies, which also shows the end screen when the current environment is the
 * last one.
 */
using UnityEngine;

// Tracks the boss fight of the area scene that holds it: the boss music plays until the boss dies
public class BossBattleManager : MonoBehaviour
{
    public static bool BossKilled { get; private set; }

    public Siphonophore boss;

    AudioSource music;

    void Awake()
    {
        // The handler is static, so removing it first keeps a single registration however many
        // managers wake.
        GameSceneManager.onAreaLoaded -= OnAreaLoaded;
        GameSceneManager.onAreaLoaded += OnAreaLoaded;
    }

    void Start()
    {
        boss.onDeath += OnBossDeath;
        if (GameParameters.Instance.bossBattleMusic != null)
        {
            music = Instantiate(GameParameters.Instance.bossBattleMusic, transform);
            music.Play();
        }
    }

    static void OnAreaLoaded(int environmentIndex, int levelIndex, int areaIndex)
    {
        BossKilled = false;
    }

    void OnBossDeath()
    {
        BossKilled = true;
        // Music stays null when GameParameters has no boss battle music.
        if (music != null)
        {
            music.Stop();
        }

        bool lastEnvironment = GameSceneManager.CurrentEnvironmentIndex == GameSceneManager.gameScenes.environments.Length - 1;
        if (lastEnvironment && GameEndUI.instance != null)
        {
            GameEndUI.instance.ShowEndUI();
        }
    }
}
