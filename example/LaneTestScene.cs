// Stands in for the gameplay half of the runner game's "LaneTest" scene (the menu and the run) as the
// editor built it: the managers, the lane generator and its three starting lanes, the environment,
// both runners, the companion and cameo, the collector and the camera rig, with the inspector's
// values. The UI half is LaneTestUI's. Objects are created in the order their Starts must run.
using UnityEngine;

public static partial class LaneTestScene
{
    public static void Build()
    {
        roadMaterial = new Material { name = "Road" };
        propMaterial = new Material { name = "Prop" };
        smokePrefab = Prefab(Make("Smoke"));
        smokePrefab.AddComponent<ParticleSystem>();

        // GameManager with AudioManager and the sounds it plays (music first: iTween.AudioTo fades it).
        var gmGo = Make("GameManager");
        var gm = gmGo.AddComponent<GameManager>();
        audioManager = gmGo.AddComponent<AudioManager>();
        audioManager.m_audioSourceBGM = Source(gmGo, "bgm", true);
        audioManager.m_audioSourceGo = Source(gmGo, "go");
        audioManager.m_audioSourceAmbient = Source(gmGo, "ambient", true);
        audioManager.m_audioSourceAmbientLanlaViaW = Source(gmGo, "ambient companion", true);
        audioManager.m_audioClipsCollectible = Sounds("coin", 5);
        audioManager.m_audioClipsWoWMale = Sounds("wow male", 2);
        audioManager.m_audioClipsGoMale = Sounds("go male", 2);
        audioManager.m_audioClipsWoWFemale = Sounds("wow female", 2);
        audioManager.m_audioClipsGoFemale = Sounds("go female", 2);

        var themes = Make("ThemeManager").AddComponent<ThemeManager>();
        var obstacleManager = Make("ObstacleManager");
        obstacleManager.AddComponent<ObstacleManager>();
        obstacleManager.AddComponent<ObstacleGenerator>();
        var environment = Make("EnvironmentGenerator").AddComponent<EnvironmentGenerator>();

        // The lane generator and its starting lanes (left, middle, right, one track width apart).
        var generator = Make("LaneGenerator").AddComponent<LaneGenerator>();
        generator.environmentGenerator = environment;
        generator.collectibleHitLayer = Mask(LayerGround);
        generator.generateTurnChance = 10; // percent per generated row once running
        generator.nextLanes = new LaneComponent[3];
        generator.currentLanes = new LaneComponent[3];
        for (int i = 0; i < 3; i++)
        {
            var lane = Lane("Start Lane " + i, "LMR", true);
            lane.transform.parent = generator.transform;
            lane.transform.localPosition = new Vector3((i - 1) * GameConfig.trackWidth, 0, 0);
            generator.currentLanes[i] = lane.GetComponent<LaneComponent>();
        }
        Prefabs(generator, themes);

        var curveManager = Make("LaneCurveManager").AddComponent<LaneCurveManager>();
        curveManager.curveMaterials = new[] { roadMaterial, propMaterial };
        curveManager.enabled = false; // AvatarSelect turns it on when the run starts

        // Camera rig: Follower carries the main camera (CameraLook and its four tweens), which holds
        // the supporters' holders; CameraTargetLook is the point it looks at.
        var center = Make("Center Camera", null, 0, 0, 0.75f);
        var follower = Make("Camera Rig").AddComponent<Follower>();
        follower.m_targetPrimary = center.transform;
        var cameraGo = Make("Main Camera", follower.transform);
        cameraGo.tag = "MainCamera";
        cameraGo.AddComponent<Camera>();
        var look = cameraGo.AddComponent<CameraLook>();
        follower.m_camLookScript = look;
        Tween(cameraGo, "BackToFront", new Vector3(0, -1.5f, 6), true, 1.5f, "OnCompleteBackToFront", true);
        Tween(cameraGo, "FrontToBack", Vector3.zero, true, 1f);
        Tween(cameraGo, "FrontToFrontRight", new Vector3(2f, -1f, 4), true, 1f, null, true);
        Tween(cameraGo, "FrontRightToBack", Vector3.zero, true, 1.5f);
        look.m_frontPath = cameraGo.AddComponent<iTweenPath>();
        look.m_frontPath.pathName = "CameraFront";
        look.m_frontPath.nodes.AddRange(new[] { new Vector3(0, -1, 3), new Vector3(0, -1.5f, 6) });
        Make("HolderLeft", cameraGo.transform, -1.5f, -1.2f, 3);
        Make("HolderRight", cameraGo.transform, 1.5f, -1.2f, 3);
        var target = Make("Camera Target").AddComponent<CameraTargetLook>();
        target.m_followerScript = follower;
        target.m_targetPrimary = center.transform;
        look.m_camTargetLookScript = target;

        // The back scene follows the camera rig round the turns.
        var back = Make("Back Scene Generator");
        back.AddComponent<BackSceneGenerator>();
        var copy = back.AddComponent<CopyCat>();
        copy.target = follower.transform;
        copy.rotationX = copy.rotationZ = copy.scale = false;

        // The glow behind the chosen runner on the menu.
        var shineGo = Make("Shine", null, 0, 1, 0.5f);
        var shine = shineGo.AddComponent<Shine>();
        shine.m_spriteRenderer = shineGo.AddComponent<SpriteRenderer>();

        // Both runners on the menu (the last one played in front, AvatarSelect.Start places them),
        // and the same runners as prefabs for the cameo.
        var male = Runner("Runner Male", Avatar.AvatarGender.MALE, -1, 0.5f, generator, themes, curveManager, shine, center);
        var female = Runner("Runner Female", Avatar.AvatarGender.FEMALE, 1, 0.5f, generator, themes, curveManager, shine, center);
        male.GetComponent<AvatarSelect>().m_otherAvatarSelectScript = female.GetComponent<AvatarSelect>();
        female.GetComponent<AvatarSelect>().m_otherAvatarSelectScript = male.GetComponent<AvatarSelect>();
        var cameos = new[] {
            Runner("Cameo Male", Avatar.AvatarGender.MALE, 0, 0, generator, themes, curveManager, shine, center),
            Runner("Cameo Female", Avatar.AvatarGender.FEMALE, 0, 0, generator, themes, curveManager, shine, center) };
        gm.avatarMale = Prefab(cameos[0].gameObject);
        gm.avatarFemale = Prefab(cameos[1].gameObject);
        gm.lanlaViaW = Companion();

        // The collector: a trigger box that follows the runner (wide on the menu and in bonus mode).
        var collectorGo = Make("Collector");
        collectorGo.tag = GameManager.TAG_COLLECTOR;
        collectorGo.layer = LayerRunner;
        collectorGo.AddComponent<Rigidbody>().useGravity = false;
        var collectorBox = Box(collectorGo, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true);
        var collector = collectorGo.AddComponent<Collector>();
        collector.m_centerOnNormal = collector.m_centerOnSpecial = collectorBox.center;
        collector.m_sizeOnNormal = collectorBox.size;
        collector.m_sizeOnSpecial = new Vector3(5, 2, 3);

        LaneTestUI.Build();
        foreach (var runner in new[] { male, female, cameos[0], cameos[1] })
        {
            runner.m_uiTutorialScript = LaneTestUI.Tutorials;
            runner.m_uiSWindowCrack = LaneTestUI.WindowCrack;
        }
    }

