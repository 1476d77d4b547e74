/*
 * Shows the assigned dialog through the DialogUI instance once, when the object starts.
 */
using UnityEngine;

public class ShowDialog : MonoBehaviour {
    public DialogUI.DialogInfo dialogInfo;

    void Start() {
        DialogUI.instance.ShowDialog(dialogInfo);
    }
}
