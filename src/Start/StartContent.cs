using UnityEngine;
using UnityEngine.SceneManagement;

// The start content: what the Unity editor would have saved as scenes, prefabs and assets, created in code.
// It registers the Resources and the build list before the first scene loads; each scene has its build method.
public static class StartContent
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Register()
    {
        GameAssets.Register();
        MenuPrefabs.Register();
        ZooidAssets.Register();
        SiphonophorePrefabs.Register();
        HudPrefabs.Register();

        SceneManager.AddToBuild(MainMenuScene.Path, MainMenuScene.Build);
        SceneManager.AddToBuild(MainScene.Path, MainScene.Build);
        AreaScenes.Register();
    }
}
