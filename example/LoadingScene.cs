// The "Loading" scene stand-in: LevelLoader opens the scene stored by LoadLevelWithLoading.
public static class LoadingScene
{
    public static void Build()
    {
        Scenes.Label("LabelLoading", null, "Loading...");
        Scenes.Make("LevelLoader").AddComponent<LevelLoader>();
    }
}
