/*
 * Lets the player cycle the movement control type with the E key or, if one is attached, a button
 * click. It shows the current type in a child Text. Enum names are prettified once in Awake, and
 * on each change the local index wraps around the enum count before it is written to
 * PlayerControls.ControlType.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMovementTypeUI : MonoBehaviour {
    Text text;
    const string movementControlsTextContent = "Press <color=orange>E</color> to change movement type.\nCurrent movement type:\n<color=orange>{0}</color>";
    readonly string[] movementControlTypeNames = System.Enum.GetNames(typeof(PlayerControls.MovementControlType));

    int currentMovementType;

    private void Awake() {
        currentMovementType = (int)PlayerControls.ControlType;
        for (int i = 0; i < movementControlTypeNames.Length; ++i) {
            movementControlTypeNames[i] = StringBeautifier.SpaceCapitalLetters(movementControlTypeNames[i]);
        }

        var button = GetComponent<Button>();
        if (button != null) {
            button.onClick.AddListener(OnMovementTypeChanged);
        }

        text = GetComponentInChildren<Text>();
        RegenerateUI();
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.E)) {
            OnMovementTypeChanged();
        }
    }

    void OnMovementTypeChanged() {
        // Wraps by the number of names: with three types, index 2 advances to 3 and becomes 0.
        currentMovementType++;
        currentMovementType %= movementControlTypeNames.Length;
        PlayerControls.ControlType = (PlayerControls.MovementControlType)currentMovementType;
        RegenerateUI();
    }

    void RegenerateUI() {
        text.text = string.Format(movementControlsTextContent, movementControlTypeNames[currentMovementType]);
        string descriptionText = string.Format(movementControlsTextContent, movementControlTypeNames[currentMovementType]);
        // The AutoTurn type gets an extra line telling the player to click the mouse button to
        // move.
        switch (PlayerControls.ControlType) {
            case PlayerControls.MovementControlType.AutoTurn:
                descriptionText += "\nAlso click <color=orange>mouse button</color> to move";
                break;
        }
        text.text = descriptionText;
    }
}
