// The project's build settings stand-in: the scene list (level index = order), the layer table,
// the one curved material, and small helpers the scene builders share.
using UnityEngine;

public static class Scenes
{
    /// <summary>The material the scenery is drawn with: LaneCurveManager bends it.</summary>
    internal static readonly Material Curved = new Material();

    public static void RegisterAll()
    {
        // Unity's built-in layers plus the game's (GameManager's LYR_* numbers, GroundCover's "Ground Cover").
        Host.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground Cover", "", "Ground", "Runner", "Obstacle", "Collectible");
        Host.RegisterScene("Splash", SplashScene.Build);
        Host.RegisterScene("Loading", LoadingScene.Build);
        Host.RegisterScene("LaneTest", LaneTestScene.Build);
        Host.RegisterScene("Result", ResultScene.Build);
        Host.RegisterScene("Credits", CreditsScene.Build);
    }

    internal static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    internal static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>Placeholder art where the code reads it: a blank mesh drawn with the curved material.</summary>
    internal static GameObject Model(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = Make(name, parent, x, y, z);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        go.AddComponent<MeshRenderer>().material = Curved;
        return go;
    }

    internal static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A generator's first row: left, middle and right lanes, one track width apart, under it.</summary>
    internal static LaneComponent[] StartLanes(Transform parent, string name)
    {
        var lanes = new LaneComponent[3];
        for (int i = 0; i < 3; i++)
        {
            lanes[i] = Lane(name + " " + i);
            lanes[i].transform.parent = parent;
            lanes[i].transform.localPosition = new Vector3((i - 1) * GameConfig.trackWidth, 0, 0);
        }
        return lanes;
    }

    /// <summary>A lane as LaneComponent reads it: the ground box (30 units, 60 when long) on the "Ground"
    /// layer, "Obstacles", and "Visuals" with "part1" and "part2" (the far half, shown on long lanes).</summary>
    internal static LaneComponent Lane(string name, bool isLong = false)
    {
        var go = Make(name);
        go.layer = GameManager.LYR_GROUND;
        float length = (isLong ? 2 : 1) * GameConfig.LANE_LENGTH;
        Box(go, new Vector3(0, -0.05f, length / 2), new Vector3(1, 0.1f, length));
        var lane = go.AddComponent<LaneComponent>(); // with its CollectibleComponent (RequireComponent)
        lane.isLongLane = isLong;
        Make(LaneComponent.NAME_CONTAINER_OBSTACLES, go.transform);
        var visuals = Make(LaneComponent.NAME_CONTAINER_VISUAL, go.transform).transform;
        Make("part1", visuals);
        Make("part2", visuals, 0, 0, GameConfig.LANE_LENGTH).SetActive(isLong);
        return lane;
    }

    internal static UILabel Label(string name, Transform parent, string text)
    {
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A button whose onClick runs target.method, as wired in the inspector.</summary>
    internal static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
    {
        var button = Add<UIButton>(name, parent);
        button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    /// <summary>A tween as the scripts play it: disabled at start, ignoring timeScale (NGUI's default).</summary>
    internal static T Tween<T>(GameObject go, float duration, params EventDelegate[] onFinished) where T : UITweener
    {
        var tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.onFinished.AddRange(onFinished);
        tween.enabled = false;
        return tween;
    }

    internal static TweenAlpha Fade(GameObject go, float from, float to, params EventDelegate[] onFinished)
    {
        var tween = Tween<TweenAlpha>(go, 0.5f, onFinished);
        tween.from = from;
        tween.to = to;
        return tween;
    }

    internal static TweenPosition Move(GameObject go, float fromX, float fromY, float toX, float toY,
        params EventDelegate[] onFinished)
    {
        var tween = Tween<TweenPosition>(go, 0.5f, onFinished);
        tween.from = new Vector3(fromX, fromY, 0);
        tween.to = new Vector3(toX, toY, 0);
        return tween;
    }

    internal static Camera MainCamera(Transform parent = null)
    {
        var camera = Add<Camera>("Main Camera", parent);
        camera.tag = "MainCamera";
        return camera;
    }

    internal static AnimationClip Clip(string name)
    {
        return new AnimationClip { name = name };
    }

    /// <summary>An Animation, and one placeholder clip per name, returned in the order given.</summary>
    internal static AnimationClip[] Animate(GameObject go, out Animation animation, params string[] names)
    {
        animation = go.AddComponent<Animation>();
        return System.Array.ConvertAll(names, Clip);
    }

    internal static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }

    internal static AudioClip[] Sounds(string name, int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Sound(name + " " + i);
        return clips;
    }

    internal static AudioSource Source(GameObject go, string clip, bool loop = false)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = Sound(clip);
        source.loop = loop;
        return source;
    }

    /// <summary>MeshCollections' costumes: blank meshes named "NAME skin I".</summary>
    internal static Mesh[] Skins(string name, int count)
    {
        var skins = new Mesh[count];
        for (int i = 0; i < count; i++) skins[i] = new Mesh { name = name + " skin " + i };
        return skins;
    }
}
