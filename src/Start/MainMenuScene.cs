using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

// Build index 0, the scene the game boots into. ExitGameplay loads it back by this exact path.
public static class MainMenuScene
{
    public const string Path = "Assets/Scenes/MainMenu.unity";

    private static readonly Vector2 screenSize = new Vector2(1920f, 1080f);

    // Objects are made in the order their Awake, OnEnable and Start must run. HeadSelectionController goes
    // before the menu canvas: its Start (the breed entries) must come before MainMenuUI's, which opens head
    // selection at once after Retry.
    public static void Build()
    {
        StartContent.CreateMainCamera(GameAssets.mainMenuProfile);
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("SteamLoader", typeof(SteamLoader));
        new GameObject("CursorController", typeof(CursorController));
        // P and Tab held reset the game for the next visitor; it outlives the menu (DontDestroyOnLoad).
        new GameObject("PresentationPowerUser", typeof(PresentationPowerUser));
        HeadSelectionController headSelectionController = CreateHeadSelection();
        MainMenuUI mainMenuUI = CreateMenuCanvas(headSelectionController);
        CreateHeadSelectionCanvas(headSelectionController, mainMenuUI);
    }

    // Lays one entry per head round a circle at the world origin (each with its demo siphonophore) and plays
    // the takeover on the chosen one.
    private static HeadSelectionController CreateHeadSelection()
    {
        GameObject selectionObject = new GameObject("Head Selection");
        HeadSelectionController controller = selectionObject.AddComponent<HeadSelectionController>();
        Wire.Set(controller, "headSelectionEntryTemplate", SiphonophorePrefabs.headSelectionEntry);
        Wire.Set(controller, "takeoverEffect", SiphonophorePrefabs.takeoverEffect);
        return controller;
    }

    // The menu pages (main, options and its sub-pages, credits) all lay their elements out in "Menu Items".
    private static MainMenuUI CreateMenuCanvas(HeadSelectionController headSelectionController)
    {
        GameObject canvasObject = StartUI.CreateCanvas("Menu Canvas");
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
        Wire.Set(mainMenuUI, "headSelectionController", headSelectionController);

        GameObject optionsObject = StartUI.CreateRect("Options Menu", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));
        AudioSource sampleSource = optionsObject.AddComponent<AudioSource>();
        sampleSource.playOnAwake = false;
        sampleSource.clip = GameAssets.uiSampleClip;
        OptionsMenuUI optionsMenuUI = optionsObject.AddComponent<OptionsMenuUI>();
        Wire.Set(optionsMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(optionsMenuUI, "targetTransform", menuItems.transform);
        Wire.Set(mainMenuUI, "optionsMenuUI", optionsMenuUI);
        Wire.Set(optionsMenuUI, "showOnlyWithMenu", new GameObject[] { TutorialAssets.CreateTutorialToggle(menu.transform, new Vector2(960f, 250f)) });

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
        return mainMenuUI;
    }

    // The head-selection page, inactive at load: HeadSelectionInfo and ExtraZooidSelectionUI read the selected
    // head when they wake, which exists only once HeadSelectionController has started and NEW GAME opens it.
    private static void CreateHeadSelectionCanvas(HeadSelectionController controller, MainMenuUI mainMenuUI)
    {
        GameObject canvasObject = StartUI.CreateCanvas("Head Selection Canvas");
        Transform canvas = canvasObject.transform;
        Wire.Set(controller, "uiCanvas", canvasObject);

        CreateHeadSelectionInfo(canvas, controller);
        CreateExtraZooidSelection(canvas);

        // Browse with the arrows as with A/D; Begin confirms as Return does; Back returns to the menu page.
        CreateCall(canvas, "<", new Vector2(760f, 140f), new Vector2(80f, 60f), controller, "SelectPrevious");
        CreateCall(canvas, ">", new Vector2(1160f, 140f), new Vector2(80f, 60f), controller, "SelectNext");
        CreateCall(canvas, "Back", new Vector2(160f, 60f), new Vector2(180f, 50f), mainMenuUI, "GetBackFromNewGame");

        // Top centre: E cycles the movement type (the Gameplay options' Movement Type); the hint names the current one.
        StartUI.CreateText("Movement Type Hint", canvas, string.Empty, new Vector2(960f, 980f), new Vector2(700f, 120f))
            .gameObject.AddComponent<OptionsMovementTypeUI>();

        canvasObject.SetActive(false);
    }

