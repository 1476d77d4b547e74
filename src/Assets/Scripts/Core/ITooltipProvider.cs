/*
 * Provides tooltip text and the position to show it at.
 */
using UnityEngine;
public interface ITooltipProvider
{
    string GetTooltipText();
    Vector2 GetTooltipPosition();
}
