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
        var road = Host.MakePrefab(Scenes.Make("Road"));
        var building = Host.MakePrefab(Scenes.Model("Building"));
        var pit = Host.MakePrefab(Scenes.Make("Pit"));
        var themes = Scenes.Add<ThemeManager>("ThemeManager");
        themes.themes = new ThemeSet[5];
        for (int i = 0; i < 5; i++) themes.themes[i] = Theme("Theme " + i, themes.transform, road, building, pit);

        var curve = Scenes.Add<LaneCurveManager>("LaneCurveManager");
        curve.curveMaterials = new[] { Scenes.Curved };
        var environment = Scenes.Add<EnvironmentGenerator>("EnvironmentGenerator");

        // The runners: one object that moves, the two models, the holder the supporters rise in.
        var runnerGo = Scenes.Make("CreditsRunner");
        var runner = runnerGo.AddComponent<CreditsRunner>();
        runner.m_laneCurveManagerScript = curve;
        runner.m_audioSourceBGMCredits = Scenes.Source(runnerGo, "bgm_credits", true);
        var male = Scenes.Animate(Scenes.Make("Male", runnerGo.transform, -0.5f), out runner.m_animationMale, "male_run");
        var female = Scenes.Animate(Scenes.Make("Female", runnerGo.transform, 0.5f), out runner.m_animationFemale,
            "female_run", "female_run_wave_left");
        runner.m_animRunMale = male[0];
        runner.m_animRunFemale = female[0];
        runner.m_animRunWaveLeftFemale = female[1];
        runner.m_distancePerCredits = 30f; // twelve supporters before the captions at 390
        runner.m_holderLeft = Scenes.Make("HolderLeft", runnerGo.transform, -2.5f, 0f, 6f).transform;
        runner.m_optimisParticles = new[]
        {
            Scenes.Add<ParticleSystem>("OptimisLeft", runnerGo.transform),
            Scenes.Add<ParticleSystem>("OptimisRight", runnerGo.transform),
        };
        runner.m_audioClipsGoMale = Scenes.Sounds("go male", 2);
        runner.m_audioClipsGoFemale = Scenes.Sounds("go female", 2);

        // Supporters wait under the ground until the runner reaches them.
        var sparkle = Host.MakePrefab(Scenes.Add<ParticleSystem>("OptimisParticle").gameObject);
        runner.m_npc = new GameObject[12];
        for (int i = 0; i < 12; i++) runner.m_npc[i] = Supporter(i, sparkle);

        // Lanes: three in the scene (left, middle, right), the rest made from the empty lane.
        var lanes = Scenes.Add<CreditsLaneGenerator>("CreditsLaneGenerator");
        lanes.m_runnerTransform = runnerGo.transform;
        lanes.environmentGenerator = environment;
        lanes.emptyLanePrefabs = Host.MakePrefab(Scenes.Lane("EmptyLane").gameObject);
        lanes.currentLanes = Scenes.StartLanes(lanes.transform, "Lane");
        lanes.nextLanes = new LaneComponent[3];
        runner.m_currLane = lanes.currentLanes[1];

        var follow = Scenes.MainCamera().gameObject.AddComponent<SmoothFollow>();
        follow.target = runnerGo.transform;
        follow.distance = 8f;
        follow.height = 3f;

        runner.m_uiCredits = Captions();
        Balloon(runnerGo.transform);
    }

    static ThemeSet Theme(string name, Transform parent, GameObject road, GameObject building, GameObject pit)
    {
        var t = Scenes.Add<ThemeSet>(name, parent);
        t.road = road;
        t.pits = new[] { pit };
        t.environtmentParts = t.environtmentPartsFlipped = new[] { building };
        t.environtmentStarts = t.environtmentEnds = t.environtmentStartsFlipped = t.environtmentEndsFlipped = new GameObject[0];
        t.groundCoverStarts = t.groundCoverParts = t.groundCoverEnds = new GameObject[0];
        t.roadDetails = new GameObject[0];
        t.sideWalkOrnaments = new ThemeSet.OrnamentSet[0];
        t.obstacles = t.specialObstacles = t.npc = new GameObject[0];
        t.specialLanes = new LaneGenerator.LaneSet[0];
        return t;
    }

    static GameObject Supporter(int i, GameObject sparkle)
    {
        var go = Scenes.Make("Supporter " + i, null, -3f, -3f);
        var npc = go.AddComponent<CreditsNPC>();
        npc.m_gender = i % 2 == 0 ? CreditsNPC.Gender.MALE : CreditsNPC.Gender.FEMALE;
        var clips = Scenes.Animate(go, out npc.m_animation, "supporter_wave_left", "supporter_show");
        npc.m_animWaveLeft = clips[0];
        npc.m_animShow = clips[1];
        npc.m_audioSourceClap = Scenes.Source(go, "clap");
        npc.m_audioSourceGo = go.AddComponent<AudioSource>();
        npc.m_optimisParticlePrefab = sparkle;
        return go;
    }

    /// <summary>UICredits: the top bar with the home button, the name balloon and the end captions,
    /// each faded (or slid) by its own tween.</summary>
    static UICredits Captions()
    {
        var ui = Scenes.Make("UI Root").transform;
        var c = ui.gameObject.AddComponent<UICredits>();
        c.m_uiWTweenTop = Scenes.Add<UIWidget>("TweenTop", ui);
        c.m_uiTTweenTop = Scenes.Move(c.m_uiWTweenTop.gameObject, 0, 375, 0, 300);
        Scenes.Button("ButtonHome", c.m_uiWTweenTop.transform, c, "OnBtnHomeClickNGUI");

        c.m_uiWBalon = Scenes.Add<UISprite>("Balloon", ui);
        c.m_uiTBalon = Scenes.Fade(c.m_uiWBalon.gameObject, 0, 1);
        c.m_uiLName = Scenes.Label("LabelName", c.m_uiWBalon.transform, "");
        c.m_uiLRole = Scenes.Label("LabelRole", c.m_uiWBalon.transform, "");

        c.m_uiWCreditsSpecialThanks = Scenes.Label("SpecialThanks", ui, "special thanks to everyone who ran along");
        c.m_uiTCreditsSpecialThanks = Scenes.Fade(c.m_uiWCreditsSpecialThanks.gameObject, 0, 1);
        string[] ends = { "thank you for playing", "the runner game", "made with care by a small team", "keep running!" };
        var widgets = new UIWidget[4];
        var tweens = new UITweener[4];
        for (int i = 0; i < 4; i++)
        {
            widgets[i] = Scenes.Label("CreditsEnd" + i, ui, ends[i]);
            tweens[i] = Scenes.Fade(widgets[i].gameObject, 0, 1);
        }
        c.m_uiWCreditsEnd0 = widgets[0]; c.m_uiTCreditsEnd0 = tweens[0];
        c.m_uiWCreditsEnd1 = widgets[1]; c.m_uiTCreditsEnd1 = tweens[1];
        c.m_uiWCreditsEnd2 = widgets[2]; c.m_uiTCreditsEnd2 = tweens[2];
        c.m_uiWCreditsEnd3 = widgets[3]; c.m_uiTCreditsEnd3 = tweens[3];
        return c;
    }

    /// <summary>Test's balloon: "dor" floats it along path Test1 and then calls TestThis, which
    /// floats it along Test2 and fades its horn ("der"); ThoseBawl goes back along Test1.</summary>
    static void Balloon(Transform runner)
    {
        var paths = Scenes.Make("BalloonPaths");
        var p1 = paths.AddComponent<iTweenPath>();
        p1.pathName = "Test1";
        p1.nodes = new List<Vector3> { new Vector3(-3f, 4f, 10f), new Vector3(0f, 5f, 12f), new Vector3(3f, 4f, 10f) };
        var p2 = paths.AddComponent<iTweenPath>();
        p2.pathName = "Test2";
        p2.nodes = new List<Vector3> { new Vector3(0f, 3f, 8f), new Vector3(-3f, 4f, 10f) };

        var go = Scenes.Make("Balloon", runner, -3f, 4f, 10f);
        var test = go.AddComponent<Test>();
        test.dor = go.AddComponent<iTweenEvent>();
        test.dor.type = iTweenEvent.TweenType.MoveTo;
        test.dor.SetValue("path", "Test1");
        test.dor.SetValue("islocal", true);
        test.dor.SetValue("time", 5f);
        test.dor.SetValue("oncomplete", "TestThis");
        var horn = Scenes.Make("Horn", go.transform);
        Scenes.Source(horn, "horn");
        test.der = horn.AddComponent<iTweenEvent>();
        test.der.type = iTweenEvent.TweenType.AudioTo;
        test.der.SetValue("volume", 0.5f);
        test.der.SetValue("time", 1f);
    }
}
