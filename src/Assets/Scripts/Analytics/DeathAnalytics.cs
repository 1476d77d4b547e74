public static class DeathAnalytics
{
    // Called from the main siphonophore's onDeath, before the save is deleted and the game over screen shows.
    public static void OnSiphoDie(Siphonophore siphonophore)
    {
        LevelEndAnalytics.SendRunStatistics("siphoDied", siphonophore);
    }
}
