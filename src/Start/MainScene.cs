using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

// Build index 1, the gameplay scene that GameScenes.gameplayScenes[0] names; its file name must be "Main".
// The area scenes load beside it; it holds the player, the camera, the scene flow and the gameplay UI.
public static class MainScene
{
    public const string Path = "Assets/Scenes/Gameplay/Main.unity";

    private static readonly Vector2 screenSize = new Vector2(1920f, 1080f);

    // Objects are made in the order their Awake, OnEnable and Start must run: the camera and the player before
    // the UI that reads CameraFollow.Instance and MainSiphonophore.Instance.
    public static void Build()
    {
        // The area's profile replaces this one once the area loads (GraphicsSettings.Update).
        StartContent.CreateMainCamera(ScriptableObject.CreateInstance<PostProcessingProfile>());
        new GameObject("EventSystem", typeof(EventSystem));
        CreatePlayer();
        CreateManagers();
        CreatePlayerEffects();
        CreateHud();
        CreateMenuCanvas();
        CreateBuildBackdrop();
        ProgressAssets.CreateLevelEndEffect();
        ProgressAssets.CreateDiveUI();
        CreateDevelopmentMenu();
    }

    // The development window (F2, only in the editor or with -bikinibottom): what its Spawn, Spawn Enemy and
    // Loadout menus place, and the factions a spawned colony can join.
    private static void CreateDevelopmentMenu()
    {
        GameObject menuObject = new GameObject("Development Menu");
        DevelopmentMenu.DevelopmentMenu menu = menuObject.AddComponent<DevelopmentMenu.DevelopmentMenu>();
        Wire.Set(menu, "spawnablePrefabs", new GameObject[] { ZooidAssets.foodSingle.gameObject, ZooidAssets.foodTriple.gameObject,
            EnvironmentAssets.critter, EnvironmentAssets.obstacle, EnvironmentAssets.capsule, EnvironmentAssets.spikeBall, EnvironmentAssets.rock });
        Wire.Set(menu, "siphonophorePrefab", EnemyAssets.enemyPrefab.GetComponent<Siphonophore>());
        Wire.Set(menu, "zooidPickupConsumablePrefab", EnemyAssets.zooidPickup);
        Wire.Set(menu, "factions", new Faction[] { EnemyAssets.enemyFaction, SiphonophorePrefabs.playerFaction });
        menuObject.AddComponent<DevelopmentMenu.DevelopmentMenuToggle>();
    }

    // Starts with no zooids: GameSetup gives it the chosen head (a new game), SiphoSaveLoader regrows the saved
    // colony (CONTINUE), and otherwise Growth gives it the area's head. Components in the order their OnEnable
    // needs: the Deformable from Siphonophore.Awake, MainSiphonophore.Instance, SkillManager for PlayerControls.
    private static void CreatePlayer()
    {
        GameObject playerObject = new GameObject("Player");
        Siphonophore siphonophore = playerObject.AddComponent<Siphonophore>();
        siphonophore.stats = SiphonophorePrefabs.CreateStats();
        Wire.Set(siphonophore, "faction", SiphonophorePrefabs.playerFaction);
        // The player grows by hand in the build panel; Growth only regrows what its blueprint lost.
        Growth growth = playerObject.AddComponent<Growth>();
        growth.regrowBlueprint = true;
        growth.allowProceduralGrowth = false;
        playerObject.AddComponent<MainSiphonophore>();
        playerObject.AddComponent<SkillManager>();
        playerObject.AddComponent<PlayerControls>();
        playerObject.AddComponent<SiphoSaveLoader>();
        playerObject.AddComponent<SiphonophoreAutoBuff>().autoBuffs = new[] { SkillAssets.autoBuff };
        // From the second environment's second area on, each new area swaps the inventory for unowned zooids.
        playerObject.AddComponent<InventoryScrambler>();
    }

