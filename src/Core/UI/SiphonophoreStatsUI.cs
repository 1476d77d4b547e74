/*
 * Each frame sets the speed slider to the main siphonophore's movement zooid count divided by its
 * mass, skipping when there is no instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiphonophoreStatsUI : MonoBehaviour {
  [SerializeField] private Slider speedSlider;
  private Siphonophore siphonophore;

  private void Update() {
    UpdateStats();
  }

  private void UpdateStats() {
    siphonophore = MainSiphonophore.Instance;
    if(siphonophore == null) return;
    speedSlider.value = siphonophore.MovementZooidCount / siphonophore.Mass;
  }
}
