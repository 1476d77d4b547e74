// The area scenes of each environment, after Main in the build list (filled by [5 new game]).
public static class AreaScenes
{
    public static void Register()
    {
    }
}
