/*
 * Builds a confirmation submenu for wiping long-term progress: Yes deletes the progression and
 * closes the menu, and Back only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuGameplayResetProgressUI : MenuUI {
    protected override void Initialize() {
        CreateLabel("Reset All Progress", 1.5f);

        CreateFlexibleSpace();

        CreateLabel("Are you sure you want to reset all game progress?");
        CreateButton("Yes", () => { LongtermProgress.DeleteProgression(); HideCurrent(); });

        CreateFlexibleSpace(2);
        CreateButton("Back", HideCurrent);
    }
}
