/*
 * Register builds each menu element once, stores them in one UIElementPrefabs asset registered in
 * Resources, and then builds the disabled button. Each builder makes a parentless root rect of
 * elementSize, adds its main component and then child texts at fixed offsets. Private fields are
 * filled through Wire.Set by field name. Both public fields stay null until Register has run.
 */
using UnityEngine;
using UnityEngine.UI;

// The menu element prefabs that UIElementContainer clones (the UIElementPrefabs asset) and the main menu's
// disabled button. Made before any scene exists, so they are prefabs: outside every scene, never awake.
public static class MenuPrefabs
{
    /// <summary>
    /// Every root is 400 by 50, and the child texts of 200 width at x ±100 split it into two
    /// halves.
    /// </summary>
    private static readonly Vector2 elementSize = new Vector2(400f, 50f);

    public static UIElementPrefabs elementPrefabs;
    public static Button disabledButtonPrefab;

    public static void Register()
    {
        elementPrefabs = ScriptableObject.CreateInstance<UIElementPrefabs>();
        // The asset's name is the same string as its Resources key below.
        elementPrefabs.name = "UIElementPrefabs";
        // The label prefab is stored as the text's GameObject, not as its Text component.
        elementPrefabs.labelPrefab = StartUI.CreateText("Label", null, string.Empty, Vector2.zero, elementSize).gameObject;
        elementPrefabs.buttonPrefab = StartUI.CreateButton("Button", null, string.Empty, Vector2.zero, elementSize);
        elementPrefabs.sliderPrefab = CreateSlider();
        elementPrefabs.togglePrefab = CreateToggle();
        elementPrefabs.enumUIPrefab = CreateEnumUI();
        elementPrefabs.rebindOptionUIPrefab = CreateRebindOption();
        // Registered only after all six fields are set, so a lookup never sees a partly filled
        // asset.
        Resources.Register("UIElementPrefabs", elementPrefabs);

        disabledButtonPrefab = CreateDisabledButton();
    }

    // Texts [0] label and [1] value, both active.
    private static Slider CreateSlider()
    {
        GameObject sliderObject = StartUI.CreateRect("Slider", null, Vector2.zero, elementSize);
        Slider slider = sliderObject.AddComponent<Slider>();
        // The label at -100 spans -200 to 0 and the value at +100 spans 0 to 200, together filling
        // the root's 400 width.
        StartUI.CreateText("Label", sliderObject.transform, string.Empty, new Vector2(-100f, 0f), new Vector2(200f, 50f));
        StartUI.CreateText("Value", sliderObject.transform, string.Empty, new Vector2(100f, 0f), new Vector2(200f, 50f));
        return slider;
    }

    private static Toggle CreateToggle()
    {
        GameObject toggleObject = StartUI.CreateRect("Toggle", null, Vector2.zero, elementSize);
        Image background = StartUI.AddImage(toggleObject);
        Toggle toggle = toggleObject.AddComponent<Toggle>();
        toggle.targetGraphic = background;
        // The checkmark at -175, 40 wide, spans -195 to -155, so it stays clear of the label
        // below, which at 25 and 350 wide spans -150 to 200.
        GameObject checkmark = StartUI.CreateRect("Checkmark", toggleObject.transform, new Vector2(-175f, 0f), new Vector2(40f, 40f));
        toggle.graphic = StartUI.AddImage(checkmark);
        StartUI.CreateText("Label", toggleObject.transform, string.Empty, new Vector2(25f, 0f), new Vector2(350f, 50f));
        return toggle;
    }

    // EnumUI.Awake takes the Button on its own GameObject.
    private static EnumUI CreateEnumUI()
    {
        GameObject enumObject = StartUI.CreateRect("EnumUI", null, Vector2.zero, elementSize);
        Button button = StartUI.AddButton(enumObject);
        EnumUI enumUI = enumObject.AddComponent<EnumUI>();
        // The string names the private EnumUI field that receives this text, and it must match
        // that field exactly.
        Wire.Set(enumUI, "labelText", StartUI.CreateText("Label", enumObject.transform, string.Empty, new Vector2(-100f, 0f), new Vector2(200f, 50f)));
        Wire.Set(enumUI, "valueText", StartUI.CreateText("Value", enumObject.transform, string.Empty, new Vector2(100f, 0f), new Vector2(200f, 50f)));
        return enumUI;
    }

    // Saved inactive: RebindOptionUI.OnEnable needs the InputManager that Initialize gives it after cloning.
    private static RebindOptionUI CreateRebindOption()
    {
        GameObject optionObject = StartUI.CreateRect("RebindOption", null, Vector2.zero, elementSize);
        Button button = StartUI.AddButton(optionObject);
        RebindOptionUI option = optionObject.AddComponent<RebindOptionUI>();
        Wire.Set(option, "bindingName", StartUI.CreateText("Name", optionObject.transform, string.Empty, new Vector2(-100f, 0f), new Vector2(200f, 50f)));
        Wire.Set(option, "currentKeyText", StartUI.CreateText("Key", optionObject.transform, string.Empty, new Vector2(100f, 0f), new Vector2(200f, 50f)));
        // The row's own Button from above becomes the binding button.
        Wire.Set(option, "bindingButton", button);
        // Deactivated last, after all wiring, so each clone starts inactive until it is activated.
        optionObject.SetActive(false);
        return option;
    }

    // A greyed, non-interactable button. It sits below the list so that the pointer can rest on it for its tooltip.
    private static Button CreateDisabledButton()
    {
        Button button = StartUI.CreateButton("Disabled Button", null, string.Empty, new Vector2(0f, -150f), elementSize);
        button.interactable = false;
        // The disabled tint covers only the target graphic, so the child label is greyed here
        // separately.
        button.GetComponentInChildren<Text>().color = Color.gray;
        return button;
    }
}
