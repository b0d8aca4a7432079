// Stands in for the gameplay half of the runner game's "LaneTest" scene (the menu and the run) as the
// editor built it: the managers, the lane generator and its three starting lanes, the environment,
// both runners, the companion and cameo, the collector and the camera rig, with the inspector's
// values. The UI half is LaneTestUI's. Objects are created in the order their Starts must run.
using UnityEngine;

public static partial class LaneTestScene
{
    public static void Build()
    {
        smokePrefab = Prefab(Scenes.Add<ParticleSystem>("Smoke").gameObject);

        // GameManager with AudioManager and the sounds it plays (music first: iTween.AudioTo fades it).
        var gmGo = Scenes.Make("GameManager");
        var gm = gmGo.AddComponent<GameManager>();
        audioManager = gmGo.AddComponent<AudioManager>();
        audioManager.m_audioSourceBGM = Scenes.Source(gmGo, "bgm", true);
        audioManager.m_audioSourceGo = Scenes.Source(gmGo, "go");
        audioManager.m_audioSourceAmbient = Scenes.Source(gmGo, "ambient", true);
        audioManager.m_audioSourceAmbientLanlaViaW = Scenes.Source(gmGo, "ambient companion", true);
        audioManager.m_audioClipsCollectible = Scenes.Sounds("coin", 5);
        audioManager.m_audioClipsWoWMale = Scenes.Sounds("wow male", 2);
        audioManager.m_audioClipsGoMale = Scenes.Sounds("go male", 2);
        audioManager.m_audioClipsWoWFemale = Scenes.Sounds("wow female", 2);
        audioManager.m_audioClipsGoFemale = Scenes.Sounds("go female", 2);

        var themes = Scenes.Add<ThemeManager>("ThemeManager");
        Scenes.Add<ObstacleManager>("ObstacleManager").gameObject.AddComponent<ObstacleGenerator>();
        var environment = Scenes.Add<EnvironmentGenerator>("EnvironmentGenerator");

        // The lane generator and its starting lanes (left, middle, right, one track width apart).
        var generator = Scenes.Add<LaneGenerator>("LaneGenerator");
        generator.environmentGenerator = environment;
        generator.collectibleHitLayer = Mask(GameManager.LYR_GROUND);
        generator.generateTurnChance = 10; // percent per generated row once running
        generator.nextLanes = new LaneComponent[3];
        generator.currentLanes = Scenes.StartLanes(generator.transform, "Start Lane");
        Prefabs(generator, themes);

        var curveManager = Scenes.Add<LaneCurveManager>("LaneCurveManager");
        curveManager.curveMaterials = new[] { Scenes.Curved };
        curveManager.enabled = false; // AvatarSelect turns it on when the run starts

        // Camera rig: Follower carries the main camera (CameraLook and its four tweens), which holds
        // the supporters' holders; CameraTargetLook is the point it looks at.
        var center = Scenes.Make("Center Camera", null, 0, 0, 0.75f);
        var follower = Scenes.Add<Follower>("Camera Rig");
        follower.m_targetPrimary = center.transform;
        var cameraGo = Scenes.MainCamera(follower.transform).gameObject;
        var look = cameraGo.AddComponent<CameraLook>();
        follower.m_camLookScript = look;
        // CameraLook reads them in this order: back to front, front to back, front to front right, front right to back.
        Tween(cameraGo, new Vector3(0, -1.5f, 6), true, 1.5f, "OnCompleteBackToFront", true);
        Tween(cameraGo, Vector3.zero, true, 1f);
        Tween(cameraGo, new Vector3(2f, -1f, 4), true, 1f, null, true);
        Tween(cameraGo, Vector3.zero, true, 1.5f);
        Scenes.Make("HolderLeft", cameraGo.transform, -1.5f, -1.2f, 3);
        Scenes.Make("HolderRight", cameraGo.transform, 1.5f, -1.2f, 3);
        var target = Scenes.Add<CameraTargetLook>("Camera Target");
        target.m_targetPrimary = center.transform;
        look.m_camTargetLookScript = target;

        // The back scene follows the camera rig round the turns.
        var copy = Scenes.Add<BackSceneGenerator>("Back Scene Generator").gameObject.AddComponent<CopyCat>();
        copy.target = follower.transform;
        copy.rotationX = copy.rotationZ = copy.scale = false;

        // The glow behind the chosen runner on the menu.
        var shineGo = Scenes.Make("Shine", null, 0, 1, 0.5f);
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
        var collectorGo = Scenes.Make("Collector");
        collectorGo.tag = GameManager.TAG_COLLECTOR;
        collectorGo.AddComponent<Rigidbody>().useGravity = false;
        var collectorBox = Scenes.Box(collectorGo, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true);
        var collector = collectorGo.AddComponent<Collector>();
        collector.m_centerOnNormal = collector.m_centerOnSpecial = collectorBox.center;
        collector.m_sizeOnNormal = collectorBox.size;
        collector.m_sizeOnSpecial = new Vector3(5, 2, 3);

        LaneTestUI.Build(curveManager, male, female, cameos[0], cameos[1]);
    }

