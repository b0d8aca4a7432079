// The "Credits" scene stand-in: both runners (CreditsRunner) on lanes that CreditsLaneGenerator
// extends, the scenery (ThemeManager, EnvironmentGenerator, LaneCurveManager), twelve supporters
// (CreditsNPC) who pop up with their names and roles, the captions (UICredits), the following
// camera (SmoothFollow) and a balloon that floats along two paths (Test).
using System.Collections.Generic;
using UnityEngine;

public static class CreditsScene
{
    public static void Build()
    {
        // Scenery: five themes (ThemeManager restores the saved index) sharing placeholder parts.
        Material curved = new Material { name = "curved" };
        GameObject road = Prefab("Road", curved);
        GameObject building = Prefab("Building", curved);
        GameObject pit = Prefab("Pit", curved);
        ThemeManager themes = Scenes.Add<ThemeManager>("ThemeManager");
        themes.themes = new ThemeSet[5];
        for (int i = 0; i < 5; i++) themes.themes[i] = Theme("Theme " + i, themes.transform, road, building, pit);

        LaneCurveManager curve = Scenes.Add<LaneCurveManager>("LaneCurveManager");
        curve.curveMaterials = new[] { curved };
        EnvironmentGenerator environment = Scenes.Add<EnvironmentGenerator>("EnvironmentGenerator");

        // The runners: one object that moves, the two models, the holder the supporters rise in.
        GameObject runnerGo = Scenes.Make("CreditsRunner");
        CreditsRunner runner = runnerGo.AddComponent<CreditsRunner>();
        runner.m_laneCurveManagerScript = curve;
        runner.m_audioSourceBGMCredits = runnerGo.AddComponent<AudioSource>();
        runner.m_audioSourceBGMCredits.clip = Scenes.Sound("bgm_credits");
        runner.m_audioSourceBGMCredits.loop = true;
        runner.m_animRunMale = Scenes.Clip("male_run");
        runner.m_animRunFemale = Scenes.Clip("female_run");
        runner.m_animRunWaveLeftFemale = Scenes.Clip("female_run_wave_left");
        runner.m_animationMale = Model("Male", runnerGo.transform, -0.5f, runner.m_animRunMale);
        runner.m_animationFemale = Model("Female", runnerGo.transform, 0.5f, runner.m_animRunFemale, runner.m_animRunWaveLeftFemale);
        runner.m_distancePerCredits = 30f; // twelve supporters before the captions at 390
        runner.m_holderLeft = Scenes.Make("HolderLeft", runnerGo.transform).transform;
        runner.m_holderLeft.localPosition = new Vector3(-2.5f, 0f, 6f);
        runner.m_optimisParticles = new[]
        {
            Scenes.Add<ParticleSystem>("OptimisLeft", runnerGo.transform),
            Scenes.Add<ParticleSystem>("OptimisRight", runnerGo.transform),
        };
        runner.m_audioClipsGoMale = new[] { Scenes.Sound("go_male_0"), Scenes.Sound("go_male_1") };
        runner.m_audioClipsGoFemale = new[] { Scenes.Sound("go_female_0"), Scenes.Sound("go_female_1") };

        // Supporters wait under the ground until the runner reaches them.
        GameObject sparkle = Scenes.Make("OptimisParticle");
        sparkle.AddComponent<ParticleSystem>();
        Host.MakePrefab(sparkle);
        runner.m_npc = new GameObject[12];
        for (int i = 0; i < 12; i++) runner.m_npc[i] = Supporter(i, sparkle);

        // Lanes: three in the scene (left, middle, right), the rest made from the empty lane.
        CreditsLaneGenerator lanes = Scenes.Add<CreditsLaneGenerator>("CreditsLaneGenerator");
        lanes.m_runnerTransform = runnerGo.transform;
        lanes.environmentGenerator = environment;
        lanes.emptyLanePrefabs = Host.MakePrefab(Lane("EmptyLane"));
        lanes.currentLanes = new LaneComponent[3];
        lanes.nextLanes = new LaneComponent[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject lane = Lane("Lane " + i);
            lane.transform.parent = lanes.transform;
            lane.transform.position = new Vector3((i - 1) * GameConfig.trackWidth, 0f, 0f);
            lanes.currentLanes[i] = lane.GetComponent<LaneComponent>();
        }
        runner.m_currLane = lanes.currentLanes[1];

        Camera camera = Scenes.MainCamera(new Vector3(0f, 5f, -15f));
        SmoothFollow follow = camera.gameObject.AddComponent<SmoothFollow>();
        follow.target = runnerGo.transform;
        follow.distance = 8f;
        follow.height = 3f;

        runner.m_uiCredits = Captions();
        Balloon(runnerGo.transform);
    }

