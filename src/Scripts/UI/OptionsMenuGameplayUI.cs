/*
 * Builds the gameplay options menu with MenuUI helpers, wiring each control's callback straight to
 * a static setting on PlayerControls or CameraFollow.Settings. The movement-type selector is made
 * first and initialized again once the tank sensitivity slider exists, so its callback can also
 * show or hide that slider's children. Below the camera settings it lists one rebind row per game
 * key in groups, a reset-to-defaults button and a button that opens the progress-reset submenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuGameplayUI : MenuUI {
    protected override void Initialize() {
        CreateLabel("Gameplay", 1.5f);
        CreateFlexibleSpace();

        // Declared ahead of the selector so that the selector's second callback, set below, can
        // capture the slider.
        Slider tankSensitivitySlider = null;

        EnumUI controlTypeUI = CreateEnumUI(typeof(PlayerControls.MovementControlType), "Movement Type", (int)PlayerControls.ControlType, (x) => {
            PlayerControls.ControlType = (PlayerControls.MovementControlType)x;
        });
        tankSensitivitySlider = CreateSlider("Tank Turn Sensitivity", "{0:P0}", 0, 5, PlayerControls.TankTurnSensitivity, (x) => {
            PlayerControls.TankTurnSensitivity = x;
        });

        // Initialized again now that the slider exists, with a callback that also toggles the
        // slider's children to match the chosen type.
        controlTypeUI.Initialize(typeof(PlayerControls.MovementControlType), "Movement Type", (int)PlayerControls.ControlType, (x) => {
            PlayerControls.ControlType = (PlayerControls.MovementControlType)x;

            // Show only the tank-specific sliders
            foreach (Transform child in tankSensitivitySlider.transform) {
                child.gameObject.SetActive((PlayerControls.ControlType == PlayerControls.MovementControlType.Tank));
            }
        });
        // Show only the tank-specific sliders
        foreach (Transform child in tankSensitivitySlider.transform) {
            child.gameObject.SetActive((PlayerControls.ControlType == PlayerControls.MovementControlType.Tank));
        }

        CreateEnumUI(typeof(CameraFollow.Settings.ViewOffsetMethodType), "Camera Offset Method", (int)CameraFollow.Settings.ViewOffsetMethod, (x) => {
            CameraFollow.Settings.ViewOffsetMethod = (CameraFollow.Settings.ViewOffsetMethodType)x;
        });
        CreateSlider("Camera Offset Sensitivity", "{0:P0}", 0f, 2, CameraFollow.Settings.ViewOffsetSensitivity, (x) => {
            CameraFollow.Settings.ViewOffsetSensitivity = x;
        });

        CreateLabel(string.Empty, 2);
        CreateLabel("Controls", 1);

        InputManager inputManager = InputManager.Instance;
        // Each group of keys is followed by an empty label as a visual gap.
        foreach (var group in InputManager.GetGameKeyGroups()) {
            foreach (var gameKey in group) {
                CreateRebindOption(gameKey, inputManager);
            }
            CreateLabel(string.Empty);
        }
        CreateButton("Reset to defaults", inputManager.ResetToDefaults);

        CreateLabel(string.Empty, 2);
        var subMenu = AddSubMenu<OptionsMenuGameplayResetProgressUI>();
        CreateButton("Reset Game Progress", subMenu.Show);

        CreateFlexibleSpace(2);
        CreateButton("Back", HideCurrent);
    }
}
