/*
 * Fills its references by lookup when Initialize is called, replacing any assigned values. It
 * takes the first Image and Text on this object or its children, and the Button on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonUI : MonoBehaviour {
    public Image backgroundImage;
    public Text text;
    public Button button;

    public void Initialize() {
        backgroundImage = GetComponentInChildren<Image>();
        text = GetComponentInChildren<Text>();
        button = GetComponent<Button>();
    }
}
