/// <summary>
/// Implementers supply one parameterless method, DevelopmentGUI, which returns nothing.
/// </summary>
public interface IDevelopmentMenuProvider
{
    void DevelopmentGUI();
}
