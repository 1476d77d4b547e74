using UnityEngine;
using UnityEngine.UI;

// The tutorial: the hand-laid first area of environment 0 with its TutorialManager and spots, the dialog panel in
// Main that its lessons queue, and the options toggle that turns it on and off. The highlight that the highlight
// spots put on food and obstacles is a prefab, made before any scene exists.
public static class TutorialAssets
{
    // What a run that skips the tutorial gets instead of its food: enough for a first Structure zooid.
    private const int SkipNutrition = 5;

    public static GameObject highlight;

    public static void Register()
    {
        highlight = CreateHighlight();
    }

    // A pale ring, slowly turning, over each piece of food or obstacle.
    private static GameObject CreateHighlight()
    {
        GameObject highlightObject = new GameObject("Highlight");
        GameObject graphics = new GameObject("Graphics");
        graphics.transform.SetParent(highlightObject.transform, false);
        graphics.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        SpriteRenderer ring = graphics.AddComponent<SpriteRenderer>();
        ring.sprite = StartUI.blankSprite;
        ring.color = new Color(1f, 0.85f, 0.3f, 0.5f);
        ring.sortingOrder = 50;
        highlightObject.AddComponent<Rotate>().degreesPerSecond = 90f;
        return highlightObject;
    }

    // The tutorial area, a swim north from the start: a spot on moving; food in a highlight spot; a spot on
    // growth mode; an obstacle full of food in a highlight spot; the exit whirlpool with its spot. Only the dive
    // ends the tutorial (its ProgressManager-less area never opens other whirlpools).
    public static void BuildArea()
    {
        CreateTutorialManager();
        CreateSpot<TutorialSpot>("Movement Spot", new Vector2(0f, 0f), 6f,
            "Swim with W A S D. Your head turns toward the mouse.");
        CreateSpot<FoodHighlightSpot>("Food Spot", new Vector2(0f, 14f), 6f,
            "Swim into the highlighted food to eat it: nutrition fills the bar at the bottom left.").highlight = highlight;
        // A trail of food up the middle (13 nutrition: three triples between singles).
        for (int i = 0; i < 7; i++)
        {
            Consumable piece = i % 2 == 0 && i < 6 ? ZooidAssets.foodTriple : ZooidAssets.foodSingle;
            Object.Instantiate(piece.gameObject, new Vector2(0f, 10f + 1.5f * i), Quaternion.identity);
        }
        CreateSpot<TutorialSpot>("Growth Spot", new Vector2(0f, 26f), 5f,
            "Press Space (or Grow) to enter growth mode and grow your colony with nutrition.");
        CreateSpot<DestructibleHighlightSpot>("Obstacle Spot", new Vector2(0f, 38f), 6f,
            "Ram the highlighted obstacle to break it open for its food.").highlight = highlight;
        Object.Instantiate(EnvironmentAssets.obstacle, new Vector2(4f, 40f), Quaternion.identity);
        CreateSpot<TutorialSpot>("Exit Spot", new Vector2(0f, 50f), 6f,
            "Swim into the whirlpool to dive to the next area.");
        Object.Instantiate(ProgressAssets.whirlpool.gameObject, new Vector2(0f, 54f), Quaternion.identity);
    }

    // A trigger round a point (on Ignore Raycast, as the whirlpool) and, on an active child, the world-space text
    // that TutorialSpot fades and scales in while the player's centre is inside, dimmed in growth mode.
    private static T CreateSpot<T>(string name, Vector2 position, float radius, string text) where T : TutorialSpot
    {
        GameObject spotObject = new GameObject(name);
        spotObject.layer = GameLayers.IgnoreRaycastLayer;
        spotObject.transform.position = position;
        CircleCollider2D trigger = spotObject.AddComponent<CircleCollider2D>();
        trigger.radius = radius;
        trigger.isTrigger = true;
        GameObject canvas = StartUI.CreateRect("Text Canvas", spotObject.transform, Vector2.zero, new Vector2(600f, 150f));
        canvas.transform.localScale = Vector3.one * 0.02f;
        canvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvas.AddComponent<CanvasGroup>().blocksRaycasts = false;
        StartUI.CreateText("Text", canvas.transform, text, Vector2.zero, new Vector2(600f, 150f));
        return spotObject.AddComponent<T>();
    }

