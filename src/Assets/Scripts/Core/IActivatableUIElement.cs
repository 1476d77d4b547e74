/// <summary>
/// UI element that can be made active and deactivated on demand.
/// </summary>
public interface IActivatableUIElement
{
    void BecomeActiveUIElement();
    void DeactivateUIElement();
}
