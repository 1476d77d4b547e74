/*
 * Development page with save, load and delete buttons wired to GameSave.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DevelopmentMenu
{
    class SaveMenu : DevelopmentMenuEntry
    {
        public SaveMenu()
        {
        }

        public override string Name
        {
            get { return "Save Menu"; }
        }

        public override void MenuGUI()
        {
            DoButtonAction("Save",   Save);
            DoButtonAction("Load",   Load);
            DoButtonAction("Delete", Delete);
        }

        void Save()
        {
            GameSave.SaveGame();
        }

        void Load()
        {
            GameSave.TryLoadingSave();

            // Load changes scenes only if a save exists after TryLoadingSave and all three stored
            // scene indices are zero or above; otherwise the current scenes stay.
            if(GameSave.currentSave != null) 
            {
                int[] indices = GameSave.currentSave.sceneIndices;
                if(indices[0] >= 0 && indices[1] >= 0 && indices[2] >= 0)
                {
                    // The loaded area scene is unloaded first, then gameplay is loaded from the
                    // three indices.
                    GameSceneManager.UnloadLoadedAreaScene();
                    GameSceneManager.LoadGameplay(indices[0], indices[1], indices[2]);
                }
            }
        }

        void Delete()
        {
            GameSave.DeleteSave();
        }
    }
}
