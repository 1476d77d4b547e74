/*
 * Builds and drives the sidebar of build elements for the main siphonophore. Initialize runs on
 * the first enable and again whenever the inventory reports a new zooid. It creates one grid group
 * per zooid type and one BuildElementUI per available zooid, linked per type into a ring through
 * nextElement. The static ActiveUIElement is the one selected element, and every change goes
 * through ChangeActiveUIElement so the old element is deactivated before the new one takes over.
 * Each frame, Update handles type hotkeys, highlights zooids the selection could attach to,
 * rebuilds ungrow buttons after structure changes and drops the selection once build mode closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BuildUIManager : MonoBehaviour {
    public static BuildUIManager Instance { get; private set; }
    /// <summary>
    /// Static and shared by all elements; each BuildElementUI handles mouse and keyboard input only
    /// while it is the one stored here.
    /// </summary>
    public static IActivatableUIElement ActiveUIElement { get; private set; }


    public GameObject buildElementCollection;
    public BuildElementUI buildElement;
    public Transform sidebarLayout;
    public Button blueprintSaveButton;
    public Canvas Canvas { get; private set; }
    public bool Building { get { return ActiveUIElement != null; } }

    private Siphonophore target;


    private List<BuildElementUI> buildElementUIs = new List<BuildElementUI>();
    List<ZooidButtonUI> zooidButtons = new List<ZooidButtonUI>();
    [SerializeField] ZooidButtonUI ungrowButtonPrefab;
    /// <summary>
    /// Set by onStructureChanged and consumed in Update, so the ungrow buttons are rebuilt at most
    /// once per frame.
    /// </summary>
    bool needButtonUpdate = false;

    int rotationBias = 0;
    /// <summary>
    /// Holds the first element of each type's ring. Only types with at least one available zooid
    /// get an entry, and the hotkey loop iterates these.
    /// </summary>
    Dictionary<ZooidType, BuildElementUI> firstUIElements = new Dictionary<ZooidType, BuildElementUI>();
    Dictionary<ZooidType, GridLayoutGroup> zooidUIGroups = new Dictionary<ZooidType, GridLayoutGroup>();

    KeyCode rotateKey = KeyCode.R;

    /// <summary>
    /// While UpdateZooidHighlights runs, this still holds the previous frame's active element,
    /// which lets it notice a change.
    /// </summary>
    BuildElementUI previousActiveUIElement;

    private void Awake() {
        Canvas = GetComponentInParent<Canvas>();
    }
    /// <summary>
    /// Static, so it outlives a single manager; OnDestroy resets it for the next one.
    /// </summary>
    static bool initialized;

    void OnEnable() {
        Instance = this;

        target = MainSiphonophore.Instance;


        // Without a main siphonophore nothing is set up and the blueprint button is left
        // untouched.
        if (target == null)
            return;

        // Initialize UI only once after game start (after GameManager has created starting siphonophore):
        if (!initialized) {
            Initialize(target);
            // Set only after the first Initialize, so that call still sees false and subscribes
            // the siphonophore events. Later rebuilds triggered by onZooidAdded skip that step and
            // do not subscribe a second time.
            initialized = true;
            target.GetInventory().onZooidAdded += x => Initialize(target);
        }

        SetupBlueprintButton();
    }

    private void SetupBlueprintButton() {
        // The blueprint save button is shown and wired only when running in the editor.
        if (Application.isEditor) {
            blueprintSaveButton.gameObject.SetActive(true);
            blueprintSaveButton.onClick.RemoveAllListeners();
            blueprintSaveButton.onClick.AddListener(SaveBlueprintToResources);
        } else {
            blueprintSaveButton.gameObject.SetActive(false);
        }
    }


    public void Initialize(Siphonophore sipho) {

        foreach (var x in buildElementUIs) {
            // Detaching matters because Destroy takes effect later in the frame; otherwise the old
            // buttons would still count as grid children when the constraint count is computed
            // below.
            x.transform.SetParent(null);
            Destroy(x.gameObject);
        }

        buildElementUIs.Clear();
        firstUIElements.Clear();
        zooidUIGroups.Clear();

        // CreateZooidUIGroup reuses a group already under the sidebar, so a rebuild does not
        // duplicate groups.
        zooidUIGroups[ZooidType.Structure] = CreateZooidUIGroup(ZooidType.Structure);
        zooidUIGroups[ZooidType.Movement] = CreateZooidUIGroup(ZooidType.Movement);
        zooidUIGroups[ZooidType.Combat] = CreateZooidUIGroup(ZooidType.Combat);
        zooidUIGroups[ZooidType.Utility] = CreateZooidUIGroup(ZooidType.Utility);

        Dictionary<ZooidType, BuildElementUI> lastUIElements = new Dictionary<ZooidType, BuildElementUI>();


        foreach (var zooidPrefab in target.GetInventory().GetAvailableZooids()) {
            BuildElementUI currUIele = Instantiate(buildElement);

            var zooidType = zooidPrefab.zooidType;
            // A zooid type outside the four groups created above fails this lookup.
            var targetLayout = zooidUIGroups[zooidType];
            currUIele.transform.SetParent(targetLayout.transform, false);
            currUIele.Initialize(zooidPrefab, sipho, Canvas);
            currUIele.hotkey = ZooidTypeHotkey(zooidType);
            // The constraint count is max(2, ceil(√n)) for n children: 1 to 4 children give 2, and
            // 5 to 9 give 3.
            targetLayout.constraintCount = Mathf.Max(2, Mathf.CeilToInt(Mathf.Sqrt(targetLayout.transform.childCount)));
            buildElementUIs.Add(currUIele);
            if (firstUIElements.ContainsKey(zooidType) == false)
                firstUIElements[zooidType] = currUIele;

            if (lastUIElements.ContainsKey(zooidType) == false)
                lastUIElements[zooidType] = currUIele;

            // Builds the ring. With A, then B, then C, the links go A→A, then A→B→A, then A→B→C→A.
            lastUIElements[zooidType].nextElement = currUIele;
            lastUIElements[zooidType] = currUIele;
            currUIele.nextElement = firstUIElements[zooidType];

        }


        UpdateUngrowButtons();



        // Handlers are added only on the first call, while the static flag is still false.
        if (!initialized) {
            sipho.onStructureChanged += () => { needButtonUpdate = true; };
            // Update the cost texts
            sipho.onStructureChanged += UpdateCosts;
            sipho.onNutritionChanged += UpdateCosts;
        }
        // But we still need to call it manually:
        UpdateCosts();
    }

    /// <summary>
    /// Throws for any type without a mapped hotkey.
    /// </summary>
    private GameKey ZooidTypeHotkey(ZooidType zt) {
        switch (zt) {
            case ZooidType.Combat: return GameKey.GrowthCombatZooids;
            case ZooidType.Movement: return GameKey.GrowthMovementZooids;
            case ZooidType.Structure: return GameKey.GrowthStructureZooids;
            case ZooidType.Utility: return GameKey.GrowthUtilityZooids;
            default: throw new Exception($"Trying to get hotkey for zooid type {zt}");
        }
    }

    public void ToggleZooidGroupVisibility(ZooidType zType, bool enabled) {
        // Toggles the grid's parent, so the whole group object is shown or hidden, not just the
        // grid.
        zooidUIGroups[zType].transform.parent.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// The field is assigned only after the old element is deactivated and the new one activated,
    /// so during BecomeActiveUIElement it still names the old element. Passing the current element
    /// deactivates and reactivates it, and passing null only clears the selection.
    /// </summary>
    public static void ChangeActiveUIElement(IActivatableUIElement newTarget) {
        if (ActiveUIElement != null) {
            ActiveUIElement.DeactivateUIElement();
        }
        if (newTarget != null) {
            newTarget.BecomeActiveUIElement();
        }

        ActiveUIElement = newTarget;
    }

    void Update() {
        UpdateElementSelection();
        UpdateZooidHighlights();


        previousActiveUIElement = ActiveUIElement as BuildElementUI; // These 3 lines are a necessary hack to address the issue that
                                                                     // If you change the active element using the buttons under a Zooid, and you invoke that same element's tooltip _quickly_ after clicking
                                                                     // Then the tooltip overrides the UI Element override into "OnPointerEnter" behaviour with no opportunity to show "OnPointerLeave"

        UpdateSelectFromGrownZooidInput();

        if (needButtonUpdate) {
            UpdateUngrowButtons();
        }

        // Closing build mode clears the selection, which hides the ghost.
        if (BuildUITransition.InBuildMode == false) {
            if (ActiveUIElement != null) {
                ChangeActiveUIElement(null);
            }
        }
    }

    /// <summary>
    /// When a type hotkey is pressed and the selected element is of that type, the search starts at
    /// its successor; otherwise it starts at the type's first element. With ring A→B→C and B
    /// selected, the key tries C, then A, then B.
    /// </summary>
    private void UpdateElementSelection() {

        foreach (var buildElementUIData in firstUIElements) {
            var key = buildElementUIData.Value.hotkey;
            if (InputManager.GetKeyDown(key)) {
                var buildElement = ActiveUIElement as BuildElementUI;
                if (buildElement != null && buildElement.hotkey == key) {
                    IterateToNextAvailableBuildElement(buildElement.nextElement);
                } else {
                    IterateToNextAvailableBuildElement(buildElementUIData.Value);
                }
            }
        }
    }

    /// <summary>
    /// Selects the target if it is affordable; otherwise walks the ring once and selects the first
    /// affordable element. When none is affordable, the selection stays as it was.
    /// </summary>
    void IterateToNextAvailableBuildElement(BuildElementUI targetElement) {

        if (targetElement.CanGrow()) {
            ChangeActiveUIElement(targetElement);
        } else {
            for (var ele = targetElement.nextElement; ele != targetElement; ele = ele.nextElement) {
                if (ele.CanGrow()) {
                    ChangeActiveUIElement(ele);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Highlights are cleared when the selection changes and on every frame while something is
    /// selected. With no neighbors under the ghost, every zooid that GrowthUtils.CanConnectTo
    /// accepts is highlighted with Highlight(true); otherwise only the ghost's neighbors are
    /// highlighted, with Highlight(false).
    /// </summary>
    private void UpdateZooidHighlights() {
        List<Zooid> zooids = target.zooids;

        var newActiveBE = ActiveUIElement as BuildElementUI;
        if (previousActiveUIElement != newActiveBE || newActiveBE != null) {
            foreach (Zooid z in zooids) {
                z.Graphics.Unhighlight();
            }
        }
        if (newActiveBE != null) {
            var newNeighbors = newActiveBE.neighborZooids;
            if (newNeighbors.Count == 0) {
                foreach (Zooid z in zooids) {
                    if (GrowthUtils.CanConnectTo(z)) {
                        z.Graphics.Highlight(true);
                    }
                }
            } else {
                //Highlight the zooids that the ghost is talking to
                foreach (var z in newNeighbors) {
                    if (z == null) {
                        continue;
                    }
                    z.Graphics.Highlight(false);
                }
            }
        }
    }

    /// <summary>
    /// Takes the zooid under the mouse on the zooid layer and selects each element whose prefab has
    /// the same info ID; if several match, the last one in the list stays selected.
    /// </summary>
    private void UpdateSelectFromGrownZooidInput() {
        if (InputManager.GetKeyDown(GameKey.GrowthPickZooidToGrow)) {
            var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D collider = Physics2D.OverlapPoint(pos, GameLayers.ZooidLayerMask);
            Zooid zooid = collider == null ? null : collider.GetComponent<Zooid>();
            if (zooid) {
                foreach (var ele in buildElementUIs) {
                    if (zooid.info.ID.Equals(ele.ZooidPrefab.info.ID)) {
                        ChangeActiveUIElement(ele);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Looks for a child named after the type and instantiates the group prefab only when none
    /// exists; the grid search includes inactive children.
    /// </summary>
    GridLayoutGroup CreateZooidUIGroup(ZooidType zooidType) {

        var zooidTypeAsString = zooidType.ToString();

        var existingZooidTypeLayout = sidebarLayout.Find(zooidTypeAsString);
        if (existingZooidTypeLayout == null) {
            existingZooidTypeLayout = Instantiate(buildElementCollection).transform;
            existingZooidTypeLayout.SetParent(sidebarLayout, false);
            existingZooidTypeLayout.GetComponentInChildren<Text>().text = zooidTypeAsString;
            existingZooidTypeLayout.name = zooidTypeAsString;
            existingZooidTypeLayout.GetComponentInChildren<SimpleTooltip>().text = GetZooidUIGroupDescription(zooidType);
        }

        return existingZooidTypeLayout.GetComponentInChildren<GridLayoutGroup>(true);
    }

    string GetZooidUIGroupDescription(ZooidType zooidType) {
        var desc = new StringBuilder();
        switch (zooidType) {
            case ZooidType.Structure:
            desc.Append("Building block zooids. Other zooids can only connect to structure zooids.");
            break;
            case ZooidType.Movement:
            desc.Append("Zooids that help you move around, increase your speed and mobility.");
            break;
            case ZooidType.Utility:
            desc.Append("Zooids that have useful abilities and can pull in food from afar.");
            break;
            case ZooidType.Combat:
            desc.Append("Zooids that are used for fighting other creatures.");
            break;
        }
        desc.Append(GetZooidUIGroupHotkey(zooidType));
        return desc.Length > 0 ? desc.ToString() : "Weird..?";
    }

    string GetZooidUIGroupHotkey(ZooidType zooidType) {
        return $"\nHotkey: {StringBeautifier.BeautifyKeyCode(InputManager.Instance.GetBoundKey(ZooidTypeHotkey(zooidType)), false)}";
    }

    /// <summary>
    /// Despawns every button, creates one for each zooid of the target, then clears the pending
    /// flag.
    /// </summary>
    void UpdateUngrowButtons() {
        foreach (var zb in zooidButtons)
            zb.Despawn();
        zooidButtons.Clear();

        RenewPossibleZooidButtons();
        needButtonUpdate = false;
    }

    private void UpdateCosts() {
        foreach (var buildElementUI in buildElementUIs) {
            buildElementUI.UpdateAvailabilityStatus();
        }
    }

    void RenewPossibleZooidButtons() {
        foreach (Zooid z in target.zooids) {
            ZooidButtonUI zooidControlButton = ungrowButtonPrefab.Create(z, this);
            zooidButtons.Add(zooidControlButton);
        }
    }

    /// <summary>
    /// Lets the next manager that is enabled run the full Initialize again.
    /// </summary>
    void OnDestroy() {
        initialized = false;
    }

    public void SaveBlueprintToResources() {
    }


}