    static ThemeSet Theme(string name, Transform parent, GameObject road, GameObject building, GameObject pit)
    {
        ThemeSet t = Scenes.Add<ThemeSet>(name, parent);
        t.road = road;
        t.pits = new[] { pit };
        t.environtmentParts = new[] { building };
        t.environtmentPartsFlipped = new[] { building };
        t.environtmentStarts = t.environtmentEnds = t.environtmentStartsFlipped = t.environtmentEndsFlipped = new GameObject[0];
        t.groundCoverStarts = t.groundCoverParts = t.groundCoverEnds = new GameObject[0];
        t.roadDetails = new GameObject[0];
        t.sideWalkOrnaments = new ThemeSet.OrnamentSet[0];
        t.obstacles = t.specialObstacles = t.npc = new GameObject[0];
        t.specialLanes = new LaneGenerator.LaneSet[0];
        return t;
    }

    /// <summary>A placeholder part (prefab): a blank mesh drawn with the curved material.</summary>
    static GameObject Prefab(string name, Material material)
    {
        GameObject go = Scenes.Make(name);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        go.AddComponent<MeshRenderer>().material = material;
        return Host.MakePrefab(go);
    }

    /// <summary>An empty 30-unit lane as LaneComponent reads it: "Obstacles", "Visuals/part1" (the
    /// road piece the theme's road replaces) and "Visuals/part2" (hidden: the far half of long lanes).</summary>
    static GameObject Lane(string name)
    {
        GameObject go = Scenes.Make(name);
        go.layer = 10; // "Ground"
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(1f, 0.1f, 30f);
        box.center = new Vector3(0f, -0.05f, 15f);
        go.AddComponent<CollectibleComponent>();
        go.AddComponent<LaneComponent>();
        Scenes.Make(LaneComponent.NAME_CONTAINER_OBSTACLES, go.transform);
        Transform visuals = Scenes.Make(LaneComponent.NAME_CONTAINER_VISUAL, go.transform).transform;
        Scenes.Make("part1", visuals);
        GameObject part2 = Scenes.Make("part2", visuals);
        part2.transform.localPosition = new Vector3(0f, 0f, 30f);
        part2.SetActive(false);
        return go;
    }