    // GameSetup is found by GameSceneManager when Main loads; the loader fades each area in; CinematicManager
    // hides the HUD and locks the controls meanwhile.
    private static void CreateManagers()
    {
        new GameObject("GameSetup", typeof(GameSetup));
        new GameObject("GameplaySceneLoader", typeof(GameplaySceneLoader));
        new GameObject("CinematicManager", typeof(CinematicManager));
    }

    private static void CreatePlayerEffects()
    {
        GameObject effectsObject = new GameObject("PlayerEffects");
        PlayerEffects effects = effectsObject.AddComponent<PlayerEffects>();
        Wire.Set(effects, "slowMotionFX", CreateSound(effectsObject.transform, "Slow Motion FX", 1f));
        Wire.Set(effects, "damagedFX", CreateSound(effectsObject.transform, "Damaged FX", 0.3f));
    }

    private static AudioSource CreateSound(Transform parent, string name, float length)
    {
        GameObject soundObject = new GameObject(name);
        soundObject.transform.SetParent(parent, false);
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = CreateClip(name, length);
        return source;
    }

    private static AudioClip CreateClip(string name, float length)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    // The HUD that CinematicManager shows and hides as a whole: nutrition bar, speed, skill bar, energy orb.
    private static void CreateHud()
    {
        GameObject hudObject = StartUI.CreateScaledCanvas("HUD");
        Transform hud = hudObject.transform;

        // Bottom left: "nutrition/capacity" over a bar that fills, brighter when full, red past full.
        GameObject nutritionObject = StartUI.CreateRect("Nutrition", hud, new Vector2(220f, 80f), new Vector2(360f, 40f));
        Image nutritionBackground = StartUI.AddImage(nutritionObject);
        nutritionBackground.color = new Color(0f, 0f, 0f, 0.5f);
        AudioSource gainSound = nutritionObject.AddComponent<AudioSource>();
        gainSound.playOnAwake = false;
        AudioClip gainClip = new AudioClip();
        gainClip.name = "Food Gained";
        gainClip.length = 0.2f;
        gainSound.clip = gainClip;
        NutritionUI nutritionUI = nutritionObject.AddComponent<NutritionUI>();
        Image nutritionBar = StartUI.AddImage(StartUI.CreateRect("Nutrition Bar", nutritionObject.transform, Vector2.zero, new Vector2(360f, 40f)));
        nutritionBar.type = Image.Type.Filled;
        nutritionBar.fillAmount = 0f;
        nutritionBar.raycastTarget = false;
        Text nutritionText = StartUI.CreateText("Nutrition Text", nutritionObject.transform, string.Empty, Vector2.zero, new Vector2(360f, 40f));
        Wire.Set(nutritionUI, "text", nutritionText);
        Wire.Set(nutritionUI, "image", nutritionBar);
        Wire.Set(nutritionUI, "normalNutritionColor", new Color(0.3f, 0.8f, 0.4f));
        Wire.Set(nutritionUI, "fullNutritionColor", new Color(0.6f, 1f, 0.6f));
        Wire.Set(nutritionUI, "overnutritionColor", new Color(1f, 0.3f, 0.3f));
        // Each gain chirps higher the fuller the colony is.
        Wire.Set(nutritionUI, "foodGainPitch", AnimationCurve.Linear(0f, 0.8f, 1f, 1.5f));

        // Above it: movement zooids per unit of mass.
        GameObject statsObject = StartUI.CreateRect("Stats", hud, new Vector2(220f, 140f), new Vector2(360f, 40f));
        SiphonophoreStatsUI statsUI = statsObject.AddComponent<SiphonophoreStatsUI>();
        GameObject sliderObject = StartUI.CreateRect("Speed", statsObject.transform, Vector2.zero, new Vector2(360f, 40f));
        Slider speedSlider = sliderObject.AddComponent<Slider>();
        speedSlider.interactable = false;
        StartUI.CreateText("Label", sliderObject.transform, "Speed", new Vector2(-120f, 0f), new Vector2(120f, 40f));
        Wire.Set(statsUI, "speedSlider", speedSlider);

        // Bottom centre: one slot per skill binding in a row (SkillUIElement parents its drag ghost to the HUD).
        GameObject skillBar = StartUI.CreateRect("Skill Bar", hud, new Vector2(960f, 80f), new Vector2(630f, 80f));
        GridLayoutGroup skillRow = skillBar.AddComponent<GridLayoutGroup>();
        skillRow.cellSize = new Vector2(80f, 80f);
        skillRow.spacing = new Vector2(10f, 0f);
        skillRow.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        skillRow.constraintCount = 1;
        SkillUIManager skillUIManager = skillBar.AddComponent<SkillUIManager>();
        Wire.Set(skillUIManager, "skillUI", HudPrefabs.skillSlot);

        // Bottom right: the colony's energy.
        GameObject energyOrb = StartUI.CreateRect("Energy Orb", hud, new Vector2(1780f, 100f), new Vector2(120f, 120f));
        StartUI.AddImage(energyOrb).raycastTarget = false;

        // Each zooid's picture over it, and the ghosts of lost blueprint zooids while the build panel is out.
        GameObject overlays = StartUI.CreateRect("Zooid Overlays", hud, Vector2.zero, Vector2.zero);
        overlays.AddComponent<ZooidOverlayController>().overlayPrefab = HudPrefabs.zooidOverlay;
        GameObject regrowGhosts = StartUI.CreateRect("Regrow Ghosts", hud, Vector2.zero, Vector2.zero);
        regrowGhosts.AddComponent<ZooidRegrowUIController>().prefab = HudPrefabs.regrowGhost;

        CreateBuildUI(hudObject);

        GameUIManager gameUIManager = hudObject.AddComponent<GameUIManager>();
        gameUIManager.skillBar = skillBar;
        gameUIManager.energyOrb = energyOrb;
    }

