/*
 * Scene-wide access point for the gameplay HUD: Instance finds the object on first use and caches
 * it, and the methods show the skill bar and energy orb or toggle the whole HUD.
 */
using UnityEngine;

public class GameUIManager : MonoBehaviour {

    private static GameUIManager instance;

    public GameObject skillBar;
    public GameObject energyOrb;

    public BuildUIManager buildUIManager;

    public static GameUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameUIManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        // Passing true also finds a BuildUIManager on an inactive child.
        buildUIManager = GetComponentInChildren<BuildUIManager>(true);
    }

    public void EnableAllUISubsections()
    {
        skillBar.SetActive(true);
        energyOrb.SetActive(true);
    }

    public void ToggleUIVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
