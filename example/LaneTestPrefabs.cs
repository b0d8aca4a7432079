// Stands in for the prefab assets of the runner game's "LaneTest" scene: lanes, obstacles, items,
// supporters, the curve, the environment pieces and the five themes that hold them. Each keeps just
// the children, components and inspector values the game's scripts read. Placeholder art only.
using System.Collections.Generic;
using UnityEngine;

public static partial class LaneTestScene
{
    // The hazard kinds an ObstacleTemplate asks for and an Obstacle prefab answers (ObstacleManager's flags).
    enum Kind { Jump, Slide, Wall, Vehicle, Deadly, Cone }

    /// <summary>
    /// Set by LaneTestScene.Build before it calls Prefabs, because ItemPrefab and SupporterPrefab
    /// copy it into every Collectible and CollectibleSpecial they make.
    /// </summary>
    static AudioManager audioManager;
    /// <summary>
    /// Made once at the start of LaneTestScene.Build and handed to every runner and to the
    /// companion as their smoke effect.
    /// </summary>
    static GameObject smokePrefab;

    static GameObject Prefab(GameObject go) => Host.MakePrefab(go);

    /// <summary>
    /// Sets one bit per layer number: layers 8 and 9 give 256 | 512 = 768. A repeated layer changes
    /// nothing, and no layers gives 0.
    /// </summary>
    static LayerMask Mask(params int[] layers)
    {
        int value = 0;
        foreach (int layer in layers) value |= 1 << layer;
        return new LayerMask { value = value };
    }

    // ---- obstacles

    static void Flags(Kind kind, out bool jumpable, out bool slideable, out bool moving, out bool front, out bool deadly)
    {
        // The truth table shared by the Obstacle prefabs and the ObstacleTemplates. Jump is
        // jumpable and front. Slide is slideable and front. Wall is front only. Vehicle is moving
        // and front. Deadly is jumpable and full-body, but not front. Cone is jumpable only.
        jumpable = kind == Kind.Jump || kind == Kind.Deadly || kind == Kind.Cone;
        slideable = kind == Kind.Slide;
        moving = kind == Kind.Vehicle;
        deadly = kind == Kind.Deadly;
        // Front reads the deadly result, so it has to stay after the line that sets it.
        front = !deadly && kind != Kind.Cone;
    }

    /// <summary>
    /// Gives each prefab the same flags as a template of its kind, so the two can be matched. Of
    /// the calls in Prefabs, only the car clears middleLane and only the gate sets onlyAfterBonus.
    /// </summary>
    static GameObject ObstaclePrefab(string name, Kind kind, float height, float length, ObstacleModel model,
        bool middleLane = true, bool onlyAfterBonus = false)
    {
        var go = Scenes.Make(name);
        var obstacle = go.AddComponent<Obstacle>();
        Flags(kind, out obstacle.isJumpable, out obstacle.isSlideable, out obstacle.isMoving,
            out obstacle.isFrontHazard, out obstacle.isFullBodyHazard);
        obstacle.obstacleHeight = height;
        obstacle.obstacleLength = length;
        obstacle.obstacleModel = model;
        obstacle.isMiddleLane = middleLane;
        obstacle.onlyAfterJokowiShowed = onlyAfterBonus;
        // Only the Vehicle kind sets isMoving, so only the bus and the car get an engine source.
        if (obstacle.isMoving) Scenes.Source(go, "engine", true);
        return Prefab(go);
    }

    // ---- lanes: the shared empty lane plus its flags and obstacle templates

    static GameObject Lane(string name, string columns, bool passable, bool isLong = false, bool pit = false,
        params (float z, Kind kind)[] templates)
    {
        var lane = Scenes.Lane(name, isLong);
        lane.isPassable = passable;
        // Each letter switches on one column: "LMR" marks a lane for all three, "M" for the middle
        // only. Contains is case-sensitive.
        lane.isLeftLane = columns.Contains("L");
        lane.isMidLane = columns.Contains("M");
        lane.isRightLane = columns.Contains("R");
        lane.isPit = pit;
        // Relies on Scenes.Lane having made a child with LaneComponent's obstacle-container name;
        // the templates are parented there.
        var obstacles = lane.transform.FindChild(LaneComponent.NAME_CONTAINER_OBSTACLES);
        // Each pair places one template at that lane-local z. For example, (12.5f, Kind.Jump)
        // becomes a jumpable front template 12.5 units in. With no pairs, as for the Pit lane,
        // only the flags are set.
        foreach (var (z, kind) in templates)
        {
            var template = Scenes.Make("Template", obstacles, 0, 0, z).AddComponent<ObstacleTemplate>();
            Flags(kind, out template.isJumpable, out template.isSlideable, out template.isMoving,
                out template.isFrontHazard, out template.isFullBodyHazard);
        }
        return lane.gameObject;
    }

