/*
 * Shows details for the selected head. It subscribes to the controller's onSelectionChange in
 * OnEnable, unsubscribes in OnDisable, and refreshes immediately on enable. An unlocked breed
 * shows its Latin name, its description and an enabled Begin button. A locked breed shows
 * "Unknown", a disabled Locked button and a DNA progress bar. The breed panel lists the zooids
 * from the head prefab's Inventory, followed by the controller's ExtraZooid, using reused clones
 * of a hidden template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HeadSelectionInfo : MonoBehaviour
{
    [SerializeField]
    private HeadSelectionController headSelectionController = default;

    [SerializeField]
    private Transform contentPanel = default;

    [SerializeField]
    private Text title = default, subTitle = default, bodyText = default;

    [SerializeField]
    private Button beginButton = default;
    private Text beginButtonText;

    [SerializeField]
    private GameObject progressUI = default;

    [SerializeField]
    private Image progressBar = default;
    [SerializeField]
    private Text progressText = default;

    [SerializeField]
    private ZooidInfoUI breedZooidInfoTemplate = default;
    private GameObject breedPanel;

    private Inventory inventory;
    private List<ZooidInfoUI> breedZooidInfos = new List<ZooidInfoUI>();

    private void OnEnable()
    {
        headSelectionController.onSelectionChange += UpdateInfo;
        beginButtonText = beginButton.GetComponentInChildren<Text>();
        // The template stays hidden and only serves as the source for clones, which share its
        // parent, the breed panel.
        breedZooidInfoTemplate.gameObject.SetActive(false);
        breedPanel = breedZooidInfoTemplate.transform.parent.gameObject;
        UpdateInfo(headSelectionController.SelectedHead);
    }

    private void OnDisable()
    {
        headSelectionController.onSelectionChange -= UpdateInfo;
    }

    private void UpdateInfo(Zooid zooid)
    {
        ZooidInfo info = zooid.info;
        ZooidInfo.ZooidBreed breed = info.Breed;
        bool breedAvailable = LongtermProgress.IsUnlocked(breed);

        breedPanel.SetActive(breedAvailable);
        // This local reads the head prefab's own Inventory and hides the field of the same name.
        Inventory inventory = zooid.GetComponent<Inventory>();
        // Runs even for locked breeds, although the panel was just hidden.
        UpdateBreedInfos(inventory, breedAvailable);

        if (breedAvailable)
        {
            title.text = "Your breed";
            subTitle.text = info.UILatinName;
            bodyText.text = info.UIDescription;

            beginButton.interactable = true;
            beginButtonText.text = "Begin";

            progressUI.SetActive(false);
        }
        else
        {
            title.text = "Your breed";
            subTitle.text = "Unknown";
            bodyText.text = "You have not unlocked this breed yet!";

            beginButton.interactable = false;
            beginButtonText.text = "Locked";

            progressUI.SetActive(true);
            int required = LongtermProgress.GetProgressRequiredToUnlock(breed);
            int progress = LongtermProgress.GetProgressTowards(breed);
            // For example, 30 of 120 DNA gives a fill of 0.25 and the text "30/120 DNA".
            progressBar.fillAmount = ((float)progress) / required;
            progressText.text = string.Format("{0}/{1} DNA", progress, required);
        }
    }

    private void UpdateBreedInfos(Inventory inventory, bool breedAvailable)
    {
        List<Zooid> zooids = inventory.availableZooids;

        for (int i = 0; i < zooids.Count; i++)
        {
            ZooidInfoUI instance = GetOrCreateZooidInfo(i);
            instance.Initialize(zooids[i]);
        }

        // The extra zooid, if any, takes the slot right after the inventory zooids.
        int next = zooids.Count;
        Zooid extraZooid = headSelectionController.ExtraZooid;
        if (extraZooid != null)
        {
            ZooidInfoUI instance = GetOrCreateZooidInfo(next++);
            instance.Initialize(extraZooid);
        }

        // Clean up
        while (next < breedZooidInfos.Count)
        {
            // Surplus rows are hidden rather than destroyed so they can be reused: if 5 were shown
            // and now 3 are, rows 3 and 4 are hidden.
            breedZooidInfos[next++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns row i, cloning the template when the list is too short, and always activates it.
    /// Callers ask for consecutive indices from 0, so the list grows one row at a time.
    /// </summary>
    private ZooidInfoUI GetOrCreateZooidInfo(int i)
    {
        ZooidInfoUI instance = null;
        if (breedZooidInfos.Count > i)
        {
            instance = breedZooidInfos[i];
        }
        else
        {
            instance = Instantiate(breedZooidInfoTemplate, breedZooidInfoTemplate.transform.parent);
            breedZooidInfos.Add(instance);
        }

        instance.gameObject.SetActive(true);
        return instance;
    }
}
