/*
 * Lets the player pick one zooid, from those adapted in the previous run, to keep as an extra
 * zooid for the head chosen in HeadSelectionController. Initialize clones a template toggle per
 * zooid, and every toggle callback goes through SelectZooidCallback, which keeps at most one
 * toggle on and calls SetSelectedZooid to update the label and headSelectionController.ExtraZooid.
 * Whenever the head selection changes, UpdateHeadSelection greys out zooids the head already holds
 * and moves the selection to another one. Update only redraws outlines and icon tints from toggle
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtraZooidSelectionUI : MonoBehaviour
{
    [SerializeField]
    private Text selectedZooidLabel;

    private Zooid selectedZooid;
    private List<Zooid> availableZooids;
    /// <summary>
    /// True while a zooid is selected; while false, Update pulses the outlines of interactable
    /// toggles to invite a pick.
    /// </summary>
    private bool hasSelected;

    private List<Toggle> toggles = new List<Toggle>();
    private List<Image> outlines = new List<Image>();
    private List<ZooidInfoUI> zooidInfos = new List<ZooidInfoUI>();
    private List<Zooid> zooids = new List<Zooid>();

    private ZooidInfo.ZooidBreed previouslySelectedBreed;
    private HeadSelectionController headSelectionController;

    private const string selectedZooidText = "Keep: {0}";
    private const string selectedZooidTextRandom = "Random zooid";
    private const string selectedZooidTextNone = "Nothing";

    private void Start()
    {
        Initialize();
    }

	private void Initialize ()
    {
        List<string> availableZooidIDs = LongtermProgress.GetZooidsAdaptedInPreviousRun();

        // With nothing adapted last run the panel stays hidden, and no toggles or head-selection
        // subscription are set up.
        if (availableZooidIDs.Count == 0)
        {
            UpdateVisibility(false);
            return;
        }

        // The first Toggle under this object is the template; each clone sits under the same
        // parent and needs a ZooidInfoUI and a child named Outline with an Image.
        Toggle toggleTemplate = GetComponentInChildren<Toggle>();

        foreach (string zooidID in availableZooidIDs)
        {
            Zooid zooid = ZooidRoster.GetZooidFromID(zooidID);
            zooids.Add(zooid);

            Toggle newToggle = Instantiate(toggleTemplate, toggleTemplate.transform.parent);
            // Each listener passes its own zooid, and the lists zooids, toggles, zooidInfos and
            // outlines share indices.
            newToggle.onValueChanged.AddListener((bool isOn) => SelectZooidCallback(zooid, isOn));
            toggles.Add(newToggle);

            ZooidInfoUI zooidUI = newToggle.gameObject.GetComponent<ZooidInfoUI>();
            zooidUI.Initialize(zooid);
            zooidInfos.Add(zooidUI);

            Image outlineImage = newToggle.transform.Find("Outline").GetComponent<Image>();
            outlines.Add(outlineImage);
        }

        toggleTemplate.gameObject.SetActive(false);

        headSelectionController = FindObjectOfType<HeadSelectionController>();
        headSelectionController.onSelectionChange += UpdateHeadSelection;

        // Turning a toggle on can raise its callback, which ends in SetSelectedZooid writing to
        // headSelectionController, so the controller must be found first. Random.Range with ints
        // excludes the upper bound: three zooids give 0, 1 or 2.
        int randomInitial = Random.Range(0, zooids.Count);
        toggles[randomInitial].isOn = true;

        UpdateHeadSelection(headSelectionController.SelectedHead);
    }

    private void Update()
    {
        for (int i = 0; i < outlines.Count; i++)
        {
            Image outline = outlines[i];
            Toggle toggle = toggles[i];

            bool interactable = toggle.interactable;
            bool isOn = toggle.isOn;
            Color highlightedColor = new Color(1f, 1f, 1f, 0.25f);
            if (!hasSelected && interactable)
            {
                float pulse = GraphicUtils.GetOutlinePulse();
                outline.color = Color.Lerp(Color.clear, highlightedColor, pulse);
            }
            else if (isOn)
            {
                outline.color = highlightedColor;
            }
            else
            {
                outline.color = Color.clear;
            }

            zooidInfos[i].icon.color = interactable ? Color.white : Color.gray;

        }
    }

    private void UpdateVisibility(bool visible)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(visible);
        }
    }

    private void UpdateHeadSelection(Zooid selectedHead)
    {
        ZooidInfo.ZooidBreed currentlySelectedBreed = selectedHead.info.Breed;

        bool isUnlocked = LongtermProgress.IsUnlocked(currentlySelectedBreed);
        UpdateVisibility(isUnlocked);

        int lastSelectedIndex = -1;
        availableZooids = selectedHead.GetComponent<Inventory>().availableZooids;

        int availableZooidsAmount = 0;
        // A zooid is offered only when the head's inventory does not already hold it; switching
        // off a toggle that was on raises its callback, which clears selectedZooid if it was that
        // zooid.
        for (int i = 0; i < zooids.Count; i++)
        {
            bool available = availableZooids.Contains(zooids[i]);

            if (selectedZooid == zooids[i] && available)
            {
                lastSelectedIndex = i;
            }

            bool interactable = !available;
            Toggle toggle = toggles[i];
            toggle.interactable = interactable;
            toggle.isOn = toggle.isOn && interactable;

            if (interactable)
            {
                availableZooidsAmount++;
            }
        }

        if (currentlySelectedBreed != previouslySelectedBreed)
        {
            previouslySelectedBreed = currentlySelectedBreed;
            if (availableZooidsAmount > 0 && selectedZooid == null)
            {
                int randomIndex = Random.Range(0, zooids.Count);
                toggles[randomIndex].isOn = true;
            }
        }


        // If the kept zooid was just taken by the new head, pick the next free one going forward
        // with wraparound. Example: three zooids and lastSelectedIndex 1 check index 2, then 0; if
        // both are held nothing is turned on.
        if (lastSelectedIndex > -1)
        { 


            for (int i = 1; i < zooids.Count; i++)
            {
                int checkedIndex = (lastSelectedIndex + i) % zooids.Count;
                Zooid checkedZooid = zooids[checkedIndex];
                bool checkedAvailable = availableZooids.Contains(checkedZooid);

                if(!checkedAvailable)
                {
                    Toggle toggle = toggles[checkedIndex];
                    toggle.isOn = true;
                    SetSelectedZooid(checkedZooid);
                    break;
                }
            }
        }

        previouslySelectedBreed = currentlySelectedBreed;
    }

    private void SelectZooidCallback(Zooid toggleZooid, bool selected)
    {
        if (selected)
        {
            SetSelectedZooid(toggleZooid);
        }
        else if (selectedZooid == toggleZooid)
        {
            SetSelectedZooid(null);
        }

        // Radio-group behaviour: only the toggle for selectedZooid stays on. Switching the others
        // off re-enters this method with selected false, which changes nothing because they are
        // not the selected zooid.
        for (int i = 0; i < zooids.Count; i++)
        {
            Zooid currentZooid = zooids[i];
            Toggle toggle = toggles[i];
            toggle.isOn = (selectedZooid == currentZooid);
        }
    }

    /// <summary>
    /// Stores the choice, refreshes the Keep label (Nothing when null) and hands the zooid, or
    /// null, to headSelectionController.
    /// </summary>
    private void SetSelectedZooid(Zooid zooid)
    {
        selectedZooid = zooid;
        string zooidName = selectedZooidTextNone;
        Zooid zooidToSend = selectedZooid;
        hasSelected = selectedZooid != null;
        if (hasSelected)
        {
            zooidName = zooid.info.UIName;
        }
        else if (zooidToSend == null)
        {
            zooidName = selectedZooidTextNone;
        }
        else
        {
            zooidName = selectedZooidTextRandom;
        }
        selectedZooidLabel.text = string.Format(selectedZooidText, zooidName);
        headSelectionController.ExtraZooid = zooidToSend;
    }
}
