/*
 * Lists every area scene from the game's scene table as a button and loads the chosen one through
 * GameSceneManager. The constructor flattens the environment, level and area arrays once into a
 * list that keeps each area's three indices. MenuGUI reads that list on each GUI pass.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DevelopmentMenu
{
    class AreaMenu : DevelopmentMenuEntry
    {
        struct Area
        {
            public string name;
            public int environmentIndex, levelIndex, areaIndex;
        }

        List<Area> areas = new List<Area>();

        public AreaMenu()
        {
            GameScenes gameScenes = GameSceneManager.gameScenes;
            for (int i = 0; i < gameScenes.environments.Length; i++)
            {
                GameScenes.Environment environment = gameScenes.environments[i];
                for (int j = 0; j < environment.levels.Length; j++)
                {
                    GameScenes.Level level = environment.levels[j];
                    for (int k = 0; k < level.areas.Length; k++)
                    {
                        Area area;
                        // The label is the area path's file name without its extension, so two
                        // areas with the same file name in different folders show the same label.
                        area.name = Path.GetFileNameWithoutExtension(level.areas[k]);
                        area.environmentIndex = i;
                        area.levelIndex = j;
                        area.areaIndex = k;
                        areas.Add(area);
                    }
                }
            }
        }

        public override string Name { get { return "Area Menu"; } }
        public override void MenuGUI()
        {
            foreach (Area area in areas)
            {
                if (GUILayout.Button(area.name))
                {
                    // Any area scene already loaded is unloaded first, so picking a new area
                    // replaces it instead of adding a second one.
                    if (GameSceneManager.IsAreaSceneLoaded)
                    {
                        GameSceneManager.UnloadLoadedAreaScene();
                    }
                    GameSceneManager.LoadArea(area.environmentIndex, area.levelIndex, area.areaIndex);
                }
            }

            if (GameSceneManager.IsAreaSceneLoaded && GUILayout.Button("Unload Loaded Area"))
            {
                GameSceneManager.UnloadLoadedAreaScene();
            }
        }
    }
}
