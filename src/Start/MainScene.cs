// Build index 1, the gameplay scene that GameScenes.gameplayScenes[0] names; its file name must be "Main".
// Its objects (GameSetup, the main siphonophore, the gameplay UI ...) come with the new-game work.
public static class MainScene
{
    public const string Path = "Assets/Scenes/Gameplay/Main.unity";

    public static void Build()
    {
    }
}
