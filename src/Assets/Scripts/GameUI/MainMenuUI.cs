/*
 * Builds the title menu from MenuUI elements and handles its actions: starting a new game through
 * HeadSelectionController, continuing from a loaded save, opening the options submenu, quitting
 * and opening external pages. Player controls stay locked while the menu is shown and are released
 * when leaving it for head selection or loading.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.PostProcessing;

public class MainMenuUI : MenuUI
{
    /// <summary>
    /// External pages opened by the public Open methods, each through MenuUI.OpenURL so the visit
    /// is also reported to UIAnalytics.
    /// </summary>
    private const string websiteURL = "http://www.studio.example/";
    private const string itchioURL = "https://example.itch.io/sipho/";
    private const string steamURL = "http://store.steampowered.com/app/000000/Sipho/";
    private const string twitterURL = "https://twitter.com/example_game";
    private const string facebookURL = "https://www.facebook.com/examplegame/";
    private const string discordURL = "https://discordapp.com/invite/EXAMPLE";
    private const string subscribeURL = "https://lists.studio.example/subscribe";

    [SerializeField]
    private HeadSelectionController headSelectionController;

    [SerializeField]
    private GameObject parent;

    [SerializeField]
    private OptionsMenuUI optionsMenuUI;

    [SerializeField]
    private PostProcessingProfile mainMenuProfile;

    [SerializeField]
    private Component disabledButtonPrefab;

    /// <summary>
    /// Static, so it outlives this component; when set, Initialize goes straight to head selection
    /// once and clears it.
    /// </summary>
    public static bool showHeadSelection = false;

    protected override void Initialize()
    {
        PlayerControls.LockControls(this);

        CreateLabel(string.Empty);
        CreateButton("NEW GAME", StartNewGame);

        // CONTINUE is offered only when loading produced a current save.
        GameSave.TryLoadingSave();
        if (GameSave.currentSave != null)
        {
            CreateButton("CONTINUE", LoadGame);
        }

        // Built from the disabled-button prefab with a tooltip and given no click action.
        CreateElement(disabledButtonPrefab, "Aquarium", "Creative mode - unleash your imagination! Coming soon in future updates.");
        CreateButton("OPTIONS", ShowOptionsMenu);
        CreateButton("EXIT", ExitGame);

        if (showHeadSelection)
        {
            StartNewGame();
            showHeadSelection = false;
        }
    }

    public void StartNewGame()
    {
        headSelectionController.Activate();
        parent.SetActive(false);
        PlayerControls.AllowUnlockControls(this);
    }

    public void GetBackFromNewGame()
    {
        headSelectionController.Deactivate();
        parent.SetActive(true);
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = mainMenuProfile;
        PlayerControls.LockControls(this);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ToggleMenu();
        }
    }

    /// <summary>
    /// Escape only closes submenus stacked over this menu; when this menu is on top nothing
    /// happens, so the title menu itself stays open.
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
    }

    private void LoadGame()
    {
        if (GameSave.currentSave != null)
        {
            PlayerControls.AllowUnlockControls(this);
            GameSave.saveWasJustLoaded = true; 

            // The first three scene indices stored in the save are passed on to LoadGameplay.
            int[] sceneIndices = GameSave.currentSave.sceneIndices;
            GameSceneManager.LoadGameplay(sceneIndices[0], sceneIndices[1], sceneIndices[2]);
        }
    }

    private void ShowOptionsMenu()
    {
        optionsMenuUI.Show();
    }

    private void ExitGame()
    {
        Application.Quit();
    }

    public void OpenWebsite()
    {
        OpenURL(websiteURL);
    }

    public void OpenTwitter()
    {
        OpenURL(twitterURL);
    }

    public void OpenItchio()
    {
        OpenURL(itchioURL);
    }

    public void OpenSteam()
    {
        OpenURL(steamURL);
    }

    public void OpenFacebook()
    {
        OpenURL(facebookURL);
    }

    public void OpenDiscord()
    {
        OpenURL(discordURL);
    }

    public void OpenSubscribe()
    {
        OpenURL(subscribeURL);
    }

    public void ShowPrivacyOptions()
    {
        // On success the fetched address is opened through OpenURL; on failure only a warning with
        // the reason is logged.
        DataPrivacy.FetchPrivacyUrl(OpenURL, (string reason) =>
            Debug.LogWarning(string.Format("Failed to get data privacy page URL: {0}", reason)));
    }
}