    static iTweenEvent Tween(GameObject go, string name, Vector3 position, bool local, float time,
        string oncomplete = null, bool ignoreTimeScale = false)
    {
        var tween = go.AddComponent<iTweenEvent>();
        tween.tweenName = name;
        tween.type = iTweenEvent.TweenType.MoveTo;
        tween.SetValue("position", position);
        tween.SetValue("islocal", local);
        tween.SetValue("time", time);
        tween.SetValue("easetype", iTween.EaseType.easeOutExpo);
        if (oncomplete != null) tween.SetValue("oncomplete", oncomplete);
        if (ignoreTimeScale) tween.SetValue("ignoretimescale", true);
        return tween;
    }

    static Avatar Runner(string name, Avatar.AvatarGender gender, float x, float z, LaneGenerator generator,
        ThemeManager themes, LaneCurveManager curveManager, Shine shine, GameObject center)
    {
        var go = Make(name, null, x, 0, z);
        go.layer = LayerRunner;
        var avatar = go.AddComponent<Avatar>();
        var select = go.AddComponent<AvatarSelect>();
        go.AddComponent<CameoAvatar>();
        go.AddComponent<InputSwipeDetector>();
        go.AddComponent<MeshCollections>().skins = Skins(name, 5);
        var capsule = go.GetComponent<CapsuleCollider>(); // added with Avatar (RequireComponent)
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.3f;
        go.AddComponent<Rigidbody>();

        // AvatarSelect reads its two tweens first (front to back, back to front); then the vehicle death's.
        float back = gender == Avatar.AvatarGender.MALE ? -1 : 1;
        Tween(go, "FrontToBack", new Vector3(back, 0, 0.5f), false, 0.5f);
        Tween(go, "BackToFront", new Vector3(0, 0, 1), false, 0.5f);
        avatar.m_itweenBumpedToCamera = Tween(go, "BumpedToCamera", new Vector3(0, 0, 0.6f), true, 0.4f, "OnBumpedToCameraComplete");
        avatar.m_itweenDropFromCamera = Tween(go, "DropFromCamera", new Vector3(0, -4, 0.6f), true, 1.5f);

        var c = Animate(go, out avatar.m_animation, "run", "strafe_left", "strafe_right", "slide", "jump_up",
            "jump_down", "die", "die_bumped", "idle_stand", "idle_stretching", "run_waving_left", "run_waving_right");
        avatar.m_animRun = c[0]; avatar.m_animStrafeLeft = c[1]; avatar.m_animStrafeRight = c[2]; avatar.m_animSlide = c[3];
        avatar.m_animJumpUp = c[4]; avatar.m_animJumpDown = c[5]; avatar.m_animDied = c[6]; avatar.m_animDiedBumped = c[7];
        avatar.m_animIdleStand = c[8]; avatar.m_animIdleStretching = c[9];
        avatar.m_animRunWavingLeft = c[10]; avatar.m_animRunWavingRight = c[11];

        avatar.m_audioSourceJump = Source(go, "jump");
        avatar.m_audioSourceSlide = Source(go, "slide");
        avatar.m_audioSourceStrafeLeft = Source(go, "strafe left");
        avatar.m_audioSourceStrafeRight = Source(go, "strafe right");
        avatar.m_audioSourceDieBump = Source(go, "bump");
        avatar.m_audioSourceDieBumpVehicle = Source(go, "bump vehicle");
        avatar.m_audioSourceDieBumpBounce = Source(go, "bump bounce");
        avatar.m_audioSourceRunFootRight = Source(go, "foot right");
        avatar.m_audioSourceRunFootLeft = Source(go, "foot left");
        avatar.m_audioSourceFallToPit = Source(go, "fall");
        avatar.m_audioSourceScream = Source(go, "scream");
        avatar.m_audioSourceAkuRaPoPo = Source(go, "cry");
        avatar.m_audioClipRunFootLeftNormal = avatar.m_audioSourceRunFootLeft.clip;
        avatar.m_audioClipRunFootRightNormal = avatar.m_audioSourceRunFootRight.clip;
        avatar.m_audioClipRunFootLeftFlood = Scenes.Sound("splash left");
        avatar.m_audioClipRunFootRightFlood = Scenes.Sound("splash right");

        var body = Make("Body", go.transform);
        avatar.m_renderer = body.AddComponent<SkinnedMeshRenderer>();
        avatar.m_renderer.material = propMaterial;
        avatar.m_checkerBottom = Make("Checker Bottom", go.transform, 0, 0.1f).transform;
        avatar.m_maskBottom = Mask(LayerGround, LayerObstacle);
        avatar.m_checkerTop = Make("Checker Top", go.transform, 0, 0.5f).transform;
        avatar.m_maskTop = Mask(LayerObstacle);
        avatar.m_vfxSmoke = smokePrefab;
        avatar.m_vfxSplashWater = Particles("Splash", go.transform).gameObject;
        avatar.m_particleOptimis = Particles("Optimis", go.transform, 1);
        avatar.m_laneCurveManager = curveManager;
        avatar.m_themeManager = themes;
        avatar.m_currLane = generator.currentLanes[1];
        avatar.m_gender = gender;

        select.m_laneGenerator = generator;
        select.m_shineScript = shine;
        select.m_centerCamera = center;
        return avatar;
    }

