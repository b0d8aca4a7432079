// The "Splash" scene stand-in: the splash script, a logo, and tap-to-skip.
using UnityEngine;

public static class SplashScene
{
    public static void Build()
    {
        Scenes.MainCamera(Vector3.zero);
        Scenes.Label("Logo", null, "the runner game");
        GameObject splash = Scenes.Make("Splash");
        splash.AddComponent<SplashScreen>();
        // Holding the mouse (a tap) skips the wait straight to the menu.
        splash.AddComponent<ClickToChangeScene>().sceneName = "LaneTest";
    }
}
