/*
 * Draws a draggable, scrollable IMGUI debug window that stacks the sub-menus registered in Awake
 * as toggle buttons, with at most one open at a time. Each entry gets a callback that stores a
 * MouseAction here. Once one is set, a left click outside the window turns the mouse position into
 * a world point and runs that action, and a right click clears it. The window position is clamped
 * to the screen and saved to PlayerPrefs, and every entry's WorldGUI runs on each OnGUI pass even
 * while showMenu is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DevelopmentMenu
{
    public class DevelopmentMenu : MonoBehaviour
    {
        bool showMenu = false;

        Vector2 menuPosition;
        Vector2 scrollPosition;
        bool isDragging = false;
        int selectedMenu = -1;
        List<DevelopmentMenuEntry> menuEntries = new List<DevelopmentMenuEntry>();

        const string playerPrefsMenuPositionXKey = "DevelopmentMenu_PosX";
        const string playerPrefsMenuPositionYKey = "DevelopmentMenu_PosY";

        MouseAction mouseAction;

        //SerializeFieds
        [SerializeField] GameObject[] spawnablePrefabs;
        [SerializeField] Siphonophore siphonophorePrefab;
        [SerializeField] ZooidPickupConsumable zooidPickupConsumablePrefab;
        [SerializeField] Faction[] factions;
        void Awake()
        {
            // IMPORTANT: NOTE: Make sure to add your new menu at the lowest range, not in between the lines. The order in this list determines the ordering on the screen.. Otherwise you risk collision with other menus
            AddMenu(new GeneralMenu());
            AddMenu(new PoolableMenu());
            AddMenu(new AreaMenu());
            AddMenu(new SpawnMenu(spawnablePrefabs));
            AddMenu(new SpawnEnemyMenu(siphonophorePrefab, factions));
            AddMenu(new LoadoutMenu(zooidPickupConsumablePrefab));
            AddMenu(new HeadSelectionMenu());
            AddMenu(new SaveMenu());

            // The saved position defaults to (10, 10) on first run. OnEnable then clamps it in
            // case the screen has shrunk since it was stored.
            menuPosition.x = PlayerPrefs.GetFloat(playerPrefsMenuPositionXKey, 10f);
            menuPosition.y = PlayerPrefs.GetFloat(playerPrefsMenuPositionYKey, 10f);
        }

        private void OnEnable()
        {
            showMenu = true;
            // With a 16×16 rect the left limit for x is 0 (-16 + 16), because the real title width
            // is only known during layout.
            EnsureMenuIsOnScreen(new Rect(menuPosition, Vector2.one*16));
        }

        void AddMenu(DevelopmentMenuEntry entry)
        {
            menuEntries.Add(entry);
            // Wiring the callback here is what lets DoMouseClickAction work. An entry not passed
            // through AddMenu has a null onActionSelected.
            entry.onActionSelected = SetMouseAction;
        }

        void SetMouseAction(MouseAction action)
        {
            mouseAction = action;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(1) && mouseAction != null)
            {
                mouseAction = null;
            }
        }

        bool CheckKeysToShow()
        {
            bool keysDown = true; //&& is used to have it press all of the keys. || is used to have it press just one of the keys

            keysDown &= Input.GetKey(KeyCode.F2);

            if (!Application.isEditor) //If you're making a release version change this to if(true)
            {
                keysDown &= Input.GetKey(KeyCode.LeftControl);
                keysDown &= Input.GetKey(KeyCode.D);
            }

            return keysDown;
        }

        void OnGUI()
        {
            if (showMenu)
            {
                ShowMenu();
            }

            // Run any external logic.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                menuEntries[i].WorldGUI();
            }
        }

        void ShowMenu()
        {
            // The area spans a full screen size starting at menuPosition, so GUI coordinates
            // inside it are offset by menuPosition. The scroll view handles content taller than
            // the space that remains.
            Rect menuRect = new Rect(menuPosition.x, menuPosition.y, Screen.width, Screen.height);
            GUILayout.BeginArea(menuRect);
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            GUILayout.BeginVertical(GUILayout.MinWidth(300));
            GUILayout.BeginHorizontal();
            GUILayout.Label("Development Menu");

            Rect titleRect = GUILayoutUtility.GetLastRect();
            Event e = Event.current;
            // handle this item way before all other UI.
            // NOTE: Mouse click events are EvenType.MouseUp and EvenType.MouseDown. For mouse drags they're Mousedown then drag.
            if (e.type == EventType.MouseDrag)
            {
                // A drag only starts when it is over the title label, whose rect is still the last
                // laid-out one at this point.
                if (GUILayoutUtility.GetLastRect().Contains(e.mousePosition))
                {
                    isDragging = true;
                }
            }

            if (e.type == EventType.MouseDrag
                && isDragging == true)
            {
                // Moving by the event delta keeps the grab point under the cursor. The position is
                // clamped and saved on each drag event, and e.Use() stops later controls from also
                // reacting to the drag.
                menuPosition += e.delta;
                EnsureMenuIsOnScreen(titleRect);
                e.Use();
            }

            if (e.type == EventType.MouseUp)
            {
                isDragging = false;
            }

            if (GUILayout.Button("X", GUILayout.MaxWidth(20)))
            {
                enabled = false;
            }
            GUILayout.EndHorizontal();
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Selected menu opens the menu.
                bool isSelected = (i == selectedMenu);
                var entry = menuEntries[i];

                Color previous = GUI.color;
                // All buttons are white when nothing is open and grey when another entry is open,
                // while the open one is green. The previous colour is restored afterwards.
                GUI.color = selectedMenu == -1 ? Color.white : Color.gray;
                GUI.color = isSelected ? Color.green : GUI.color;
                if (GUILayout.Toggle(isSelected, entry.Name, "button") != isSelected)
                {
                    // Clicking the open entry closes it (-1), and clicking another one switches to
                    // it, so only one entry's MenuGUI runs per pass.
                    selectedMenu = isSelected ? -1 : i;
                }
                GUI.color = previous;

                if (isSelected)
                {
                    GUILayout.BeginVertical("box");
                    entry.MenuGUI();
                    GUILayout.EndVertical();
                }
            }

            if (mouseAction != null)
            {
                GUILayout.Label("Current mouse action: " + mouseAction.name);
                GUILayout.Label("Right click mouse to clear");
            }

            GUILayout.EndVertical();
            var mainRect = GUILayoutUtility.GetLastRect();
            GUILayout.EndScrollView();
            GUILayout.EndArea();



            if (e.type == EventType.MouseDown && mouseAction != null && e.button == 0)
            {
                // Subtracting menuPosition puts the click in the area's local space to compare
                // with mainRect, the rect of the whole vertical group. Clicks on the window are
                // left to its controls, and only clicks outside it run the action and are
                // consumed.
                if (!mainRect.Contains(e.mousePosition - menuPosition))
                {
                    DoMouseAction();
                    e.Use();
                }
            }
        }

        void EnsureMenuIsOnScreen(Rect labelRect)
        {
            const float borderSize = 16;
            // Ensure we're on screen.
            menuPosition.y = Mathf.Clamp(menuPosition.y, 0, Screen.height - borderSize);
            // x may go negative by up to the label width minus 16, which leaves 16 pixels of title
            // to grab. For example, a 150-wide label on a 1920-wide screen allows x from -134 to
            // 1904.
            menuPosition.x = Mathf.Clamp(menuPosition.x, -labelRect.width + borderSize, Screen.width - borderSize);
            PlayerPrefs.SetFloat(playerPrefsMenuPositionXKey, menuPosition.x);
            PlayerPrefs.SetFloat(playerPrefsMenuPositionYKey, menuPosition.y);
            PlayerPrefs.Save();
        }

        void DoMouseAction()
        {
            // Input.mousePosition is in screen pixels measured from the bottom-left, which is what
            // ScreenToWorldPoint expects. z is then forced to 0 to put the point on the z = 0
            // plane.
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            worldPoint.z = 0;
            mouseAction.action(worldPoint);
        }
    }

    /// <summary>
    /// Base for each sub-menu. Name labels its toggle button, MenuGUI draws its contents while it
    /// is open, and WorldGUI runs on every OnGUI pass.
    /// </summary>
    abstract class DevelopmentMenuEntry
    {
        public Action<MouseAction> onActionSelected;

        public abstract string Name { get; }

        public abstract void MenuGUI();

        public virtual void WorldGUI() { }

        protected void DoButtonAction(string text, System.Action action)
        {
            if (GUILayout.Button(text))
            {
                action();
            }
        }

        protected void DoMouseClickAction(MouseAction mouseAction)
        {

            Color color = GUI.color;
            GUI.color = Color.cyan;
            if (GUILayout.Button(mouseAction.name))
            {
                onActionSelected(mouseAction);
            }
            GUI.color = color;
        }

        protected void DoToggle(string text, ref bool value)
        {
            bool newValue = GUILayout.Toggle(value, text);
            if (value != newValue)
            {
                value = newValue;
            }
        }

        protected void DoSlider(string text, ref float value, float min, float max)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("{0}: {1:F}", text, value));
            float newValue = GUILayout.HorizontalSlider(value, min, max);
            if (value != newValue)
            {
                value = newValue;
            }
            GUILayout.EndHorizontal();
        }

        protected void DoSlider(string text, ref int value, int min, int max)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("{0}: {1}", text, value));
            // The float slider value is rounded back to an int, so 3.6 becomes 4. The int is
            // widened to float for the comparison.
            float newValue = GUILayout.HorizontalSlider(value, min, max);
            if (value != newValue)
            {
                value = Mathf.RoundToInt(newValue);
            }
            GUILayout.EndHorizontal();
        }
    }
}