    // The curve: "Lane 1" turns left, "Lane 3" turns right (19 units, LaneComponent's numbers), "Lane 2"
    // runs into a wall; one wide ground box carries the runner round either bend.
    static GameObject CurvePrefab()
    {
        var go = Scenes.Make("Curve");
        // The ground layer is in the runners' bottom-checker mask, so they can stand on the curve.
        go.layer = GameManager.LYR_GROUND;
        // Centred at z 11 with size 44 × 0.1 × 22, the box spans x −22..22 and z 0..22, and its
        // top lies at y 0. That is wide enough for both bends.
        Scenes.Box(go, new Vector3(0, -0.05f, 11), new Vector3(44, 0.1f, 22));
        for (int i = 1; i <= 3; i++)
        {
            // i − 2 puts the lanes at x −1, 0 and 1.
            var laneGo = Scenes.Make("Lane " + i, go.transform, i - 2);
            var lane = laneGo.AddComponent<LaneComponent>();
            // Lane 1 is a passable left curve, lane 3 a passable right curve, and lane 2 is
            // straight and not passable.
            lane.isCurveLane = i != 2;
            lane.isCurveRight = i == 3;
            lane.isPassable = i != 2;
            Scenes.Make(LaneComponent.NAME_CONTAINER_OBSTACLES, laneGo.transform);
            Scenes.Make(LaneComponent.NAME_CONTAINER_VISUAL, laneGo.transform);
        }
        // The dead end's wall: a front hazard the companion can smash like any template.
        var wall = Scenes.Make("Wall", go.transform.FindChild("Lane 2"), 0, 0, 10);
        wall.tag = GameManager.TAG_HAZARD_FRONT;
        // The wall box is 1 × 3 × 1 with its centre at y 1.5, so it stands 0 to 3 high.
        Scenes.Box(wall, new Vector3(0, 1.5f, 0), new Vector3(1, 3, 1));
        var template = wall.AddComponent<ObstacleTemplate>();
        // Only these two flags are set; slideable, moving and full-body keep their defaults.
        template.isJumpable = false;
        template.isFrontHazard = true;
        return Prefab(go);
    }

    // ---- items and supporters

    static GameObject ItemPrefab(string name, float height)
    {
        var go = Scenes.Model(name);
        go.AddComponent<Collectible>().m_audioManager = audioManager;
        go.AddComponent<RotatingObject>();
        go.AddComponent<MagneticItem>();
        go.AddComponent<LaneCurvedObject>();
        // The box centre is raised by height: 1.2 for the jump coin, 0 for the others.
        Scenes.Box(go, new Vector3(0, height, 0), new Vector3(0.6f, 0.6f, 0.6f), true);
        return Prefab(go);
    }

    // The particle comes from optimisParticlePrefab (CollectibleSpecial makes it when the supporter has none).
    static GameObject SupporterPrefab(string name, CollectibleSpecial.CollectibleSpecialGender gender, bool xar, GameObject particle)
    {
        var go = Scenes.Make(name);
        var special = go.AddComponent<CollectibleSpecial>();
        special.m_audioManager = audioManager;
        special.m_audioSourceClap = Scenes.Source(go, "clap");
        special.m_audioSourceSupport = Scenes.Source(go, "support");
        special.m_gender = gender;
        special.optimisParticlePrefab = particle;
        Scenes.Box(go, new Vector3(0, 1, 0), new Vector3(2, 2, 1), true);
        // The clip order fixes the indices below: idle, walk, wave_left, wave_right, show become
        // c[0] to c[4]. Both branches map them the same way.
        var c = Scenes.Animate(go, out Animation animation, "idle", "walk", "wave_left", "wave_right", "show");
        // Exactly one of the two animation components is added, chosen by xar.
        if (xar)
        {
            var anim = go.AddComponent<NPCAnimXar>();
            anim.m_animation = animation;
            anim.m_animIdle = c[0]; anim.m_animWalk = c[1]; anim.m_animWaveLeft = c[2]; anim.m_animWaveRight = c[3]; anim.m_animShow = c[4];
        }
        else
        {
            var anim = go.AddComponent<NPCAnimGeneral>();
            anim.m_animation = animation;
            anim.m_animIdle = c[0]; anim.m_animWalk = c[1]; anim.m_animWaveLeft = c[2]; anim.m_animWaveRight = c[3]; anim.m_animShow = c[4];
        }
        return Prefab(go);
    }

    static GameObject Billboarded(string name)
    {
        var go = Scenes.Make(name);
        go.AddComponent<Billboard>();
        return Prefab(go);
    }

    // ---- the lane generator's prefabs and the five themes

