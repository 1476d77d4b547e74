/*
 * Lays out one selectable entry per head zooid from ZooidRoster in a ring. While its canvas is
 * active, it cycles the selection with left and right input and eases the camera toward the chosen
 * entry. On confirm, it runs a coroutine that breaks up the main siphonophore and passes a
 * PlayerSetup to the scene manager. onSelectionChange fires on every selection change and whenever
 * ExtraZooid changes, so listeners such as HeadSelectionInfo can refresh. Start fills the arrays
 * that the other methods index. selectionConfirmed is a one-way latch that freezes everything
 * after a successful confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadSelectionController : MonoBehaviour
{
    [SerializeField]
    private HeadSelectionEntry headSelectionEntryTemplate = default;

    [SerializeField]
    private FollowingEffect takeoverEffect = default;

    [SerializeField]
    private GameObject uiCanvas = default;

    private List<HeadSelectionEntry> headSelectionEntries = new List<HeadSelectionEntry>();
    private Zooid[] unlockedHeadPrefabs;
    private int selectedHeadIndex = 0;

    private Camera mainCamera;

    private Vector3 targetCameraPosition;
    private Vector3 cameraVelocity;

    public event Action<Zooid> onSelectionChange;

    /// <summary>
    /// Indexes the array that Start fills, so it only has a value once Start has run.
    /// </summary>
    public Zooid SelectedHead
    {
        get
        {
            return unlockedHeadPrefabs[selectedHeadIndex];
        }
    }

    public Zooid ExtraZooid
    {
        get
        {
            return extraZooid;
        }

        set
        {
            // The event fires only on an actual change, and it passes the selected head rather
            // than the extra zooid, so listeners read ExtraZooid back themselves.
            bool changed = extraZooid != value;
            extraZooid = value;
            if (onSelectionChange != null && changed)
            {
                onSelectionChange(SelectedHead);
            }
        }
    }

    void Start()
    {
        mainCamera = Camera.main;
        unlockedHeadPrefabs = ZooidRoster.GetAllZoidsOfType(ZooidType.Head);
        int n = unlockedHeadPrefabs.Length;
        // Ring radius grows with the head count: 4 heads give 90 units, and a single head gives 0,
        // which puts its entry at the origin.
        float distance = (n - 1) * 30f;
        for (int i = 0; i < unlockedHeadPrefabs.Length; i++)
        {
            Zooid headPrefab = unlockedHeadPrefabs[i];
            // Entries are spread evenly by angle: with n = 4 they sit at 0, 90, 180 and 270
            // degrees.
            Vector2 position = Math2D.AngleToVector(i * 360f / n) * distance;
            HeadSelectionEntry newEntry = Instantiate(headSelectionEntryTemplate, position, Quaternion.identity, transform);
            newEntry.Initialize(headPrefab);
            // Every entry starts inactive, and Activate later switches on index 0 through
            // ChangeSelection.
            newEntry.Deactivate();
            headSelectionEntries.Add(newEntry);

            // Index 0 is the initial selection, so the camera starts on that entry.
            if (i == 0)
            {
                CameraFollow.Instance.FocusPoint(newEntry.transform.position);
            }
        }

        CameraFollow.Instance.viewChangeTimeMultiplier = 0.15f;
        CameraFollow.Instance.ZoomAmountMultiplier = 2f;
    }

    void Update()
    {
        // Skips input and camera easing while the canvas is hidden, which includes the time after
        // a confirm.
        if (!uiCanvas.activeInHierarchy)
        {
            return;
        }

        if (InputManager.GetKeyDown(GameKey.Right) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            SelectNext();
        }

        if (InputManager.GetKeyDown(GameKey.Left) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            SelectPrevious();
        }

        if (InputManager.GetKeyDown(GameKey.Confirm))
        {
            ConfirmSelection();
        }

        // Eases over about 0.5 s toward the target that ChangeSelection sets.
        mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, targetCameraPosition, ref cameraVelocity, 0.5f);
    }

    public void Activate()
    {
        uiCanvas.SetActive(true);
        ChangeSelection(0);
    }

    public void Deactivate()
    {
        uiCanvas.SetActive(false);
    }

    public void SelectNext()
    {
        // Wraps forward: with 4 heads, index 3 goes to 0.
        int newIndex = (selectedHeadIndex + 1) % unlockedHeadPrefabs.Length;
        ChangeSelection(newIndex);
    }

    public void SelectPrevious()
    {
        int newIndex = selectedHeadIndex - 1;
        // Wraps backward: index 0 becomes -1, then 3 with 4 heads.
        if (newIndex < 0) newIndex += unlockedHeadPrefabs.Length;
        ChangeSelection(newIndex);
    }

    private void ChangeSelection(int newSelection)
    {
        // Once confirmed, the selection can no longer move.
        if (selectionConfirmed)
        {
            return;
        }

        HeadSelectionEntry prevEntry = headSelectionEntries[selectedHeadIndex];
        prevEntry.Deactivate();
        selectedHeadIndex = newSelection;
        HeadSelectionEntry newEntry = headSelectionEntries[selectedHeadIndex];
        newEntry.Activate();

        Vector3 cameraPosition = mainCamera.transform.position;
        Vector3 newTargetCameraPosition = newEntry.transform.position;
        // Keeps the camera's own depth so only x and y pan; without this the camera would move to
        // the entry's z.
        newTargetCameraPosition.z = cameraPosition.z;
        targetCameraPosition = newTargetCameraPosition;

        if (onSelectionChange != null)
        {
            onSelectionChange(SelectedHead);
        }
    }

    private bool selectionConfirmed = false;
    private Zooid extraZooid;

    public void ConfirmSelection()
    {
        if (selectionConfirmed)
        {
            return;
        }

        Zooid selectedHead = unlockedHeadPrefabs[selectedHeadIndex];

        ZooidInfo.ZooidBreed breed = selectedHead.info.Breed;
        // A locked breed returns before the latch is set, so the player can still pick another
        // head.
        if (!LongtermProgress.IsUnlocked(breed))
        {
            return;
        }

        GameStateManager.ClearSavedState();

        NewGameAnalytics.NewGameStarted(selectedHead, extraZooid);

        CameraFollow.Instance.useCustomView = false;
        CameraFollow.Instance.viewChangeTimeMultiplier = 1f;
        PlayerSetup playerSetup = new PlayerSetup
        {
            HeadPrefab = selectedHead
        };

        // The optional extra zooid joins the starting zooids and is also recorded in long-term
        // progress.
        if (extraZooid != null)
        {
            playerSetup.ExtraStartingZooids.Add(extraZooid);
            LongtermProgress.AddAdaptedZooid(extraZooid);
        }

        StartCoroutine(TransitionToGameplay(playerSetup));
        // Hiding the canvas also stops Update from handling input and moving the camera.
        selectionConfirmed = true;
        uiCanvas.SetActive(false);
    }

    /// <summary>
    /// Switches off the menu siphonophore's AI and removes its Growth, refocuses the camera for 0.1
    /// s, then damages the head by 1 and kills every other zooid with an outward push of 100. A
    /// 2-second fade-out follows, then a scene switch, then a 2-second fade-in.
    /// </summary>
    private IEnumerator TransitionToGameplay(PlayerSetup playerSetup)
    {
        Siphonophore sipho = MainSiphonophore.Instance;
        List<Zooid> zooids = sipho.zooids;

        Rigidbody2D headZooidRig = null;

        Enemy ai = sipho.GetComponent<Enemy>();
        if (ai != null)
        {
            ai.enabled = false;
        }

        Growth growth = sipho.GetComponent<Growth>();
        if (growth != null)
        {
            Destroy(growth);
        }

        CameraFollow cameraFollow = CameraFollow.Instance;
        cameraFollow.viewChangeTimeMultiplier = 0.5f;
        cameraFollow.FocusSiphonophore(sipho);

        {
            // Wait for the above to load...
            float time = 0;
            while (time < 0.1f)
            {
                cameraFollow.FocusSiphonophore(sipho);
                time += Time.deltaTime;
                yield return null;
            }
        }

        for (int i = zooids.Count - 1; i >= 0; i--)
        {
            Zooid zooid = zooids[i];
            if (zooid.zooidType == ZooidType.Head)
            {
                headZooidRig = zooid.rig;
                zooid.Damage(1);
            }
            else
            {
                zooid.Die(true);
                zooid.rig.AddForce((zooid.rig.position - sipho.Position).normalized * 100);
            }
        }

        // Relies on the zooid loop having found a head zooid to attach the effect to.
        takeoverEffect.Create(headZooidRig.transform, scale: 1f, autoRemove: true);
        cameraFollow.ScreenShake(0.3f, 0.1f);
        float originalZoomAmountMultiplier = cameraFollow.ZoomAmountMultiplier;
        float transitionTime = Time.unscaledTime;
        float transitionProgress = 0f;

        TransitionEffect transitionEffect = cameraFollow.GetComponent<TransitionEffect>();
        do
        {
            // Measured in unscaled time over 2 s. At 1 s, progress is 0.5, transitionAmount is
            // 0.25 and zoom becomes 1 - 0.0625 = 0.9375 of the original. The head's random wobble
            // grows with progress up to ±5 degrees per frame.
            transitionProgress = ((Time.unscaledTime - transitionTime)) / 2f;
            transitionEffect.transitionAmount = transitionProgress * transitionProgress;
            cameraFollow.ZoomAmountMultiplier = originalZoomAmountMultiplier * (1 - transitionProgress * transitionProgress * transitionProgress * transitionProgress);
            cameraFollow.FocusSiphonophore(sipho);
            headZooidRig.rotation += UnityEngine.Random.Range(-1f, 1f) * transitionProgress * 5;
            yield return null;
        }
        while (transitionProgress <= 1f);

        cameraFollow.FocusViewOnTarget();
        // Waits one frame after refocusing before switching scenes.
        yield return null;
        GameSceneManager.NextSceneOrStartGame(playerSetup);

        transitionTime = Time.unscaledTime;
        do
        {
            // Reverses the effect: transitionAmount goes from 1 to 0, and zoom climbs as progress
            // squared.
            transitionProgress = ((Time.unscaledTime - transitionTime)) / 2f;
            transitionEffect.transitionAmount = 1 - transitionProgress;
            cameraFollow.ZoomAmountMultiplier = transitionProgress * transitionProgress;
            yield return null;
        }
        while (transitionProgress <= 1f);

        // The last loop frame can overshoot progress 1, leaving a negative transitionAmount and a
        // zoom above 1, so both are set exactly here.
        transitionEffect.transitionAmount = 0f;
        cameraFollow.ZoomAmountMultiplier = 1f;
    }
}
