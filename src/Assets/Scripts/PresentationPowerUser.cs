/*
 * Keeps one object alive across scene loads. While P and Tab are held together, it deletes the
 * save, turns the tutorial back on, restores absolute twin-stick controls and leaves gameplay. Any
 * later copy destroys itself in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PresentationPowerUser : MonoBehaviour {
    private static PresentationPowerUser instance;

    private void Start() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Update() {
        if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Tab)) {
            ResetGame();
        }
    }

    private void ResetGame() {
        GlobalSavedSettings.PlayTutorial = true;
        GameSave.DeleteSave();
        PlayerControls.ControlType = PlayerControls.MovementControlType.TwinStickAbsolute;
        GameSceneManager.ExitGameplay(false);
    }

    private IEnumerator DeferredHeadSelection() {
        yield return new WaitForSeconds(0.1f);
        FindObjectOfType<MainMenuUI>().StartNewGame();
    }
}
