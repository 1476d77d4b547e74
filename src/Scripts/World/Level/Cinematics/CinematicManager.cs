/*
 * Tracks cinematic mode as a static set of locker objects, and the mode is on while any locker
 * remains. Callers enter and leave with the same object. Because a set is used, entering twice
 * adds one entry, and one removal releases it. Update drops lockers whose Unity objects have been
 * destroyed. LateUpdate acts only when the locker count moves between zero and non-zero: it hides
 * the game UI and locks player controls under this manager, or shows the UI and releases that
 * lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicManager : MonoBehaviour
{
    private static CinematicManager instance;
    /// <summary>
    /// Found lazily in the scene the first time it is needed.
    /// </summary>
    private static CinematicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CinematicManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Destroyed lockers are collected here first, because a set cannot be changed while it is
    /// being enumerated.
    /// </summary>
    private static HashSet<UnityEngine.Object> invalidLockers = new HashSet<UnityEngine.Object>();
    private static HashSet<UnityEngine.Object> lockers = new HashSet<UnityEngine.Object>();

    public static bool InCinematicMode
    {
        get
        {
            return lockers.Count > 0;
        }
    }

    public static void EnterCinematicMode(UnityEngine.Object locker)
    {
        lockers.Add(locker);
    }

    public static void AllowLeaveCinematicMode(UnityEngine.Object locker, bool suppressWarning = true)
    {
        if (!lockers.Contains(locker) && !suppressWarning)
        {
            Debug.LogWarning(string.Format("This {0} has not locked cinematics, but is atttempting unlock!", locker));
        }

        lockers.Remove(locker);
    }

    private void Update()
    {
        // Sanitize lockers
        foreach (UnityEngine.Object locker in lockers)
        {
            // Unity's == reports destroyed objects as null.
            if (locker == null)
            {
                invalidLockers.Add(locker);
            }
        }

        foreach (UnityEngine.Object invalidLocker in invalidLockers)
        {
            lockers.Remove(invalidLocker);
            Debug.Log(string.Format("Removed destroyed locker {0}", invalidLocker));
        }
        invalidLockers.Clear();
    }

    private static int previousLockerCount = 0;

    private void LateUpdate()
    {
        int currentLockerCount = lockers.Count;
        // Only transitions to or from zero count. For example, going from 1 to 2 does nothing and
        // previousLockerCount stays 1, while 0 to 1 or 2 to 0 triggers the update.
        bool updated = previousLockerCount != currentLockerCount && (currentLockerCount == 0 || previousLockerCount == 0);

        if (updated)
        {
            previousLockerCount = lockers.Count;

            bool inCinematicMode = InCinematicMode;
            GameUIManager.Instance.ToggleUIVisibility(!inCinematicMode);

            if (inCinematicMode) {
                PlayerControls.LockControls(Instance);
            }
            else {
                PlayerControls.AllowUnlockControls(Instance);
            }
        }
    }
}
