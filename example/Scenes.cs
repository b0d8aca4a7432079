// The project's build settings stand-in: the scene list (level index = order), the layer table,
// and small helpers the scene builders share.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    /// <summary>The project's layers (index = layer number): Unity's built-ins plus the game's
    /// (GameManager's LYR_* numbers, GroundCover's "Ground Cover").</summary>
    public static readonly string[] Layers =
    {
        "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        "Ground Cover", "", "Ground", "Runner", "Obstacle", "Collectible",
    };

    public static void RegisterAll()
    {
        Host.SetLayers(Layers);
        Host.RegisterScene("Splash", SplashScene.Build);
        Host.RegisterScene("Loading", LoadingScene.Build);
        Host.RegisterScene("LaneTest", LaneTestScene.Build);
        Host.RegisterScene("Result", ResultScene.Build);
        Host.RegisterScene("Credits", CreditsScene.Build);
    }

    internal static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
        }
        return go;
    }

    internal static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    internal static UILabel Label(string name, Transform parent, string text)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A button whose onClick runs target.method, as wired in the inspector.</summary>
    internal static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
    {
        UIButton button = Add<UIButton>(name, parent);
        if (button.onClick == null) button.onClick = new List<EventDelegate>();
        button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    internal static Camera MainCamera(Vector3 position)
    {
        Camera camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = position;
        return camera;
    }

    internal static AnimationClip Clip(string name)
    {
        return new AnimationClip { name = name };
    }

    internal static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }
}
