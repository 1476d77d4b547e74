/*
 * Shows a fill fraction by writing it into the bar transform's x scale, leaving y and z unchanged.
 */
using UnityEngine;

public class BarUI : MonoBehaviour {

    public Transform barTransform;

    void Start() { }
    void Update() { }

    public void SetBarCompletion(float value) {
        Vector3 newScale = barTransform.localScale;
        newScale.x = value;
        barTransform.localScale = newScale;
    }
}
