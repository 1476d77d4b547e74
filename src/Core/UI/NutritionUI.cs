/*
 * Shows the main siphonophore's nutrition as "current/max" text and a fill image tinted for
 * over-capacity, full or normal. Every frame it checks whether MainSiphonophore.Instance has
 * changed and, if so, moves its event subscriptions to the new instance. When no live target
 * remains it writes "DEAD" once and empties the bar. Nutrition gains play a sound whose pitch
 * comes from a curve evaluated at the current fill ratio.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remember to set "Play on Awake" to false!
/// </summary>
public class NutritionUI : MonoBehaviour, ITooltipProvider {
  [SerializeField] private Color overnutritionColor;
  [SerializeField] private Color fullNutritionColor;
  [SerializeField] private Color normalNutritionColor;
  [SerializeField] private Text text;
  [SerializeField] private Image image;
  [SerializeField] private AnimationCurve foodGainPitch;
  private const string textString = "{0}/{1}";

  private AudioSource audioSource;
  private Siphonophore target;
  private bool dead;

  private void Awake() {
    audioSource = GetComponent<AudioSource>();
  }

  private void Update() {
    if(target != MainSiphonophore.Instance) {
      RegisterTarget(MainSiphonophore.Instance);
    }
    // The dead flag keeps the DEAD text from being rewritten each frame; it resets when a new
    // target registers.
    if(!target && !dead) {
      dead = true;
      text.text = "DEAD";
      image.fillAmount = 0;
    }
  }

  /// <summary>
  /// Unsubscribing first keeps the old target from calling into this UI, and the immediate UpdateUI
  /// shows current values without waiting for an event.
  /// </summary>
  private void RegisterTarget(Siphonophore siphonophore) {
    UnregisterTarget();
    target = siphonophore;
    if(target) {
      target.onNutritionChanged += UpdateUI;
      target.onStructureChanged += UpdateUI;
      target.onNutritionGained += PlayNutritionGainSound;
      UpdateUI();
      dead = false;
    }
  }

  private void UnregisterTarget() {
    if(target == null)
      return;
    target.onNutritionChanged -= UpdateUI;
    target.onStructureChanged -= UpdateUI;
    target.onNutritionGained -= PlayNutritionGainSound;
    target = null;
  }

  private void OnDisable() {
    UnregisterTarget();
  }

  private void PlayNutritionGainSound() {
    // The ratio exceeds 1 when over capacity, and the curve is evaluated at that value.
    var nutrition = (float)target.Nutrition / target.MaxNutrition;
    audioSource.pitch = foodGainPitch.Evaluate(nutrition);
    audioSource.Play();
  }

  private void UpdateUI() {
    text.text = string.Format(textString,
      target.Nutrition, target.MaxNutrition);

    float value = (float)target.Nutrition / target.MaxNutrition;

    image.fillAmount = value;
    Color color = normalNutritionColor;
    // Over capacity takes precedence, then exactly full; anything below max uses the normal
    // colour.
    if(target.Nutrition > target.MaxNutrition)
      color = overnutritionColor;
    else if(target.Nutrition == target.MaxNutrition)
      color = fullNutritionColor;

    image.color = color;
  }

  public string GetTooltipText() {
    string tooltip = "Your current nutrition." +
      "\n\n" +
      "Click here or press <color=orange>space bar</color> to grow new zooids.";
    // The warning is appended only while nutrition is above capacity.
    if(target && target.Nutrition > target.MaxNutrition) {
      tooltip += "\n\n" +
      "<color=#ff0000ff>You're exceeding the nutrition capacity. You will gradually lose nutrition! </color>";
    }
    return tooltip;
  }

  public Vector2 GetTooltipPosition() {
    return transform.position;
  }
}
