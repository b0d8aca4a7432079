// The "Splash" scene stand-in: the splash script, a logo, and tap-to-skip.
public static class SplashScene
{
    public static void Build()
    {
        Scenes.Label("Logo", null, "the runner game");
        var splash = Scenes.Make("Splash");
        splash.AddComponent<SplashScreen>();
        splash.AddComponent<ClickToChangeScene>().sceneName = "LaneTest"; // a tap skips to the menu
    }
}
