/*
 * Each frame, pressing toggleKey, Escape by default, opens or closes targetMenu.
 */
using UnityEngine;

public class MenuToggle : MonoBehaviour
{
    public GameplayMenuUI targetMenu;
    public KeyCode toggleKey = KeyCode.Escape;

    private void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            targetMenu.ToggleMenu();
        }
    }
}
