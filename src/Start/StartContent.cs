using UnityEngine;
using UnityEngine.PostProcessing;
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
        EnemyAssets.Register();
        ProgressAssets.Register();
        BossAssets.Register();
        MinionBossAssets.Register();

        // The project's Script Execution Order: a placement in progress takes Escape (and blanks the input)
        // before the pause menu's toggle reads it.
        PlayerLoop.executionOrder[typeof(BuildElementUI)] = -100;

        SceneManager.AddToBuild(MainMenuScene.Path, MainMenuScene.Build);
        SceneManager.AddToBuild(MainScene.Path, MainScene.Build);
        AreaScenes.Register();
    }

    // The camera each scene has: HeadSelectionController and GetBackFromNewGame find these on Camera.main, and
    // GraphicsSettings.Awake needs the profile.
    public static void CreateMainCamera(PostProcessingProfile profile)
    {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<PostProcessingBehaviour>().profile = profile;
        CameraFollow cameraFollow = cameraObject.AddComponent<CameraFollow>();
        TransitionEffect transitionEffect = cameraObject.AddComponent<TransitionEffect>();
        transitionEffect.material = new Material(Shader.Find("Hidden/TransitionEffect"));
        cameraObject.AddComponent<GraphicsSettings>();

        GameObject deepCameraObject = new GameObject("Deep Camera");
        deepCameraObject.transform.SetParent(cameraObject.transform, false);
        Wire.Set(cameraFollow, "deepCamera", deepCameraObject.AddComponent<Camera>());
    }
}
