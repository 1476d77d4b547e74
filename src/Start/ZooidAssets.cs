// The zooid prefabs of each breed, their food and effects, and the physics layers (filled by [5 new game]).
public static class ZooidAssets
{
    public static void Register()
    {
    }
}