    static void Prefabs(LaneGenerator generator, ThemeManager themes)
    {
        GameObject jump = ObstaclePrefab("Barrier", Kind.Jump, 1, 1, ObstacleModel.STATIC),
            slide = ObstaclePrefab("Banner", Kind.Slide, 2, 1, ObstacleModel.STATIC),
            wall = ObstaclePrefab("Stall", Kind.Wall, 2, 1, ObstacleModel.STATIC),
            bus = ObstaclePrefab("Bus", Kind.Vehicle, 2.5f, 3, ObstacleModel.KOPAJA),
            car = ObstaclePrefab("Car", Kind.Vehicle, 1.5f, 2, ObstacleModel.CAR, false),
            deadly = ObstaclePrefab("Wires", Kind.Deadly, 0.5f, 1, ObstacleModel.STATIC),
            cone = ObstaclePrefab("Cones", Kind.Cone, 0.5f, 1, ObstacleModel.STATIC),
            gate = ObstaclePrefab("Gate", Kind.Slide, 2, 1, ObstacleModel.STATIC, true, true),
            confetti = ObstaclePrefab("Confetti", Kind.Cone, 0.5f, 1, ObstacleModel.NONE);
        // Confetti is left out of the regular obstacles; it only appears as each theme's special
        // obstacle.
        GameObject[] obstacles = { jump, slide, wall, bus, car, deadly, cone, gate };
        generator.tutorialObstacles = new[] { jump, slide, wall };

        // Lanes: empty, passable and unpassable for each column and for all, pit, long.
        var easy = new List<GameObject> { Prefab(Scenes.Lane("Empty").gameObject),
            Prefab(Lane("Jump", "LMR", true, false, false, (12.5f, Kind.Jump))),
            Prefab(Lane("Slide", "LMR", true, false, false, (15.5f, Kind.Slide))),
            Prefab(Lane("Pit", "LMR", false, false, true)) };
        foreach (string column in new[] { "L", "M", "R" })
        {
            easy.Add(Prefab(Lane("Pass " + column, column, true, false, false, (8.5f, Kind.Jump), (20.5f, Kind.Cone))));
            easy.Add(Prefab(Lane("Block " + column, column, false, false, false, (15.5f, Kind.Wall))));
        }
        // Medium copies easy's ten lanes and adds three, and hard copies medium's thirteen and
        // adds two, giving fifteen. Because each is a new list, later additions never change the
        // smaller sets.
        var medium = new List<GameObject>(easy) { Prefab(Lane("Jump Slide", "LMR", true, false, false, (8.5f, Kind.Jump), (20.5f, Kind.Slide))),
            Prefab(Lane("Wires", "LMR", true, false, false, (14.5f, Kind.Deadly))),
            Prefab(Lane("Long", "LMR", true, true, false, (15.5f, Kind.Jump), (45.5f, Kind.Slide))) };
        var hard = new List<GameObject>(medium) { Prefab(Lane("Traffic", "LMR", false, false, false, (20.5f, Kind.Vehicle))),
            Prefab(Lane("Long Block", "LMR", false, true, false, (40.5f, Kind.Wall))) };
        // easy[0] is the plain Empty lane.
        generator.emptyLanePrefabs = easy[0];
        generator.laneComponentEasyPrefabs = easy.ToArray();
        generator.laneComponentMediumPrefabs = medium.ToArray();
        generator.laneComponentPrefabs = hard.ToArray();

        // Tutorial: a jump, two slides, then walls that make the runner go right, then left, each at z 24.5 of
        // the lane, 6.5 units ahead of the runner at the runner's next m_distanceTutorial mark.
        var tutorial = new[] { "JJJ", "SSS", "SSS", "WW-", "--W", "---" };
        generator.tutorialLanesSet = new LaneGenerator.LaneSet[tutorial.Length];
        for (int s = 0; s < tutorial.Length; s++)
        {
            var lanes = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                char k = tutorial[s][i];
                // 'J' is Jump, 'S' is Slide, and any other character is Wall. For '-' the kind is
                // computed but unused.
                var kind = k == 'J' ? Kind.Jump : k == 'S' ? Kind.Slide : Kind.Wall;
                // '-' gives a template-free lane; 'W' gives an unpassable one. So "WW-" leaves
                // only the right column open, and "--W" leaves left and middle open.
                lanes[i] = Prefab(k == '-' ? Scenes.Lane("Tutorial").gameObject : Lane("Tutorial", "LMR", k != 'W', false, false, (24.5f, kind)));
            }
            generator.tutorialLanesSet[s] = new LaneGenerator.LaneSet { lanes = lanes };
        }

        // The same coin prefab is also every theme's collectible.
        var coin = ItemPrefab("Coin", 0);
        generator.collectiblePrefab = coin;
        generator.collectibleJumpPrefab = ItemPrefab("Coin Jump", 1.2f);
        generator.collectibleSlidePrefab = ItemPrefab("Coin Slide", 0);

