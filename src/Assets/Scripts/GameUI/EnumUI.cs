/*
 * Shows an enum setting as a clickable "< value >" text that moves to the next name on each click,
 * wrapping at the end, and reports the new position through the callback passed to Initialize.
 * Initialize must run before the first click, because the click handler reads the names it fills
 * in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnumUI : MonoBehaviour
{
    [SerializeField]
    private Text labelText;
    [SerializeField]
    private Text valueText;

    private string[] valueNames;
    private int currentValue;

    private Action<int> enumValueChanged;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnValueChanged);
    }

    public void Initialize(Type enumType, string label, int initialValue, Action<int> enumValueChanged)
    {
        valueNames = Enum.GetNames(enumType);
        for (int i = 0; i < valueNames.Length; i++)
        {
            // Underscores become spaces only for display; the int passed around is a position in
            // this name array.
            valueNames[i] = valueNames[i].Replace('_', ' ');
        }
        labelText.text = label;
        currentValue = initialValue;
        this.enumValueChanged = enumValueChanged;
        UpdateValueLabel();
    }

    private void OnValueChanged()
    {
        currentValue++;
        // Example: with three names and currentValue 2, 3 % 3 wraps back to 0.
        currentValue %= valueNames.Length;
        UpdateValueLabel();
        enumValueChanged(currentValue);
    }

    private void UpdateValueLabel()
    {
        valueText.text = string.Format("< {0} >", valueNames[currentValue]);
    }
}
