using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

// Build index 0, the scene the game boots into. ExitGameplay loads it back by this exact path.
public static class MainMenuScene
{
    public const string Path = "Assets/Scenes/MainMenu.unity";

    private static readonly Vector2 screenSize = new Vector2(1920f, 1080f);

    // Objects are made in the order their Awake, OnEnable and Start must run. HeadSelectionController (a later
    // issue) goes before the menu canvas: its Start must come before MainMenuUI's.
    public static void Build()
    {
        CreateCamera();
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("SteamLoader", typeof(SteamLoader));
        new GameObject("CursorController", typeof(CursorController));
        CreateMenuCanvas();
    }

    // HeadSelectionController and GetBackFromNewGame find these on Camera.main; GraphicsSettings.Awake needs the profile.
    private static void CreateCamera()
    {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        PostProcessingBehaviour postProcessing = cameraObject.AddComponent<PostProcessingBehaviour>();
        postProcessing.profile = GameAssets.mainMenuProfile;
        CameraFollow cameraFollow = cameraObject.AddComponent<CameraFollow>();
        TransitionEffect transitionEffect = cameraObject.AddComponent<TransitionEffect>();
        transitionEffect.material = new Material(Shader.Find("Hidden/TransitionEffect"));
        cameraObject.AddComponent<GraphicsSettings>();

        GameObject deepCameraObject = new GameObject("Deep Camera");
        deepCameraObject.transform.SetParent(cameraObject.transform, false);
        Wire.Set(cameraFollow, "deepCamera", deepCameraObject.AddComponent<Camera>());
    }

    // The menu pages (main, options and its sub-pages, credits) all lay their elements out in "Menu Items".
    private static void CreateMenuCanvas()
    {
        GameObject canvasObject = StartUI.CreateRect("Menu Canvas", null, Vector2.zero, screenSize);
        ((RectTransform)canvasObject.transform).pivot = Vector2.zero;
        canvasObject.AddComponent<Canvas>();
        canvasObject.AddComponent<CanvasScaler>();
        Transform canvas = canvasObject.transform;

        // Active at load: its Awake registers the instance and hides it. Made before the menus, so that its
        // Escape (cancel) is handled before MainMenuUI reads the same key.
        GameObject rebindObject = StartUI.CreateRect("Rebind Prompt", canvas, new Vector2(960f, 540f), new Vector2(800f, 300f));
        rebindObject.AddComponent<CanvasGroup>().alpha = 0f;
        rebindObject.AddComponent<RebindUI>();
        StartUI.CreateText("Text", rebindObject.transform, string.Empty, Vector2.zero, new Vector2(800f, 300f));

        GameObject menu = StartUI.CreateRect("Main Menu", canvas, Vector2.zero, screenSize);
        ((RectTransform)menu.transform).pivot = Vector2.zero;
        GameObject menuItems = StartUI.CreateRect("Menu Items", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));

        MainMenuUI mainMenuUI = menuItems.AddComponent<MainMenuUI>();
        Wire.Set(mainMenuUI, "startActive", true);
        Wire.Set(mainMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(mainMenuUI, "targetTransform", menuItems.transform);
        Wire.Set(mainMenuUI, "parent", menu);
        Wire.Set(mainMenuUI, "mainMenuProfile", GameAssets.mainMenuProfile);
        Wire.Set(mainMenuUI, "disabledButtonPrefab", MenuPrefabs.disabledButtonPrefab);

        GameObject optionsObject = StartUI.CreateRect("Options Menu", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));
        AudioSource sampleSource = optionsObject.AddComponent<AudioSource>();
        sampleSource.playOnAwake = false;
        sampleSource.clip = GameAssets.uiSampleClip;
        OptionsMenuUI optionsMenuUI = optionsObject.AddComponent<OptionsMenuUI>();
        Wire.Set(optionsMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(optionsMenuUI, "targetTransform", menuItems.transform);
        Wire.Set(mainMenuUI, "optionsMenuUI", optionsMenuUI);

        GameObject creditsObject = StartUI.CreateRect("Credits Menu", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));
        CreditsMenuUI creditsMenuUI = creditsObject.AddComponent<CreditsMenuUI>();
        Wire.Set(creditsMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(creditsMenuUI, "targetTransform", menuItems.transform);

        // The link row along the bottom, shown only while the main page is.
        GameObject links = StartUI.CreateRect("Links", menu.transform, Vector2.zero, screenSize);
        ((RectTransform)links.transform).pivot = Vector2.zero;
        CreateLink(links.transform, 0, "Website", mainMenuUI, "OpenWebsite");
        CreateLink(links.transform, 1, "Twitter", mainMenuUI, "OpenTwitter");
        CreateLink(links.transform, 2, "itch.io", mainMenuUI, "OpenItchio");
        CreateLink(links.transform, 3, "Steam", mainMenuUI, "OpenSteam");
        CreateLink(links.transform, 4, "Facebook", mainMenuUI, "OpenFacebook");
        CreateLink(links.transform, 5, "Discord", mainMenuUI, "OpenDiscord");
        CreateLink(links.transform, 6, "Subscribe", mainMenuUI, "OpenSubscribe");
        CreateLink(links.transform, 7, "Privacy", mainMenuUI, "ShowPrivacyOptions");
        CreateLink(links.transform, 8, "Credits", creditsMenuUI, "Show");
        Wire.Set(mainMenuUI, "showOnlyWithMenu", new GameObject[] { links });

        GameObject tooltipObject = StartUI.CreateRect("Tooltip", canvas, Vector2.zero, new Vector2(300f, 100f));
        CanvasGroup tooltipGroup = tooltipObject.AddComponent<CanvasGroup>();
        tooltipGroup.alpha = 0f;
        tooltipGroup.blocksRaycasts = false;
        tooltipObject.AddComponent<TooltipInstance>();
        StartUI.CreateText("Text", tooltipObject.transform, string.Empty, Vector2.zero, new Vector2(300f, 100f));

        GameObject centerTextObject = StartUI.CreateRect("Center Text", canvas, new Vector2(960f, 800f), new Vector2(1200f, 100f));
        centerTextObject.AddComponent<CenterTextUI>();
        StartUI.CreateText("Text", centerTextObject.transform, string.Empty, Vector2.zero, new Vector2(1200f, 100f));
    }

    private static void CreateLink(Transform parent, int slot, string label, Object target, string methodName)
    {
        Vector2 position = new Vector2(160f + 200f * slot, 60f);
        Button button = StartUI.CreateButton(label, parent, label, position, new Vector2(180f, 50f));
        button.onClick.AddPersistentCall(target, methodName, false);
    }
}
