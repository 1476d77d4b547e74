using UnityEngine;
using UnityEngine.UI;

// The gameplay HUD's prefabs: the skill slot that SkillUIManager adds once per key binding, and what the build
// panel and the zooid overlays make per zooid type and per zooid. Made before any scene exists, so they are prefabs.
public static class HudPrefabs
{
    private static readonly Vector2 slotSize = new Vector2(80f, 80f);

    public static SkillUIElement skillSlot;
    public static GameObject buildElementCollection;
    public static BuildElementUI buildElement;
    public static ZooidButtonUI zooidButton;
    public static ZooidRegrowUIElement regrowGhost;
    public static ZooidUIOverlay zooidOverlay;

    public static void Register()
    {
        skillSlot = CreateSkillSlot();
        buildElementCollection = CreateBuildElementCollection();
        buildElement = CreateBuildElement();
        zooidButton = CreateZooidButton();
        regrowGhost = CreateRegrowGhost();
        zooidOverlay = CreateZooidOverlay();
    }

    // One group of the build panel: its title (BuildUIManager names it after the zooid type and describes it in
    // the title's tooltip) over a grid of build elements.
    private static GameObject CreateBuildElementCollection()
    {
        GameObject collection = StartUI.CreateRect("Build Element Collection", null, Vector2.zero, new Vector2(300f, 260f));
        Text title = StartUI.CreateText("Title", collection.transform, string.Empty, new Vector2(0f, 110f), new Vector2(300f, 40f));
        title.raycastTarget = true;
        title.gameObject.AddComponent<SimpleTooltip>();
        GameObject grid = StartUI.CreateRect("Grid", collection.transform, new Vector2(0f, -20f), new Vector2(300f, 220f));
        GridLayoutGroup layout = grid.AddComponent<GridLayoutGroup>();
        layout.cellSize = slotSize;
        layout.spacing = new Vector2(10f, 10f);
        layout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        return collection;
    }

    // A zooid to grow: a backdrop that takes the pointer (and shimmers while hovered), the pulsing outline of an
    // affordable element, the zooid's picture and its cost.
    private static BuildElementUI CreateBuildElement()
    {
        GameObject elementObject = StartUI.CreateRect("Build Element", null, Vector2.zero, slotSize);
        StartUI.AddImage(elementObject).color = new Color(0f, 0f, 0f, 0.5f);
        Wire.Set(elementObject.AddComponent<PointerOverTimeAsUV1>(), "timeMultiplierChangeSpeed", 4f);
        elementObject.AddComponent<AudioSource>().playOnAwake = false;
        BuildElementUI element = elementObject.AddComponent<BuildElementUI>();
        element.outline = StartUI.AddImage(StartUI.CreateRect("Outline", elementObject.transform, Vector2.zero, slotSize));
        element.outline.raycastTarget = false;
        element.partDisplay = StartUI.AddImage(StartUI.CreateRect("Part", elementObject.transform, Vector2.zero, new Vector2(60f, 60f)));
        element.partDisplay.raycastTarget = false;
        element.costText = StartUI.CreateText("Cost", elementObject.transform, string.Empty, new Vector2(25f, -25f), new Vector2(30f, 30f));
        return element;
    }

    // Sits over a grown zooid in build mode (BuildUIManager sizes it to the zooid): drag it to move the zooid,
    // Shift+click or right-click it to ungrow.
    private static ZooidButtonUI CreateZooidButton()
    {
        GameObject buttonObject = StartUI.CreateRect("Zooid Button", null, Vector2.zero, Vector2.one);
        StartUI.AddImage(buttonObject).color = Color.clear;
        ZooidButtonUI button = buttonObject.AddComponent<ZooidButtonUI>();
        Wire.Set(button, "highlightDistance", 2f);
        return button;
    }

    // The translucent picture of a lost blueprint zooid that will regrow.
    private static ZooidRegrowUIElement CreateRegrowGhost()
    {
        GameObject ghostObject = StartUI.CreateRect("Regrow Ghost", null, Vector2.zero, Vector2.one);
        StartUI.AddImage(ghostObject).raycastTarget = false;
        return ghostObject.AddComponent<ZooidRegrowUIElement>();
    }

    // The zooid's picture over it. It lets the pointer through, so that mouse skills work over the colony.
    private static ZooidUIOverlay CreateZooidOverlay()
    {
        GameObject overlayObject = StartUI.CreateRect("Zooid Overlay", null, Vector2.zero, new Vector2(24f, 24f));
        Image image = StartUI.AddImage(overlayObject);
        image.color = new Color(1f, 1f, 1f, 0.5f);
        image.raycastTarget = false;
        return overlayObject.AddComponent<ZooidUIOverlay>();
    }

    // Background (tinted by state), the skill's icon, a filled cooldown overlay and the key label. A click
    // uses the skill (or rebinds it in build mode): a persistent call, as the scene file would hold.
    private static SkillUIElement CreateSkillSlot()
    {
        GameObject slotObject = StartUI.CreateRect("Skill Slot", null, Vector2.zero, slotSize);
        Button button = StartUI.AddButton(slotObject);
        Image background = (Image)button.targetGraphic;
        SkillUIElement slot = slotObject.AddComponent<SkillUIElement>();
        button.onClick.AddPersistentCall(slot, "OnClick", false);

        Image icon = StartUI.AddImage(StartUI.CreateRect("Icon", slotObject.transform, Vector2.zero, new Vector2(60f, 60f)));
        icon.raycastTarget = false;
        Image cooldown = StartUI.AddImage(StartUI.CreateRect("Cooldown", slotObject.transform, Vector2.zero, slotSize));
        cooldown.type = Image.Type.Filled;
        cooldown.fillAmount = 0f;
        cooldown.color = new Color(0f, 0f, 0f, 0.6f);
        cooldown.raycastTarget = false;
        StartUI.CreateText("Key", slotObject.transform, string.Empty, new Vector2(0f, -55f), new Vector2(80f, 30f));

        Wire.Set(slot, "backgroundImage", background);
        Wire.Set(slot, "skillImage", icon);
        Wire.Set(slot, "cooldownImage", cooldown);
        Wire.Set(slot, "skillNeutral", new Color(0.5f, 0.5f, 0.5f));
        Wire.Set(slot, "skillNeutralSprite", StartUI.blankSprite);
        Wire.Set(slot, "skillAvailable", Color.white);
        Wire.Set(slot, "skillAvailableSprite", StartUI.blankSprite);
        Wire.Set(slot, "skillOutOfEnergy", new Color(0.8f, 0.3f, 0.3f));
        Wire.Set(slot, "skillOutOfEnergySprite", StartUI.blankSprite);
        return slot;
    }
}
