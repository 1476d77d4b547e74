/*
 * Base for menus whose controls are built at runtime through a UIElementContainer. Subclasses add
 * their elements in Initialize, which Start calls after Awake has created the container. A static
 * stack shared by every MenuUI tracks which menu is showing: Show deactivates the current top and
 * activates the new one, and HideCurrent pops back to the one below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class MenuUI : MonoBehaviour
{
    [SerializeField]
    private bool startActive;

    [SerializeField]
    protected UIElementPrefabs uiElementPrefabs;

    protected UIElementContainer elementContainer;

    [SerializeField]
    protected Transform targetTransform;

    protected abstract void Initialize();

    [SerializeField]
    private GameObject[] showOnlyWithMenu = new GameObject[0];

    protected void Awake()
    {
        if (targetTransform == null)
        {
            targetTransform = transform;
        }

        elementContainer = new UIElementContainer(targetTransform, uiElementPrefabs);
    }

    /// <summary>
    /// Shared by all menus; the top entry is the menu whose elements are active.
    /// </summary>
    private static Stack<MenuUI> menuStack = new Stack<MenuUI>();

    protected void Start()
    {
        Initialize();

        // A start-active menu becomes the bottom of the stack. Show and HideCurrent call Peek,
        // which throws InvalidOperationException on an empty stack, so some menu must be pushed
        // here before they run.
        if (startActive)
        {
            menuStack.Push(this);
            ActivateElements();
            LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform as RectTransform);
        }
        else
        {
            DeactivateElements();
        }

        elementContainer.AddCustomElements(showOnlyWithMenu);
    }

    protected T AddSubMenu<T>() where T:MenuUI
    {
        // CloneSettings writes into elementContainer, which the new component's Awake creates;
        // Unity runs Awake inside AddComponent when the GameObject is active.
        T newMenu = gameObject.AddComponent<T>();
        newMenu.CloneSettings(this);
        return newMenu;
    }

    /// <summary>
    /// Copies prefabs, custom objects and target transform, and points the existing container at
    /// them, so the submenu builds into the same place as this menu.
    /// </summary>
    public void CloneSettings(MenuUI target)
    {
        uiElementPrefabs = target.uiElementPrefabs;
        elementContainer.elementPrefabs = uiElementPrefabs;
        showOnlyWithMenu = target.showOnlyWithMenu;
        targetTransform = target.targetTransform;
        elementContainer.elementParent = targetTransform;
    }

    public void Show()
    {
        menuStack.Peek().DeactivateElements();
        menuStack.Push(this);
        menuStack.Peek().ActivateElements();
        LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform as RectTransform);
        AfterShow();
    }

    protected virtual void AfterShow()
    {

    }

    protected virtual void BeforeHide()
    {

    }

    /// <summary>
    /// Needs at least two stack entries, since the new top is peeked and reactivated after the pop;
    /// BeforeHide runs on the menu calling this, which need not be the top.
    /// </summary>
    protected void HideCurrent()
    {
        BeforeHide();
        menuStack.Peek().DeactivateElements();
        menuStack.Pop();
        menuStack.Peek().ActivateElements();
    }

    protected bool MenuIsTopElement()
    {
        return menuStack.Peek() == this;
    }

    protected void ActivateElements()
    {
        elementContainer.ActivateElements();
    }

    protected void DeactivateElements()
    {
        elementContainer.DeactivateElements();
    }

    protected void AddCustomElement(GameObject element)
    {
        elementContainer.AddCustomElement(element);
    }

    protected T CreateElement<T>(T prefab, string text = null, string tooltip = null) where T:Component
    {
        return elementContainer.CreateElement(prefab, text, tooltip);
    }

    protected Text CreateLabel(string label, float scale = 1f)
    {
        return elementContainer.CreateLabel(label, scale);
    }

    protected Button CreateButton(string text, UnityEngine.Events.UnityAction onClickAction, string tooltip = null)
    {
        return elementContainer.CreateButton(text, onClickAction, tooltip);
    }

    protected Button CreateButton(string text, string tooltip = null)
    {
        return elementContainer.CreateButton(text, tooltip);
    }

    protected Slider CreateSlider(string label, string valueFormat, float minValue, float maxValue, float initialValue, UnityEngine.Events.UnityAction<float> onSliderChangeAction, string tooltip = null)
    {
        return elementContainer.CreateSlider(label, valueFormat, minValue, maxValue, initialValue, onSliderChangeAction, tooltip);
    }

    protected Toggle CreateToggle(string label, UnityEngine.Events.UnityAction<bool> onValueChangeAction, string tooltip = null)
    {
        return elementContainer.CreateToggle(label, onValueChangeAction, tooltip);
    }

    protected RebindOptionUI CreateRebindOption(GameKey key, InputManager inputManager)
    {
        return elementContainer.CreateRebindOption(key, inputManager);
    }

    protected EnumUI CreateEnumUI(System.Type enumType, string label, int initialValue, System.Action<int> enumValueChanged, string tooltip = null)
    {
        return elementContainer.CreateEnumUI(enumType, label, initialValue, enumValueChanged, tooltip);
    }

    protected LayoutElement CreateFlexibleSpace(float weight = 1f)
    {
        return elementContainer.CreateFlexibleSpace(weight);
    }

    /// <summary>
    /// Reports the address to UIAnalytics before asking the platform to open it.
    /// </summary>
    protected void OpenURL(string url)
    {
        UIAnalytics.OnOpenURL(url);
        Application.OpenURL(url);
    }
}