    // Build mode: the Grow button (and Space) slide the build panel in from the left, pause the game and muffle
    // the sound. The panel lists the zooids of the head's inventory by type, puts a button over each grown zooid,
    // and a left drag beside it pans the camera. The button stays outside the panel, so that it can open it.
    private static void CreateBuildUI(GameObject hudObject)
    {
        AudioSource buildSounds = hudObject.AddComponent<AudioSource>();
        buildSounds.playOnAwake = false;
        BuildUITransition transition = hudObject.AddComponent<BuildUITransition>();
        transition.lerpDuration = 0.4f;
        transition.lerpCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        transition.regularSnapshot = CreateSnapshot("Regular");
        transition.growthSnapshot = CreateSnapshot("Growth");
        transition.growthEnterClip = CreateClip("Growth Enter", 0.5f);
        transition.growthLeaveClip = CreateClip("Growth Leave", 0.5f);

        // The panel's pivot sits at the left middle of the screen: in, it covers the left edge; out, it is
        // its width further left. Made inactive, as BuildUITransition keeps it outside build mode.
        GameObject anchor = StartUI.CreateRect("Build Panel Anchor", hudObject.transform, new Vector2(0f, 540f), Vector2.zero);
        GameObject panel = StartUI.CreateRect("Build Panel", anchor.transform, Vector2.zero, new Vector2(320f, 1080f));
        panel.SetActive(false);
        RectTransform panelRect = (RectTransform)panel.transform;
        panelRect.pivot = new Vector2(0f, 0.5f);
        transition.panels = new[] { panelRect };
        StartUI.AddImage(panel).color = new Color(0f, 0.05f, 0.1f, 0.8f);

        GameObject sidebar = StartUI.CreateRect("Sidebar", panel.transform, new Vector2(160f, 20f), new Vector2(300f, 1040f));
        GridLayoutGroup sidebarLayout = sidebar.AddComponent<GridLayoutGroup>();
        sidebarLayout.cellSize = new Vector2(300f, 260f);
        sidebarLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        sidebarLayout.constraintCount = 1;
        Button saveButton = StartUI.CreateButton("Save Blueprint", panel.transform, "Save Blueprint", new Vector2(160f, -520f), new Vector2(300f, 40f));

        BuildUIManager buildUIManager = panel.AddComponent<BuildUIManager>();
        buildUIManager.buildElementCollection = HudPrefabs.buildElementCollection;
        buildUIManager.buildElement = HudPrefabs.buildElement;
        buildUIManager.sidebarLayout = sidebar.transform;
        buildUIManager.blueprintSaveButton = saveButton;
        Wire.Set(buildUIManager, "ungrowButtonPrefab", HudPrefabs.zooidButton);
        panel.AddComponent<GrowingCameraManager>();

        Button growButton = StartUI.CreateButton("Grow Button", hudObject.transform, "Grow", new Vector2(1780f, 240f), new Vector2(160f, 60f));
        Image outline = StartUI.AddImage(StartUI.CreateRect("Outline", growButton.transform, Vector2.zero, new Vector2(170f, 70f)));
        outline.color = new Color(1f, 1f, 1f, 0.2f);
        outline.raycastTarget = false;
        ToggleGrowButtonUI toggleGrowButton = growButton.gameObject.AddComponent<ToggleGrowButtonUI>();
        Wire.Set(toggleGrowButton, "text", growButton.GetComponentInChildren<Text>());
        Wire.Set(toggleGrowButton, "outline", outline);
    }

