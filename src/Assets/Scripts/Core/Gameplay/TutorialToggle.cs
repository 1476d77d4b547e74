/*
 * UI toggle bound to the saved tutorial setting: it shows the current value on enable and writes
 * every change back.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialToggle : MonoBehaviour
{
    Toggle toggle;

    private void OnEnable()
    {
        toggle = GetComponent<Toggle>();
        toggle.isOn = GlobalSavedSettings.PlayTutorial;
        toggle.onValueChanged.AddListener(SetTutorialPlay);
    }
    void OnDisable()
    {
        toggle.onValueChanged.RemoveListener(SetTutorialPlay);
    }

    public static void SetTutorialPlay(bool value)
    {
        GlobalSavedSettings.PlayTutorial = value;
    }
}
