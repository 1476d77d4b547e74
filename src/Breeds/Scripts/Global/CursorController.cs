using UnityEngine;

public class CursorController : MonoBehaviour
{
    // In this way we ensure this object
    // won´t be destroyed when loading a new scene.
    private static CursorController instance;

    private void Start()
    {
        // Only the first instance persists across scenes. Copies created when a scene reloads
        // destroy themselves.
        if (instance == null)
        {
            DontDestroyOnLoad(this);
            instance = this;

            SetupCursor();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Reapply on regaining focus, because the fullscreen state may have changed in the
        // meantime.
        if (focus) SetupCursor();
    }

    private void SetupCursor()
    {
        if (Screen.fullScreen)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
