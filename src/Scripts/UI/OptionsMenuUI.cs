/*
 * Builds the top-level options menu. It adds one button for each of the gameplay, audio and
 * graphics submenus, each created with AddSubMenu and opened through its Show method, followed by
 * the version stamp, a privacy button and Back.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class OptionsMenuUI : MenuUI {
    AudioSource audioSource;

    protected override void Initialize() {
        audioSource = GetComponent<AudioSource>();
        // The attached audio source stays muted while the menu is built and is unmuted at the end.
        audioSource.mute = true;
        CreateLabel("Options", 1.5f);
        CreateFlexibleSpace();

        var gameplayUI = AddSubMenu<OptionsMenuGameplayUI>();
        CreateButton("Gameplay", gameplayUI.Show);
        var audioUI = AddSubMenu<OptionsMenuAudioUI>();
        CreateButton("Audio", audioUI.Show);
        var graphicsUI = AddSubMenu<OptionsMenuGraphicsUI>();
        CreateButton("Graphics", graphicsUI.Show);

        CreateFlexibleSpace(2);
        CreateLabel(GameParameters.Instance.versionStamp, 0.3f);

        CreateButton("Privacy", ShowPrivacyOptions);

        CreateButton("Back", HideCurrent);

        audioSource.mute = false;
    }

    private void ShowPrivacyOptions() {
        DataPrivacy.FetchPrivacyUrl(OpenURL, (reason) => { Debug.LogWarning(string.Format("Failed to get data privacy page URL: {0}", reason)); });
    }
}