    // The companion of bonus mode: a long trigger box that smashes obstacles, a body that stands on the lanes.
    static GameObject Companion()
    {
        var go = Make("Companion");
        go.layer = LayerRunner;
        var companion = go.AddComponent<LanlaViaW>();
        go.AddComponent<MeshCollections>().skins = Skins("Companion", 2);
        go.AddComponent<InputSwipeDetector>();
        Box(go, new Vector3(0, 0.75f, 0), companion.m_boxCollSizeOnStart, true);
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.3f;
        go.AddComponent<Rigidbody>();
        Make("Body", go.transform).AddComponent<SkinnedMeshRenderer>().material = propMaterial;
        var c = Animate(go, out companion.m_animation, "run", "run_look_left", "run_look_right", "run_waving",
            "strafe_left", "strafe_right", "slide", "jump_up", "jump_down");
        companion.m_animRun = c[0]; companion.m_animRunLookLeft = c[1]; companion.m_animRunLookRight = c[2];
        companion.m_animRunWaving = c[3]; companion.m_animStrafeLeft = c[4]; companion.m_animStrafeRight = c[5];
        companion.m_animSlide = c[6]; companion.m_animJumpUp = c[7]; companion.m_animJumpDown = c[8];
        companion.m_audioSourceFanfare = Source(go, "fanfare");
        companion.m_vfxSmoke = smokePrefab;
        companion.m_vfxFallingLeaves = Particles("Falling Leaves", go.transform, 3).gameObject;
        return Prefab(go);
    }
}
