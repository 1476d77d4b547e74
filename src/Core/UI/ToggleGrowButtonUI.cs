/*
 * Toggles build mode from a button click or the GrowthToggle key while player controls are
 * enabled, switching the label between "Grow" and "Back". The outline fades toward a pulsing white
 * highlight when nutrition is at or above capacity outside build mode, and fades back otherwise.
 * Unscaled time keeps the fade running even when the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Right side growth button handler
/// </summary>
public class ToggleGrowButtonUI : MonoBehaviour {
  [SerializeField] private Text text;
  [SerializeField] private Image outline;
  private float currentOutlineState;
  private BuildUITransition buildUITransition;
  private const string growLabel = "Grow";
  private const string exitLabel = "Back";

  private Color baseOutline;
  private Color highlight = Color.white;

  private void Awake() {
    buildUITransition = GetComponentInParent<BuildUITransition>();
    Button button = GetComponent<Button>();
    button.onClick.AddListener(OnClick);

    baseOutline = outline.color;
  }

  private void OnClick() {
    Toggle();
  }

  private void Update() {
    if(InputManager.GetKeyDown(GameKey.GrowthToggle)) {
      Toggle();
    }

    UpdateButtonOutline();
  }

  private void Toggle() {
    if(!PlayerControls.ControlsEnabled)
      return;
    buildUITransition.Toggle();
    // The label is read after toggling, so it names the action the next press will take.
    text.text = BuildUITransition.InBuildMode ? exitLabel : growLabel;
  }

  private void UpdateButtonOutline() {
    Siphonophore siphonophore = MainSiphonophore.Instance;
    if(!siphonophore)
      return;


    bool enableHighlight = siphonophore.Nutrition >= siphonophore.MaxNutrition
      && !BuildUITransition.InBuildMode;

    int dir = enableHighlight ? 1 : 0;

    // A rate of 2 per second means a full fade in or out takes half a second.
    currentOutlineState = Mathf.MoveTowards(currentOutlineState, dir, Time.unscaledDeltaTime * 2);

    float pulse = GraphicUtils.GetOutlinePulse();
    outline.color = Color.Lerp(baseOutline, highlight, currentOutlineState * pulse);
  }
}
