using UnityEngine;

public class SimpleTooltip : MonoBehaviour, ITooltipProvider {
	public string text;

	public Vector2 GetTooltipPosition() {
		// The tooltip is placed at this transform's world position. Empty text shows no tooltip.
		return transform.position;
	}

	public string GetTooltipText() {
		return text;
	}
}