    static Animation Model(string name, Transform parent, float x, params AnimationClip[] clips)
    {
        GameObject go = Scenes.Make(name, parent);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        Scenes.Add<SkinnedMeshRenderer>("Mesh", go.transform).sharedMesh = new Mesh();
        Animation animation = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips) animation.AddClip(clip);
        return animation;
    }

    static GameObject Supporter(int i, GameObject sparkle)
    {
        GameObject go = Scenes.Make("Supporter " + i);
        go.transform.position = new Vector3(-3f, -3f, 0f);
        Scenes.Add<SkinnedMeshRenderer>("Mesh", go.transform).sharedMesh = new Mesh();
        CreditsNPC npc = go.AddComponent<CreditsNPC>();
        npc.m_gender = i % 2 == 0 ? CreditsNPC.Gender.MALE : CreditsNPC.Gender.FEMALE;
        npc.m_animation = go.AddComponent<Animation>();
        npc.m_animWaveLeft = Scenes.Clip("supporter_wave_left");
        npc.m_animShow = Scenes.Clip("supporter_show");
        npc.m_animation.AddClip(npc.m_animWaveLeft);
        npc.m_animation.AddClip(npc.m_animShow);
        npc.m_audioSourceClap = go.AddComponent<AudioSource>();
        npc.m_audioSourceClap.clip = Scenes.Sound("clap");
        npc.m_audioSourceGo = go.AddComponent<AudioSource>();
        npc.m_optimisParticlePrefab = sparkle;
        return go;
    }

    /// <summary>UICredits: the top bar with the home button, the name balloon and the end captions,
    /// each faded (or slid) by its own tween.</summary>
    static UICredits Captions()
    {
        Transform ui = Scenes.Make("UI Root").transform;
        UICredits c = ui.gameObject.AddComponent<UICredits>();
        c.m_uiWTweenTop = Scenes.Add<UIWidget>("TweenTop", ui);
        TweenPosition top = c.m_uiWTweenTop.gameObject.AddComponent<TweenPosition>();
        top.from = new Vector3(0f, 375f, 0f);
        top.to = new Vector3(0f, 300f, 0f);
        top.duration = 0.5f;
        top.enabled = false;
        c.m_uiTTweenTop = top;
        Scenes.Button("ButtonHome", c.m_uiWTweenTop.transform, c, "OnBtnHomeClickNGUI");

        c.m_uiWBalon = Scenes.Add<UISprite>("Balloon", ui);
        c.m_uiTBalon = Fade(c.m_uiWBalon);
        c.m_uiLName = Scenes.Label("LabelName", c.m_uiWBalon.transform, "");
        c.m_uiLRole = Scenes.Label("LabelRole", c.m_uiWBalon.transform, "");

        c.m_uiWCreditsSpecialThanks = Scenes.Label("SpecialThanks", ui, "special thanks to everyone who ran along");
        c.m_uiTCreditsSpecialThanks = Fade(c.m_uiWCreditsSpecialThanks);
        string[] ends = { "thank you for playing", "the runner game", "made with care by a small team", "keep running!" };
        var widgets = new UIWidget[4];
        var tweens = new UITweener[4];
        for (int i = 0; i < 4; i++)
        {
            widgets[i] = Scenes.Label("CreditsEnd" + i, ui, ends[i]);
            tweens[i] = Fade(widgets[i]);
        }
        c.m_uiWCreditsEnd0 = widgets[0]; c.m_uiTCreditsEnd0 = tweens[0];
        c.m_uiWCreditsEnd1 = widgets[1]; c.m_uiTCreditsEnd1 = tweens[1];
        c.m_uiWCreditsEnd2 = widgets[2]; c.m_uiTCreditsEnd2 = tweens[2];
        c.m_uiWCreditsEnd3 = widgets[3]; c.m_uiTCreditsEnd3 = tweens[3];
        return c;
    }

    static UITweener Fade(UIWidget widget)
    {
        TweenAlpha fade = widget.gameObject.AddComponent<TweenAlpha>();
        fade.from = 0f;
        fade.to = 1f;
        fade.duration = 0.5f;
        fade.enabled = false;
        return fade;
    }

    /// <summary>Test's balloon: "dor" floats it along path Test1 and then calls TestThis, which
    /// floats it along Test2 and fades its horn ("der"); ThoseBawl goes back along Test1.</summary>
    static void Balloon(Transform runner)
    {
        GameObject paths = Scenes.Make("BalloonPaths");
        iTweenPath p1 = paths.AddComponent<iTweenPath>();
        p1.pathName = "Test1";
        p1.nodes = new List<Vector3> { new Vector3(-3f, 4f, 10f), new Vector3(0f, 5f, 12f), new Vector3(3f, 4f, 10f) };
        iTweenPath p2 = paths.AddComponent<iTweenPath>();
        p2.pathName = "Test2";
        p2.nodes = new List<Vector3> { new Vector3(0f, 3f, 8f), new Vector3(-3f, 4f, 10f) };

        GameObject go = Scenes.Make("Balloon", runner);
        go.transform.localPosition = new Vector3(-3f, 4f, 10f);
        Test test = go.AddComponent<Test>();
        test.dor = go.AddComponent<iTweenEvent>();
        test.dor.type = iTweenEvent.TweenType.MoveTo;
        test.dor.SetValue("path", "Test1");
        test.dor.SetValue("islocal", true);
        test.dor.SetValue("time", 5f);
        test.dor.SetValue("oncomplete", "TestThis");
        GameObject horn = Scenes.Make("Horn", go.transform);
        horn.AddComponent<AudioSource>().clip = Scenes.Sound("horn");
        test.der = horn.AddComponent<iTweenEvent>();
        test.der.type = iTweenEvent.TweenType.AudioTo;
        test.der.SetValue("volume", 0.5f);
        test.der.SetValue("time", 1f);
    }
}