        // Supporters: the first theme's cheer with NPCAnimXar, the others with NPCAnimGeneral.
        var particle = Prefab(Scenes.Add<ParticleSystem>("Optimis").gameObject);
        var male = CollectibleSpecial.CollectibleSpecialGender.MALE;
        var female = CollectibleSpecial.CollectibleSpecialGender.FEMALE;
        GameObject[] xarNpc = { SupporterPrefab("Supporter Xar M", male, true, particle), SupporterPrefab("Supporter Xar F", female, true, particle) };
        GameObject[] npc = { SupporterPrefab("Supporter M", male, false, particle), SupporterPrefab("Supporter F", female, false, particle) };

        // Environment: buildings (one with a BaligoSpawner), ornaments, road details, ground covers, back scene;
        // the parts EnvironmentComponent and CombineChildren merge have placeholder meshes.
        var baligo = Scenes.Model("Building Billboard");
        // The component is added before Prefab(baligo) below, so the building prefab carries the
        // spawner.
        baligo.AddComponent<BaligoSpawner>().items = new[] { Billboarded("Poster") };
        var building = Prefab(Scenes.Model("Building"));
        // buildings holds both buildings; plain holds only the one without the spawner.
        GameObject[] buildings = { building, Prefab(baligo) }, plain = { building };
        // Trees spawn 3 at a time. Flags spawn 5 at a time, face the player and wait for
        // onlyAfterJokowiShowed.
        var ornaments = new[] { new ThemeSet.OrnamentSet { prefabs = new[] { Billboarded("Tree") }, spawnNum = 3 },
            new ThemeSet.OrnamentSet { prefabs = new[] { Prefab(Scenes.Model("Flag")) }, spawnNum = 5, facePlayer = true, onlyAfterJokowiShowed = true } };
        var back = Scenes.Make("Back Scene");
        back.AddComponent<CombineChildren>();
        // The three skylines sit at x −40, 0 and 40, 150 units back.
        for (int i = 0; i < 3; i++) Scenes.Model("Skyline " + i, back.transform, 40 * (i - 1), 0, 150);
        GameObject backScene = Prefab(back), curve = CurvePrefab(), baseEnv = Prefab(Scenes.Model("Pavement"));
        var road = Prefab(Scenes.Make("Road"));
        GameObject[] details = { Prefab(Scenes.Make("Manhole")) }, pits = { Prefab(Scenes.Make("Hole")) };
        GameObject[] water = { Prefab(Scenes.Make("Water")) }, waterStart = { Prefab(Scenes.Make("Water Start")) }, waterEnd = { Prefab(Scenes.Make("Water End")) };
        // One special set with a parade lane per column, its cone at 10.5, 15.5 or 20.5.
        var specialLanes = new[] { new LaneGenerator.LaneSet { lanes = new[] {
            Prefab(Lane("Parade L", "L", true, false, false, (10.5f, Kind.Cone))),
            Prefab(Lane("Parade M", "M", true, false, false, (15.5f, Kind.Cone))),
            Prefab(Lane("Parade R", "R", true, false, false, (20.5f, Kind.Cone))) } } };

        themes.themes = new ThemeSet[5];
        for (int i = 0; i < 5; i++)
        {
            var t = themes.themes[i] = Scenes.Make("Theme " + i, themes.transform).AddComponent<ThemeSet>();
            // Themes 0 and 1 get the parade; the others get an empty array rather than null.
            t.specialLanes = i < 2 ? specialLanes : new LaneGenerator.LaneSet[0];
            t.specialObstacles = new[] { confetti };
            t.specialAmbient = Scenes.Sound("parade " + i);
            // All five themes hold the same array instances, so editing one theme's array edits
            // every theme's.
            t.obstacles = obstacles;
            t.collectible = coin;
            t.road = road;
            t.pits = pits;
            t.laneCurve = curve;
            t.baseEnvironment = baseEnv;
            t.sideWalkOrnaments = ornaments;
            t.environtmentParts = buildings;
            t.environtmentStarts = t.environtmentEnds = t.environtmentPartsFlipped = plain;
            t.environtmentStartsFlipped = t.environtmentEndsFlipped = plain;
            t.backScenePrefab = backScene;
            t.roadDetails = details;
            // Only theme 2 floods. It turns pits off and gets the water ground covers; every other
            // theme gets empty cover arrays.
            t.isFlood = i == 2;
            t.enablePit = i != 2;
            t.groundCoverStarts = t.isFlood ? waterStart : new GameObject[0];
            t.groundCoverParts = t.isFlood ? water : new GameObject[0];
            t.groundCoverEnds = t.isFlood ? waterEnd : new GameObject[0];
            // Theme 0's supporters use NPCAnimXar; the rest use NPCAnimGeneral.
            t.npc = i == 0 ? xarNpc : npc;
        }
    }
}