    // Right side: the breed's names and description, the icons of its starting zooids (and the kept one), and
    // for a locked breed its DNA bar. Begin sits between the browse arrows.
    private static void CreateHeadSelectionInfo(Transform canvas, HeadSelectionController controller)
    {
        GameObject infoObject = StartUI.CreateRect("Head Selection Info", canvas, new Vector2(1560f, 560f), new Vector2(600f, 700f));
        Transform info = infoObject.transform;
        Text title = StartUI.CreateText("Title", info, string.Empty, new Vector2(0f, 300f), new Vector2(600f, 60f));
        title.fontSize = 36;
        Text subTitle = StartUI.CreateText("Subtitle", info, string.Empty, new Vector2(0f, 240f), new Vector2(600f, 40f));
        Text bodyText = StartUI.CreateText("Body", info, string.Empty, new Vector2(0f, 120f), new Vector2(600f, 160f));

        // The template hides itself; HeadSelectionInfo clones it under the same panel, one per zooid.
        GameObject breedPanel = StartUI.CreateRect("Breed Zooids", info, new Vector2(0f, -40f), new Vector2(600f, 80f));
        GameObject zooidObject = StartUI.CreateRect("Zooid", breedPanel.transform, Vector2.zero, new Vector2(64f, 64f));
        ZooidInfoUI zooidTemplate = zooidObject.AddComponent<ZooidInfoUI>();
        zooidTemplate.icon = StartUI.AddImage(zooidObject);

        GameObject progressObject = StartUI.CreateRect("DNA Progress", info, new Vector2(0f, -160f), new Vector2(400f, 40f));
        StartUI.AddImage(progressObject).color = new Color(0f, 0f, 0f, 0.5f);
        Image progressBar = StartUI.AddImage(StartUI.CreateRect("DNA Bar", progressObject.transform, Vector2.zero, new Vector2(400f, 40f)));
        progressBar.type = Image.Type.Filled;
        progressBar.fillAmount = 0f;
        progressBar.raycastTarget = false;
        Text progressText = StartUI.CreateText("DNA Text", progressObject.transform, string.Empty, Vector2.zero, new Vector2(400f, 40f));

        Button beginButton = StartUI.CreateButton("Begin", canvas, "Begin", new Vector2(960f, 140f), new Vector2(240f, 60f));
        beginButton.onClick.AddPersistentCall(controller, "ConfirmSelection", false);

        HeadSelectionInfo headSelectionInfo = infoObject.AddComponent<HeadSelectionInfo>();
        Wire.Set(headSelectionInfo, "headSelectionController", controller);
        Wire.Set(headSelectionInfo, "contentPanel", info);
        Wire.Set(headSelectionInfo, "title", title);
        Wire.Set(headSelectionInfo, "subTitle", subTitle);
        Wire.Set(headSelectionInfo, "bodyText", bodyText);
        Wire.Set(headSelectionInfo, "beginButton", beginButton);
        Wire.Set(headSelectionInfo, "progressUI", progressObject);
        Wire.Set(headSelectionInfo, "progressBar", progressBar);
        Wire.Set(headSelectionInfo, "progressText", progressText);
        Wire.Set(headSelectionInfo, "breedZooidInfoTemplate", zooidTemplate);
    }

    // Left side: one "Keep" toggle per zooid adapted in the last run (cloned from the template, which then
    // hides), each with the zooid's icon and an outline that pulses until one is chosen. The toggles sit in
    // their own panel: ExtraZooidSelectionUI shows and hides its direct children, which would bring the
    // hidden template back.
    private static void CreateExtraZooidSelection(Transform canvas)
    {
        GameObject keepObject = StartUI.CreateRect("Extra Zooid Selection", canvas, new Vector2(360f, 560f), new Vector2(400f, 500f));
        ExtraZooidSelectionUI extraZooidSelection = keepObject.AddComponent<ExtraZooidSelectionUI>();
        Text label = StartUI.CreateText("Selected Zooid", keepObject.transform, string.Empty, new Vector2(0f, 200f), new Vector2(400f, 50f));
        Wire.Set(extraZooidSelection, "selectedZooidLabel", label);
        GameObject toggles = StartUI.CreateRect("Toggles", keepObject.transform, new Vector2(0f, -50f), new Vector2(400f, 400f));

        GameObject toggleObject = StartUI.CreateRect("Keep Toggle", toggles.transform, new Vector2(0f, 120f), new Vector2(300f, 80f));
        Image background = StartUI.AddImage(toggleObject);
        background.color = new Color(0f, 0f, 0f, 0.3f);
        Toggle toggle = toggleObject.AddComponent<Toggle>();
        toggle.targetGraphic = background;
        GameObject outline = StartUI.CreateRect("Outline", toggleObject.transform, Vector2.zero, new Vector2(310f, 90f));
        StartUI.AddImage(outline).raycastTarget = false;
        StartUI.CreateText("Label", toggleObject.transform, "Keep", new Vector2(50f, 0f), new Vector2(180f, 80f));
        GameObject checkmark = StartUI.CreateRect("Checkmark", toggleObject.transform, new Vector2(120f, 0f), new Vector2(30f, 30f));
        toggle.graphic = StartUI.AddImage(checkmark);
        ZooidInfoUI zooidInfo = toggleObject.AddComponent<ZooidInfoUI>();
        zooidInfo.icon = StartUI.AddImage(StartUI.CreateRect("Icon", toggleObject.transform, new Vector2(-100f, 0f), new Vector2(64f, 64f)));
    }

    private static void CreateCall(Transform parent, string label, Vector2 position, Vector2 size, Object target, string methodName)
    {
        Button button = StartUI.CreateButton(label, parent, label, position, size);
        button.onClick.AddPersistentCall(target, methodName, false);
    }

    private static void CreateLink(Transform parent, int slot, string label, Object target, string methodName)
    {
        Vector2 position = new Vector2(160f + 200f * slot, 60f);
        Button button = StartUI.CreateButton(label, parent, label, position, new Vector2(180f, 50f));
        button.onClick.AddPersistentCall(target, methodName, false);
    }
}
