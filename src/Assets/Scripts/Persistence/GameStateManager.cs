/*
 * Wipes the current run: its save, the previous run's progress and the list of zooids adapted last
 * run.
 */
using UnityEngine;

public class GameStateManager
{
    public static void ClearSavedState()
    {
        GameSave.currentSave = null;
        GameSave.DeleteSave();
        ProgressManager.PreviousProgress = null;
        LongtermProgress.ClearAdaptedZooidsLastRun();
    }
}
