/*
 * Development menu page with debug toggles, player and camera tweaks, and two click actions that
 * damage whatever is under the cursor. MenuGUI draws the controls and writes each slider value
 * straight back into the camera, frame rate or player field every time it runs. WorldGUI draws
 * debug overlays for individual objects. On each Repaint event it rebuilds cached lists of
 * enemies, zooids and movers from the live siphonophores, filtered by the three flags, then calls
 * DevelopmentGUI on every cached object whose flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DevelopmentMenu
{
    class GeneralMenu : DevelopmentMenuEntry
    {
        // Flags
        private bool enemyDebug = false;
        private bool zooidDebug = false;
        private bool moverDebug = false;

        // Lists for debug drawing (so we dont constantly use GetComponent stuff)
        List<Enemy> enemies = new List<Enemy>();
        List<Zooid> zooids = new List<Zooid>();
        List<Mover> movers = new List<Mover>();

        // Provided mouse interaction actions
        private MouseAction dealDamage;
        private MouseAction kill;

        public GeneralMenu()
        {
            dealDamage = new MouseAction(
                "Deal 1 Damage On Click",
                (position) =>
                {
                    // Every 2D collider overlapping the click point is hit, so stacked objects
                    // each take damage, and colliders without an IDamageable are skipped.
                    var overlaps = Physics2D.OverlapPointAll(position);
                    foreach (var c in overlaps)
                    {
                        IDamageable dmg = c.GetComponent<IDamageable>();
                        if (dmg != null)
                        {
                            dmg.Damage(1, null);
                        }
                    }
                });

            kill = new MouseAction(
                "Kill On Click",
                (position) =>
                {
                    // Same hit test as dealDamage, but each damageable under the point gets 99999
                    // damage in a single call.
                    var overlaps = Physics2D.OverlapPointAll(position);
                    foreach (var c in overlaps)
                    {
                        IDamageable dmg = c.GetComponent<IDamageable>();
                        if (dmg != null)
                        {
                            dmg.Damage(99999, null);
                        }
                    }
                });
        }

        public override string Name
        {
            get { return "General Menu"; }
        }

        public override void MenuGUI()
        {
            DoToggle("Display Enemy Debug Info", ref enemyDebug);
            DoToggle("Display Zood Debug", ref zooidDebug);
            DoToggle("Display Mover Debug Info", ref moverDebug);

            Siphonophore player = MainSiphonophore.Instance;
            if (player)
            {
                DoToggle("Unlimited Player Nutrition", ref player.debugUnlimitedNutrition);
                GUILayout.Label(string.Format("Player wealth: {0}, Max: {1}", player.Statistics.Wealth, player.Statistics.MaxWealth));
            }
            DoButtonAction("Reset Main Sipho position", () => { if (MainSiphonophore.Instance) MainSiphonophore.Instance.TeleportTo(Vector2.zero); });

            // The multiplier is read, passed to the slider by reference and written back, so
            // dragging the slider changes the camera zoom directly, within 0.1 to 10.
            float zoomMulti = CameraFollow.Instance.ZoomAmountMultiplier;
            DoSlider("Camera Zoom", ref zoomMulti, 0.1f, 10f);
            CameraFollow.Instance.ZoomAmountMultiplier = zoomMulti;

            int FPSCap = Application.targetFrameRate;
            // The range starts at -1, the Unity value for the platform's default frame rate
            // instead of a fixed cap.
            DoSlider("FPS Cap", ref FPSCap, -1, 120);
            Application.targetFrameRate = FPSCap;

            if(ProgressManager.Instance)
            {
                float progress = ProgressManager.Instance.FullGameProgress;
                DoSlider("Area Progress", ref progress, 0, 1);
                GUILayout.Label(ProgressManager.Instance.GetLevelProgressReport());
            }

            DoMouseClickAction(dealDamage);
            DoMouseClickAction(kill);
        }

        /// <summary>
        /// Rebuilds the caches from Siphonophore.instances. A disabled flag leaves its list empty.
        /// Zooids are visited only when the zooid or mover flag is set, and a zooid adds its mover
        /// only if it has one.
        /// </summary>
        void UpdateLists()
        {
            // Clear current list
            enemies.Clear();
            zooids.Clear();
            movers.Clear();

            // Get new list of Enemies to display
            var instances = Siphonophore.instances;
            foreach (Siphonophore sipho in instances)
            {
                if (enemyDebug)
                {
                    Enemy enemy = sipho.GetComponent<Enemy>();
                    if(enemy != null) 
                    {
                        enemies.Add(enemy);
                    }
                }

                if(zooidDebug || moverDebug)
                {
                    foreach (Zooid z in sipho.zooids)
                    {
                        if(zooidDebug)
                        { 
                            zooids.Add(z);
                        }

                        if(moverDebug && z.mover)
                        {
                            movers.Add(z.mover);
                        }
                    }
                }
            }
        }

        public override void WorldGUI()
        {
            // IMGUI calls this several times per frame for different event types; rebuilding only
            // on Repaint limits the refresh to once per frame.
            if(Event.current.type == EventType.Repaint) 
            {
                UpdateLists();
            }

            if (enemyDebug)
            {
                foreach (Enemy enemy in enemies)
                {
                    enemy.DevelopmentGUI();
                }
            }

            if(zooidDebug) 
            {
                foreach (Zooid z in zooids)
                {
                    z.DevelopmentGUI();
                }
            }

            if(moverDebug)
            {
                foreach (Mover m in movers)
                {
                    m.DevelopmentGUI();
                }
            }
        }
    }
}