    // An iTweenEvent that moves its object (iTween's default ease, easeOutExpo, as the inspector kept).
    static iTweenEvent Tween(GameObject go, Vector3 position, bool local, float time,
        string oncomplete = null, bool ignoreTimeScale = false)
    {
        var tween = go.AddComponent<iTweenEvent>();
        tween.type = iTweenEvent.TweenType.MoveTo;
        tween.SetValue("position", position);
        tween.SetValue("islocal", local);
        tween.SetValue("time", time);
        if (oncomplete != null) tween.SetValue("oncomplete", oncomplete);
        if (ignoreTimeScale) tween.SetValue("ignoretimescale", true);
        return tween;
    }

    static Avatar Runner(string name, Avatar.AvatarGender gender, float x, float z, LaneGenerator generator,
        ThemeManager themes, LaneCurveManager curveManager, Shine shine, GameObject center)
    {
        var go = Scenes.Make(name, null, x, 0, z);
        var avatar = go.AddComponent<Avatar>();
        var select = go.AddComponent<AvatarSelect>();
        go.AddComponent<CameoAvatar>();
        go.AddComponent<InputSwipeDetector>();
        go.AddComponent<MeshCollections>().skins = Scenes.Skins(name, 5);
        var capsule = go.GetComponent<CapsuleCollider>(); // added with Avatar (RequireComponent)
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.3f;
        go.AddComponent<Rigidbody>();

        // AvatarSelect reads its two tweens first (front to back, back to front); then the vehicle death's.
        Tween(go, new Vector3(gender == Avatar.AvatarGender.MALE ? 1 : -1, 0, 0.5f), false, 0.5f);
        Tween(go, new Vector3(0, 0, 1), false, 0.5f);
        avatar.m_itweenBumpedToCamera = Tween(go, new Vector3(0, 0, 0.6f), true, 0.4f, "OnBumpedToCameraComplete");
        avatar.m_itweenDropFromCamera = Tween(go, new Vector3(0, -4, 0.6f), true, 1.5f);

        var c = Scenes.Animate(go, out avatar.m_animation, "run", "strafe_left", "strafe_right", "slide", "jump_up",
            "jump_down", "die", "die_bumped", "idle_stand", "idle_stretching", "run_waving_left", "run_waving_right");
        avatar.m_animRun = c[0]; avatar.m_animStrafeLeft = c[1]; avatar.m_animStrafeRight = c[2]; avatar.m_animSlide = c[3];
        avatar.m_animJumpUp = c[4]; avatar.m_animJumpDown = c[5]; avatar.m_animDied = c[6]; avatar.m_animDiedBumped = c[7];
        avatar.m_animIdleStand = c[8]; avatar.m_animIdleStretching = c[9];
        avatar.m_animRunWavingLeft = c[10]; avatar.m_animRunWavingRight = c[11];

        avatar.m_audioSourceJump = Scenes.Source(go, "jump");
        avatar.m_audioSourceSlide = Scenes.Source(go, "slide");
        avatar.m_audioSourceStrafeLeft = Scenes.Source(go, "strafe left");
        avatar.m_audioSourceStrafeRight = Scenes.Source(go, "strafe right");
        avatar.m_audioSourceDieBump = Scenes.Source(go, "bump");
        avatar.m_audioSourceDieBumpVehicle = Scenes.Source(go, "bump vehicle");
        avatar.m_audioSourceDieBumpBounce = Scenes.Source(go, "bump bounce");
        avatar.m_audioSourceRunFootRight = Scenes.Source(go, "foot right");
        avatar.m_audioSourceRunFootLeft = Scenes.Source(go, "foot left");
        avatar.m_audioSourceFallToPit = Scenes.Source(go, "fall");
        avatar.m_audioSourceScream = Scenes.Source(go, "scream");
        avatar.m_audioSourceAkuRaPoPo = Scenes.Source(go, "cry");
        avatar.m_audioClipRunFootLeftNormal = avatar.m_audioSourceRunFootLeft.clip;
        avatar.m_audioClipRunFootRightNormal = avatar.m_audioSourceRunFootRight.clip;
        avatar.m_audioClipRunFootLeftFlood = Scenes.Sound("splash left");
        avatar.m_audioClipRunFootRightFlood = Scenes.Sound("splash right");

        avatar.m_renderer = Scenes.Add<SkinnedMeshRenderer>("Body", go.transform);
        avatar.m_checkerBottom = Scenes.Make("Checker Bottom", go.transform, 0, 0.1f).transform;
        avatar.m_maskBottom = Mask(GameManager.LYR_GROUND, GameManager.LYR_OBSTACLE);
        avatar.m_checkerTop = Scenes.Make("Checker Top", go.transform, 0, 0.5f).transform;
        avatar.m_maskTop = Mask(GameManager.LYR_OBSTACLE);
        avatar.m_vfxSmoke = smokePrefab;
        avatar.m_vfxSplashWater = Scenes.Add<ParticleSystem>("Splash", go.transform).gameObject;
        avatar.m_particleOptimis = Scenes.Add<ParticleSystem>("Optimis", go.transform);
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
        var go = Scenes.Make("Companion");
        var companion = go.AddComponent<LanlaViaW>();
        go.AddComponent<MeshCollections>().skins = Scenes.Skins("Companion", 2);
        go.AddComponent<InputSwipeDetector>();
        Scenes.Box(go, new Vector3(0, 0.75f, 0), companion.m_boxCollSizeOnStart, true);
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.3f;
        go.AddComponent<Rigidbody>();
        Scenes.Add<SkinnedMeshRenderer>("Body", go.transform);
        var c = Scenes.Animate(go, out companion.m_animation, "run", "run_look_left", "run_look_right", "run_waving",
            "strafe_left", "strafe_right", "slide", "jump_up", "jump_down");
        companion.m_animRun = c[0]; companion.m_animRunLookLeft = c[1]; companion.m_animRunLookRight = c[2];
        companion.m_animRunWaving = c[3]; companion.m_animStrafeLeft = c[4]; companion.m_animStrafeRight = c[5];
        companion.m_animSlide = c[6]; companion.m_animJumpUp = c[7]; companion.m_animJumpDown = c[8];
        companion.m_audioSourceFanfare = Scenes.Source(go, "fanfare");
        companion.m_vfxSmoke = smokePrefab;
        companion.m_vfxFallingLeaves = Scenes.Add<ParticleSystem>("Falling Leaves", go.transform).gameObject;
        return Prefab(go);
    }
}