    // Hidden (its children off, see-through, letting the pointer by) until the player's colony dies; then it
    // fades in with the run's statistics, the zooids adapted in the run and Retry, which returns to head selection.
    private static void CreateGameOverScreen(Transform canvas)
    {
        GameObject screen = CreateHiddenScreen("Game Over", canvas, new Color(0f, 0f, 0f, 0f));
        StartUI.CreateText("Title", screen.transform, "Your colony has died", new Vector2(960f, 850f), new Vector2(1000f, 80f));
        Text statistics = StartUI.CreateText("Statistics", screen.transform, string.Empty, new Vector2(960f, 620f), new Vector2(800f, 300f));

        GameObject adapted = StartUI.CreateRect("Adapted Zooids", screen.transform, new Vector2(960f, 400f), new Vector2(800f, 64f));
        GridLayoutGroup adaptedRow = adapted.AddComponent<GridLayoutGroup>();
        adaptedRow.cellSize = new Vector2(64f, 64f);
        adaptedRow.spacing = new Vector2(10f, 0f);
        adaptedRow.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        adaptedRow.constraintCount = 1;
        GameObject adaptedZooid = StartUI.CreateRect("Adapted Zooid", adapted.transform, Vector2.zero, new Vector2(64f, 64f));
        ZooidInfoUI adaptedZooidInfo = adaptedZooid.AddComponent<ZooidInfoUI>();
        adaptedZooidInfo.icon = StartUI.AddImage(adaptedZooid);

        Button retry = StartUI.CreateButton("Retry", screen.transform, "Retry", new Vector2(960f, 250f), new Vector2(300f, 60f));
        GameOverUI gameOver = screen.AddComponent<GameOverUI>();
        Wire.Set(gameOver, "retryButton", retry);
        Wire.Set(gameOver, "deathStatisticsText", statistics);
        Wire.Set(gameOver, "adaptedZooidInfoPrefab", adaptedZooidInfo);
    }

