using UnityEngine;

// This menu is active during gameplay (but disabled at start),
// and when visible, it displays controls to resume the game and exit it.
public class GameplayMenuUI : MenuUI
{
    public MonoBehaviour[] disableWhenActive;

    [SerializeField]
    private GameObject parent;

    [SerializeField]
    private OptionsMenuUI optionsMenuUI;

    protected override void Initialize()
    {
        CreateButton("RESUME", ToggleMenu);
        CreateButton("OPTIONS", ShowOptionsMenu);
        CreateButton("QUIT", ExitGameplay);
        // The menu starts hidden; ToggleMenu shows it.
        parent.SetActive(false);
    }

    private void ShowOptionsMenu()
    {
        optionsMenuUI.Show();
    }

    /// <summary>
    /// While a submenu is on top, a close request hides only that submenu and leaves the game
    /// paused.
    /// </summary>
    public void ToggleMenu()
    {
        bool active = !parent.activeSelf;

        // Don't close the menu if other menus are in the stack.
        if (!active && !MenuIsTopElement())
        {
            HideCurrent();
            return;
        }

        // Pause, the control lock and the disabled behaviours all follow the same flag, so they
        // stay in step.
        TimeMaster.PauseGame(active);

        if (active)
        {
            PlayerControls.LockControls(this);
        }
        else
        {
            PlayerControls.AllowUnlockControls(this);
        }

        parent.SetActive(active);
        foreach (MonoBehaviour m in disableWhenActive)
        {
            m.enabled = !active;
        }
    }

    public void ExitGameplay()
    {
        GameSave.SaveGame();
        // Releases this menu's control lock before leaving gameplay.
        PlayerControls.AllowUnlockControls(this);
        GameSceneManager.ExitGameplay(false);
    }
}
