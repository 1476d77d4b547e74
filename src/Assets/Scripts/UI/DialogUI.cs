/*
 * Shows queued dialogs one at a time in the panel held as this object's first child, pausing the
 * game through TimeMaster while it is open. ShowDialog and ShowZooidInfo queue a dialog and ask
 * for the panel to open. An already open panel keeps its current dialog, so new ones wait.
 * Toggling off shows the next queued dialog instead of closing. Only an empty queue closes the
 * panel and releases the pause.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogUI : MonoBehaviour {
    [SerializeField]
    private bool isSingleton;
    public static DialogUI instance;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text subTitle;

    [SerializeField]
    private Text bodyText;

    [SerializeField]
    private Image image;

    private Queue<DialogInfo> queuedDialogs;

    private void Awake() {
        if (isSingleton) {
            if (instance == null) {
                instance = this;
            }
        }
        queuedDialogs = new Queue<DialogInfo>();

        // hide the dialog on init
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void TogglePanel(bool state) {
        GameObject panel = transform.GetChild(0).gameObject;
        if (panel.activeSelf && state) { // already open, do not disturb or reset
            return;
        }
        // Pausing only when the panel was closed keeps exactly one pause request held across a
        // whole run of queued dialogs, matched by the single release when the queue empties.
        if (queuedDialogs.Count > 0) {
            ShowQueuedDialog();
            if (!panel.activeSelf) {
                TimeMaster.PauseGame(true);
            }
            panel.SetActive(true);

            return;
        }
        panel.SetActive(state);
        TimeMaster.PauseGame(state);
    }

    private void DealWithTime(bool requestedState, bool isDialogActive) {
        if (requestedState && !isDialogActive) {
            TimeMaster.PauseGame(true);
        }

        if (!requestedState && isDialogActive) {
            TimeMaster.PauseGame(false);
        }
    }

    private void ShowQueuedDialog() {
        if (queuedDialogs.Count > 0) {
            DialogInfo dialog = queuedDialogs.Dequeue();
            title.text = dialog.titleString;
            subTitle.text = dialog.subtitleString;
            bodyText.text = dialog.bodyString;

            // The image is hidden for dialogs that have no sprite.
            image.gameObject.SetActive(dialog.sprite != null);
            image.sprite = dialog.sprite;
        }
    }

    public void ShowZooidInfo(Zooid zooid, string title) {
        ZooidInfo info = zooid.info;
        // The subtitle puts the display name and the Latin name on separate lines.
        string subtitle = $"{info.UIName}\n{info.UILatinName}";
        Sprite uiImage = info.UIImage;
        string description = ZooidDescriptionFormatter.GetDescription(zooid);
        ShowDialog(title, subtitle, description, uiImage);
    }

    public void ShowDialog(string titleString, string subtitleString, string bodyString, Sprite sprite) {
        DialogInfo info = new DialogInfo(titleString, subtitleString, bodyString, sprite);
        ShowDialog(info);
    }

    public void ShowDialog(DialogInfo info) {
        queuedDialogs.Enqueue(info);
        TogglePanel(true);
    }

    [System.Serializable]
    public struct DialogInfo {
        public string titleString;
        public string subtitleString;
        [TextArea(3, 20)]
        public string bodyString;
        public Sprite sprite;

        public DialogInfo(string title, string subtitle, string body, Sprite img) {
            titleString = title;
            subtitleString = subtitle;
            bodyString = body;
            sprite = img;
        }
    }
}