    // Rewards as they come: a popup sliding in from the left for each zooid the inventory gains, and at the top the
    // DNA collected towards a locked breed, fading in and out.
    private static void CreateRewardUI(Transform canvas)
    {
        GameObject popup = StartUI.CreateRect("Side Popup", canvas, new Vector2(0f, 700f), new Vector2(420f, 100f));
        ((RectTransform)popup.transform).pivot = new Vector2(0f, 0.5f);
        StartUI.AddImage(popup).color = new Color(0f, 0f, 0f, 0.6f);
        Image popupIcon = StartUI.AddImage(StartUI.CreateRect("Icon", popup.transform, new Vector2(50f, 0f), new Vector2(80f, 80f)));
        popupIcon.raycastTarget = false;
        StartUI.CreateText("Text", popup.transform, string.Empty, new Vector2(250f, 0f), new Vector2(320f, 100f));
        SidePopup sidePopup = popup.AddComponent<SidePopup>();
        Wire.Set(sidePopup, "icon", popupIcon);
        Wire.Set(sidePopup, "animation", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        popup.AddComponent<RewardUI>();

        GameObject dna = StartUI.CreateRect("DNA Progress", canvas, new Vector2(960f, 980f), new Vector2(500f, 60f));
        dna.AddComponent<CanvasGroup>().blocksRaycasts = false;
        Image dnaIcon = StartUI.AddImage(StartUI.CreateRect("Icon", dna.transform, new Vector2(-220f, 0f), new Vector2(60f, 60f)));
        Image dnaBar = StartUI.AddImage(StartUI.CreateRect("DNA Bar", dna.transform, new Vector2(30f, 0f), new Vector2(400f, 30f)));
        dnaBar.type = Image.Type.Filled;
        dnaBar.fillAmount = 0f;
        StartUI.CreateText("Text", dna.transform, string.Empty, new Vector2(30f, 0f), new Vector2(400f, 30f));
        LongtermProgressUI progressUI = dna.AddComponent<LongtermProgressUI>();
        Wire.Set(progressUI, "bar", dnaBar);
        Wire.Set(progressUI, "icon", dnaIcon);
    }

    // The end of the game, after the last environment's boss: the game pauses, the screen darkens, then the thanks,
    // the note on what was achieved and Play Again (back to head selection) fade in one by one.
    private static void CreateGameEndScreen(Transform canvas)
    {
        GameObject screen = CreateHiddenScreen("Game End", canvas, new Color(0f, 0f, 0f, 0.85f));
        CanvasGroup title = StartUI.CreateText("Title", screen.transform, "The deep is yours", new Vector2(960f, 800f), new Vector2(1200f, 100f))
            .gameObject.AddComponent<CanvasGroup>();
        CanvasGroup thanks = StartUI.CreateText("Thanks", screen.transform, "Every boss of the deep has fallen to your colony. Thank you for playing!",
            new Vector2(960f, 600f), new Vector2(1200f, 100f)).gameObject.AddComponent<CanvasGroup>();
        Button playAgain = StartUI.CreateButton("Play Again", screen.transform, "Play Again", new Vector2(960f, 350f), new Vector2(300f, 60f));
        GameEndUI gameEnd = screen.AddComponent<GameEndUI>();
        playAgain.onClick.AddPersistentCall(gameEnd, "PlayAgain", false);
        Wire.Set(gameEnd, "childGroups", new[] { title, thanks, playAgain.gameObject.AddComponent<CanvasGroup>() });
    }

    // A backdrop over the whole screen, see-through and letting the pointer by until its script fades it in.
    private static GameObject CreateHiddenScreen(string name, Transform canvas, Color backdrop)
    {
        GameObject screen = StartUI.CreateRect(name, canvas, Vector2.zero, screenSize);
        ((RectTransform)screen.transform).pivot = Vector2.zero;
        CanvasGroup group = screen.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        group.blocksRaycasts = false;
        StartUI.AddImage(screen).color = backdrop;
        return screen;
    }

    private static AudioMixerSnapshot CreateSnapshot(string name)
    {
        AudioMixerSnapshot snapshot = new AudioMixerSnapshot();
        snapshot.name = name;
        snapshot.audioMixer = GameAssets.gameParameters.audioMixer;
        return snapshot;
    }

    // The dark water behind the colony in build mode: BackgroundUI keeps it on the player and shows it while
    // the build panel is out.
    private static void CreateBuildBackdrop()
    {
        GameObject backdrop = new GameObject("Build Backdrop");
        GameObject graphics = new GameObject("Graphics");
        graphics.transform.SetParent(backdrop.transform, false);
        graphics.transform.localScale = new Vector3(60f, 60f, 1f);
        SpriteRenderer renderer = graphics.AddComponent<SpriteRenderer>();
        renderer.sprite = StartUI.blankSprite;
        renderer.color = new Color(0f, 0.05f, 0.1f, 0.6f);
        renderer.sortingOrder = -100;
        backdrop.AddComponent<BackgroundUI>();
    }

    // The pause menu (RESUME, OPTIONS, QUIT) and what must stay on screen while the HUD is hidden.
    private static void CreateMenuCanvas()
    {
        GameObject canvasObject = StartUI.CreateScaledCanvas("Menu Canvas");
        Transform canvas = canvasObject.transform;

        // Active at load: its Awake registers the instance and hides it. Made before the menus, so that its
        // Escape (cancel) is handled before MenuToggle reads the same key.
        GameObject rebindObject = StartUI.CreateRect("Rebind Prompt", canvas, new Vector2(960f, 540f), new Vector2(800f, 300f));
        rebindObject.AddComponent<CanvasGroup>().alpha = 0f;
        rebindObject.AddComponent<RebindUI>();
        StartUI.CreateText("Text", rebindObject.transform, string.Empty, Vector2.zero, new Vector2(800f, 300f));

        GameObject centerTextObject = StartUI.CreateRect("Center Text", canvas, new Vector2(960f, 800f), new Vector2(1200f, 100f));
        centerTextObject.AddComponent<CenterTextUI>();
        StartUI.CreateText("Text", centerTextObject.transform, string.Empty, Vector2.zero, new Vector2(1200f, 100f));

        // GameplayMenuUI hides "Pause Menu" in its Start; the options page under it is made first, so that it
        // has started (built its page) before then.
        GameObject menu = StartUI.CreateRect("Pause Menu", canvas, Vector2.zero, screenSize);
        ((RectTransform)menu.transform).pivot = Vector2.zero;
        StartUI.AddImage(menu).color = new Color(0f, 0f, 0f, 0.5f);
        GameObject optionsObject = StartUI.CreateRect("Options Menu", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));
        GameObject menuItems = StartUI.CreateRect("Menu Items", menu.transform, new Vector2(960f, 600f), new Vector2(400f, 600f));

        AudioSource sampleSource = optionsObject.AddComponent<AudioSource>();
        sampleSource.playOnAwake = false;
        sampleSource.clip = GameAssets.uiSampleClip;
        OptionsMenuUI optionsMenuUI = optionsObject.AddComponent<OptionsMenuUI>();
        Wire.Set(optionsMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(optionsMenuUI, "targetTransform", menuItems.transform);

        // startActive: it is the bottom of the menu stack in gameplay, and keeps its buttons when shown.
        GameplayMenuUI gameplayMenuUI = menuItems.AddComponent<GameplayMenuUI>();
        Wire.Set(gameplayMenuUI, "startActive", true);
        Wire.Set(gameplayMenuUI, "uiElementPrefabs", MenuPrefabs.elementPrefabs);
        Wire.Set(gameplayMenuUI, "targetTransform", menuItems.transform);
        Wire.Set(gameplayMenuUI, "parent", menu);
        Wire.Set(gameplayMenuUI, "optionsMenuUI", optionsMenuUI);
        gameplayMenuUI.disableWhenActive = new MonoBehaviour[0];

        // Escape opens and closes the pause menu; it sits outside the menu, which is hidden.
        MenuToggle menuToggle = new GameObject("Pause Toggle").AddComponent<MenuToggle>();
        menuToggle.targetMenu = gameplayMenuUI;

        CreateRewardUI(canvas);
        CreateGameOverScreen(canvas);
        CreateGameEndScreen(canvas);
        TutorialAssets.CreateDialogUI(canvas);

        GameObject tooltipObject = StartUI.CreateRect("Tooltip", canvas, Vector2.zero, new Vector2(300f, 100f));
        CanvasGroup tooltipGroup = tooltipObject.AddComponent<CanvasGroup>();
        tooltipGroup.alpha = 0f;
        tooltipGroup.blocksRaycasts = false;
        tooltipObject.AddComponent<TooltipInstance>();
        StartUI.CreateText("Text", tooltipObject.transform, string.Empty, Vector2.zero, new Vector2(300f, 100f));
    }
}
