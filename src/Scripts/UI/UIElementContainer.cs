/*
 * Creates menu elements from a set of prefabs under one parent and records each created or added
 * object, so the whole set can be shown or hidden together. CreateElement is the shared path: it
 * instantiates, sets an optional label and attaches tooltip text. The typed helpers build on it,
 * while labels and flexible spaces are made directly and then recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class UIElementContainer {
	public UIElementPrefabs elementPrefabs;
	public Transform elementParent;

	private List<GameObject> uiElements = new List<GameObject>();

	public UIElementContainer(Transform elementParent, UIElementPrefabs elementPrefabs) {
		this.elementParent = elementParent;
		this.elementPrefabs = elementPrefabs;
	}

	/// <summary>
	/// Adds objects made elsewhere so that activation and deactivation also cover them.
	/// </summary>
	public void AddCustomElements(IEnumerable<GameObject> elements) {
		uiElements.AddRange(elements);
	}

	public void AddCustomElement(GameObject element) {
		uiElements.Add(element);
	}

	public void ActivateElements() {
		foreach (var element in uiElements) {
			element.gameObject.SetActive(true);
		}
	}

	public void DeactivateElements() {
		foreach (var element in uiElements) {
			element.gameObject.SetActive(false);
		}
	}

	public T CreateElement<T>(T prefab, string label = null, string tooltip = null) where T : Component {
		T newElement = Object.Instantiate(prefab, elementParent);

		if (!string.IsNullOrEmpty(label)) {
			// Only the first Text found in the children receives the label.
			newElement.GetComponentInChildren<Text>().text = label;
		}

		if (!string.IsNullOrEmpty(tooltip)) {
			var tooltipComponent = newElement.GetComponentInChildren<SimpleTooltip>();
			if (tooltipComponent == null) {
				// For stuff like the Gameplay UI sliders, which use the element container differently and pass in the slider prefab rather than UI element group prefab
				tooltipComponent = newElement.gameObject.AddComponent<SimpleTooltip>();
			}
			tooltipComponent.text = tooltip;
		}

		uiElements.Add(newElement.gameObject);

		return newElement;
	}

	public Text CreateLabel(string label, float scale = 1) {
		var newLabel = Object.Instantiate(elementPrefabs.labelPrefab, elementParent);
		var labelText = newLabel.GetComponentInChildren<Text>();
		labelText.text = label;
		// Scale multiplies the prefab's font size and rounds it: a 24-point label at scale 1.5
		// becomes 36.
		labelText.fontSize = Mathf.RoundToInt(labelText.fontSize * scale);
		uiElements.Add(newLabel);
		return labelText;
	}

	public Button CreateButton(string label, UnityAction onClickAction, string tooltip = null) {
		var newButton = CreateButton(label, tooltip);
		newButton.onClick.AddListener(onClickAction);
		return newButton;
	}

	public Button CreateButton(string label, string tooltip = null) {
		var newButton = CreateElement(elementPrefabs.buttonPrefab, label, tooltip);
		return newButton;
	}

	public Slider CreateSlider(string label, string valueFormat, float minValue, float maxValue, float initialValue, UnityAction<float> onSliderChangeAction, string tooltip = null) {
		var slider = CreateElement(elementPrefabs.sliderPrefab, null, tooltip);
		var textArray = slider.GetComponentsInChildren<Text>();
		// Expects at least two Text children in the slider prefab: the first takes the label and
		// the second shows the formatted value.
		textArray[0].text = label;
		slider.minValue = minValue;
		slider.maxValue = maxValue;

		Text valueText = textArray[1];
		// The value-label listener is added before the initial value is set and the caller's
		// callback only after, so setting the initial value updates the label without invoking the
		// caller.
		slider.onValueChanged.AddListener((float x) => {
			valueText.text = string.Format(valueFormat, x);
		});
		slider.value = initialValue;
		// Also set directly, since assigning a value equal to the current one raises no change
		// event.
		valueText.text = string.Format(valueFormat, slider.value);

		slider.onValueChanged.AddListener(onSliderChangeAction);

		return slider;
	}

	public Toggle CreateToggle(string label, UnityAction<bool> onValueChangeAction, string tooltip = null) {
		var toggle = CreateElement(elementPrefabs.togglePrefab, label, tooltip);
		toggle.onValueChanged.AddListener(onValueChangeAction);
		return toggle;
	}

	public RebindOptionUI CreateRebindOption(GameKey key, InputManager inputManager) {
		// Rebind rows get no label or tooltip here, because Initialize fills in their texts.
		var option = CreateElement(elementPrefabs.rebindOptionUIPrefab);
		option.Initialize(key, inputManager);
		return option;
	}

	public EnumUI CreateEnumUI(System.Type enumType, string label, int initialValue, System.Action<int> enumValueChanged, string tooltip = null) {
		var enumUI = CreateElement(elementPrefabs.enumUIPrefab, null, tooltip);
		enumUI.Initialize(enumType, label, initialValue, enumValueChanged);
		return enumUI;
	}

	public LayoutElement CreateFlexibleSpace(float weight = 1) {
		// In a layout group, a weight of 2 claims twice the spare height that a weight of 1 does.
		var obj = new GameObject("Flexible Space");
		obj.transform.SetParent(elementParent);
		var layoutElement = obj.AddComponent<LayoutElement>();
		layoutElement.flexibleHeight = weight;
		uiElements.Add(obj);
		return layoutElement;
	}
}
