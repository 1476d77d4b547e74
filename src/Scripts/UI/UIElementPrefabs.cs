/*
 * Asset that holds the prefabs UIElementContainer instantiates for each kind of menu element.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElementPrefabs : ScriptableObject {
    public GameObject labelPrefab;
    public Button buttonPrefab;
    public Slider sliderPrefab;
    public Toggle togglePrefab;
    public EnumUI enumUIPrefab;
    public RebindOptionUI rebindOptionUIPrefab;
}
