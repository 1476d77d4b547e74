/*
 * Development page with three buttons that unlock all breeds, delete long-term progression and
 * clear all Steam achievements, each handed straight to the matching static or singleton call.
 */
using UnityEngine;

namespace DevelopmentMenu
{
    class HeadSelectionMenu : DevelopmentMenuEntry
    {
        public HeadSelectionMenu()
        {
        }

        public override string Name
        {
            get { return "Head Selection Menu"; }
        }

        public override void MenuGUI()
        {
            DoButtonAction("Unlock All Breeds", UnlockEverything);
            DoButtonAction("Delete All Progress", LockEverything);
            DoButtonAction("Delete all achievements", DeleteAllAchievements);
        }

        void UnlockEverything()
        {
            LongtermProgress.UnlockAllBreeds();
        }

        void LockEverything()
        {
            LongtermProgress.DeleteProgression();
        }

        void DeleteAllAchievements()
        {
            SteamAchievements.GetInstance().ClearAllAchievements();
        }
    }
}
