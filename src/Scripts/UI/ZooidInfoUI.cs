/*
 * Shows a zooid's icon and serves its formatted description as tooltip text, positioned at this
 * object; the tooltip stays null until Initialize has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZooidInfoUI : MonoBehaviour, ITooltipProvider {
    string tooltip;

    public Image icon;

    public void Initialize(Zooid zooid) {
        if (icon == null) {
            icon = GetComponent<Image>();
        }
        icon.sprite = zooid.info.UIImage;

        tooltip = ZooidDescriptionFormatter.GetDescription(zooid);
    }

    public Vector2 GetTooltipPosition() {
        return transform.position;
    }

    public string GetTooltipText() {
        return tooltip;
    }
}