    // The lessons (TutorialManager: its chime on the same object) and the current task at the top left, on the
    // area's own canvas, so that it stays while cinematics hide the HUD.
    private static void CreateTutorialManager()
    {
        GameObject canvas = StartUI.CreateCanvas("Tutorial Canvas");
        Text task = StartUI.CreateText("Current Task", canvas.transform, "Current task:\n<color=Orange>Eat, then enter growth mode</color>",
            new Vector2(260f, 1000f), new Vector2(480f, 80f));

        GameObject managerObject = new GameObject("Tutorial Manager");
        AudioSource chime = managerObject.AddComponent<AudioSource>();
        chime.playOnAwake = false;
        chime.clip = new AudioClip();
        chime.clip.name = "Tutorial Chime";
        chime.clip.length = 0.5f;
        TutorialManager manager = managerObject.AddComponent<TutorialManager>();
        Wire.Set(manager, "tutorialSkipNutrition", SkipNutrition);
        Wire.Set(manager, "currentTaskText", task);
        // The head's picture goes on the first at run time.
        Wire.Set(manager, "dialogGrowthMode", new DialogUI.DialogInfo("Growth Mode", "Your colony",
            "Time stands still while you grow. Zooids cost nutrition, and each one costs more than the last of its kind. Space (or Back) leaves growth mode.", null));
        Wire.Set(manager, "dialogStructure", new DialogUI.DialogInfo("Structure Zooids", "Building blocks",
            "Other zooids connect only to structure zooids. Press 1 to pick one, then click beside your head to grow it.", null));
        Wire.Set(manager, "dialogUngrowing", new DialogUI.DialogInfo("Ungrowing", "Taking zooids back",
            "Right-click a zooid (or hold Shift and click it) to ungrow it with the zooids that hang on it. Their nutrition comes back.", null));
        Wire.Set(manager, "dialogCombat", new DialogUI.DialogInfo("Combat Zooids", "Weapons",
            "Combat zooids fight other creatures. Every kind of zooid is open to you now: press 3 to pick a combat zooid and grow it.", null));
        Wire.Set(manager, "dialogSkillUsage", new DialogUI.DialogInfo("Skills", "Using your zooids",
            "Zooids bring skills. The skill bar shows each under its key; a skill takes energy from the orb, then cools down.", null));
        Wire.Set(manager, "dialogSkillUsageExtended", new DialogUI.DialogInfo("Skills", "Keys",
            "Leave growth mode, then press a skill's key to use it: the first is the left mouse button.", null));
        Wire.Set(manager, "dialogSkillManipulation", new DialogUI.DialogInfo("Skill Slots", "Your own layout",
            "In growth mode, drag a skill slot onto another to swap them, or click one to bind it to another key.", null));
    }

    // Over Main's gameplay UI, the shared dialog (DialogUI.instance): child 0, the panel, hides at Awake and shows
    // each queued dialog in turn while the game is paused. Close is the scene's persistent call TogglePanel(false)
    // (no code calls it; with no argument passed the bool is false, as an unticked static argument): the next
    // queued dialog, or the panel hidden and the game resumed.
    public static void CreateDialogUI(Transform canvas)
    {
        GameObject dialogObject = StartUI.CreateRect("Dialog", canvas, new Vector2(960f, 540f), new Vector2(800f, 500f));
        GameObject panel = StartUI.CreateRect("Panel", dialogObject.transform, Vector2.zero, new Vector2(800f, 500f));
        StartUI.AddImage(panel).color = new Color(0f, 0.05f, 0.1f, 0.9f);
        Text title = StartUI.CreateText("Title", panel.transform, string.Empty, new Vector2(0f, 200f), new Vector2(760f, 60f));
        Text subTitle = StartUI.CreateText("Subtitle", panel.transform, string.Empty, new Vector2(0f, 150f), new Vector2(760f, 40f));
        Image image = StartUI.AddImage(StartUI.CreateRect("Image", panel.transform, new Vector2(-300f, 20f), new Vector2(120f, 120f)));
        image.raycastTarget = false;
        Text body = StartUI.CreateText("Body", panel.transform, string.Empty, new Vector2(70f, 20f), new Vector2(600f, 220f));
        Button close = StartUI.CreateButton("Close", panel.transform, "Close", new Vector2(0f, -190f), new Vector2(200f, 50f));

        DialogUI dialogUI = dialogObject.AddComponent<DialogUI>();
        close.onClick.AddPersistentCall(dialogUI, "TogglePanel", false);
        Wire.Set(dialogUI, "isSingleton", true);
        Wire.Set(dialogUI, "title", title);
        Wire.Set(dialogUI, "subTitle", subTitle);
        Wire.Set(dialogUI, "bodyText", body);
        Wire.Set(dialogUI, "image", image);
    }

    // The options' "Play Tutorial" toggle, beside the menu items: TutorialToggle shows GlobalSavedSettings.PlayTutorial
    // on it and saves each change. Inactive until its menu shows it (the menu's showOnlyWithMenu).
    public static GameObject CreateTutorialToggle(Transform parent, Vector2 position)
    {
        Toggle toggle = Object.Instantiate(MenuPrefabs.elementPrefabs.togglePrefab, parent);
        toggle.name = "Tutorial Toggle";
        ((RectTransform)toggle.transform).anchoredPosition = position;
        toggle.GetComponentInChildren<Text>().text = "Play Tutorial";
        toggle.gameObject.AddComponent<TutorialToggle>();
        toggle.gameObject.SetActive(false);
        return toggle.gameObject;
    }
}
