using UnityEngine;

namespace DevelopmentMenu
{
    public class DevelopmentMenuToggle : MonoBehaviour
    {
        DevelopmentMenu developmentMenu;

        private void Awake()
        {
            developmentMenu = GetComponent<DevelopmentMenu>();
            // The menu always starts hidden; this toggle only decides whether F2 can show it.
            developmentMenu.enabled = false;

            // Allowed in the editor, or when any command-line argument contains this flag.
            // Otherwise this component disables itself and F2 does nothing.
            bool showMenu = Application.isEditor;
            string[] args = System.Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                if (arg.Contains("-bikinibottom")) { showMenu = true; }
            }

            if (!showMenu)
            {
                enabled = false;
            }
        }

        private void Update()
        {
            bool keysDownNow = CheckKeysToShow();
            // Toggle menu when keys get pressed.
            if (keysDownNow)
            {
                developmentMenu.enabled = !developmentMenu.enabled;
            }
        }

        bool CheckKeysToShow()
        {
            bool keysDown = true; //&& is used to have it press all of the keys. || is used to have it press just one of the keys

            // GetKeyDown is true only on the frame of the press, so holding F2 flips the menu just
            // once.
            keysDown &= Input.GetKeyDown(KeyCode.F2);

            return keysDown;
        }
    }
}
