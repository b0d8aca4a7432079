// The rules of the run (bars, speed, lanes, the runner) and of the result screen, checked in the
// example's scenes; each fault mended in the game's code has a test here that fails on the old code.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Grid = CollectibleComponent.CollectibleGridType;

public class RunRuleTests : GameTest
{
    static void Menu(bool tutorial = false)
    {
        PlayerPrefs.SetInt(GameManager.KEY_IS_TUTORIAL, tutorial ? 1 : 0);
        Load("LaneTest");
        Run("wait 4");
    }

    [Fact]
    public void MultiplierRisesEvery8BarPointsAndFreezesAtTheMaximum()
    {
        Menu();
        foreach (var (bar, multiplier) in new[] { (7u, 1u), (8u, 2u), (16u, 3u), (784u, 99u) })
        {
            GameManager.BarMultiplier = bar;
            Assert.Equal(multiplier, GameManager.multiplier);
        }
        GameManager.BarMultiplier = 800; // at x99 further writes are ignored
        Assert.Equal(784u, GameManager.BarMultiplier);
        Assert.Equal(99u, GameManager.multiplier);
    }

    [Fact]
    public void MultiplierBarShowsTheShareOfEachEightAndClearsWhenFull()
    {
        Menu();
        UIIngameManager hud = UIIngameManager.Instance;
        GameManager.BarMultiplier = 12;
        Run("wait 1");
        Assert.Equal(0.5f, hud.barMultiplier.fillAmount, 3);
        Assert.Equal("x2", hud.labelMultiplier.text);
        GameManager.BarMultiplier = 16;
        Run("wait 1");
        Assert.Equal(0f, hud.barMultiplier.fillAmount);
        Assert.Equal("x3", hud.labelMultiplier.text);
    }

    [Fact]
    public void AspirationBarFillsEasedAndIsFullAtTheLimitOutsideTurns()
    {
        Menu();
        GameManager.BarAspiration = 100;
        Assert.Equal(0.75f, UIIngameManager.Instance.barAspiration.value, 3);
        GameManager.BarAspiration = 199;
        Assert.False(GameManager.IsFullBar());
        GameManager.BarAspiration = 200;
        Assert.True(GameManager.IsFullBar());
        GameManager.isWaitingForTurn = true;
        Assert.False(GameManager.IsFullBar());
        GameManager.PercentageTimeShowJ = 0.25f;
        Assert.Equal(150u, GameManager.BarAspiration);
    }

    [Fact]
    public void EachFinishedBonusRaisesTheBarLimitBy50UpTo450()
    {
        StartRun();
        foreach (var (before, after) in new[] { (200u, 250u), (400u, 450u), (450u, 450u) })
        {
            GameConfig.barAspirationLimit = before;
            GameManager.IsLanlaViaWActive = true;
            GameManager.IsLanlaViaWActive = false;
            Assert.Equal(after, GameConfig.barAspirationLimit);
        }
    }

    // The speed-up stops once timeScale reaches speedIncreaseMax.
    [Fact]
    public void SpeedUpStopsAtSpeedIncreaseMax()
    {
        Menu();
        GameConfig.speedIncrease = 0.1f;
        GameConfig.speedIncreaseTime = 0.5f;
        GameConfig.speedIncreaseMax = 1.25f;
        GameManager.isStartCountTime = true;
        Run("wait 6");
        Assert.Equal(1.3f, Time.timeScale, 3); // 1.2 < 1.25 takes one more step, then no more
    }

    [Fact]
    public void EveryGeneratedRowHasAPassableColumnAndNoPitWhereTheThemeForbidsIt()
    {
        Menu();
        LaneGenerator generator = LaneGenerator.Instance;
        generator.Invoke("SetDifficultyHard", 0); // the long lanes and traffic too
        Host.Frame();
        generator.unPassableChance = 100;
        ThemeManager.instance.activeTheme.enablePit = false;
        int blocked = 0;
        for (int row = 0; row < 40; row++)
        {
            generator.GenerateLanes(true, false, false);
            Assert.Contains(generator.currentLanes, lane => lane.isPassable);
            Assert.DoesNotContain(generator.currentLanes, lane => lane.isPit);
            blocked += generator.currentLanes.Count(lane => !lane.isPassable);
        }
        Assert.True(blocked > 40);
    }

    // Play schedules medium after easyTimeSpan and hard after easyTimeSpan + mediumTimeSpan of
    // scaled time (read at Play, so shortened here as in the inspector); each switch changes the set the
    // lanes are then drawn from (medium adds three lanes, hard two more).
    [Fact]
    public void DifficultyTurnsMediumThenHardOnTimeAndLaterLanesUseTheNewSet()
    {
        Menu();
        LaneGenerator generator = LaneGenerator.Instance;
        generator.easyTimeSpan = 4;
        generator.mediumTimeSpan = 3;
        GameManager.IsLanlaViaWActive = true; // nothing kills and no turns on the way
        Run("click ButtonPlay");
        float start = Time.time;
        bool InSet(string lane) => generator.passableLanePrefabs.Concat(generator.unPassableLanePrefabs).Any(set => set.Any(p => p.name == lane));
        bool Spawned(string lane) => Host.FindAll<LaneComponent>().Any(l => l.name.EndsWith(" - " + lane));
        foreach (var (at, lanes) in new[] { (4f, new[] { "Jump Slide", "Wires", "Long" }), (7f, new[] { "Traffic", "Long Block" }) })
        {
            Assert.True(RunUntil(() => Time.time >= start + at - 0.05f));
            Assert.DoesNotContain(lanes, lane => InSet(lane) || Spawned(lane));
            Host.RunFrames(4);
            Assert.True(lanes.All(InSet));
            Assert.True(RunUntil(() => lanes.Any(Spawned)));
        }
    }

    // Only the click that starts the run schedules the switches and sends the
    // "Play:" events; not one the ready check refuses, nor the other runner's script again.
    [Fact]
    public void OnlyTheClickThatStartsTheRunSchedulesDifficultyAndSendsPlayEvents()
    {
        Menu();
        LaneGenerator.Instance.easyTimeSpan = 1;
        string refused = Capture(() => Run("click ButtonRight\nclick ButtonPlay\nwait 1.5"));
        Assert.False(GameManager.isStartCountTime);
        Assert.DoesNotContain("Difficulty set to medium", refused);
        string started = Capture(() => Run("wait 3\nclick ButtonPlay\nwait 1.5"));
        Assert.True(GameManager.isStartCountTime);
        Assert.Single(Regex.Matches(started, "Difficulty set to medium"));
        string ga = Capture(GA_Queue.ForceSubmit);
        Assert.Single(Regex.Matches(ga, "event_id=\"Play:Gender:Female\""));
        Assert.Single(Regex.Matches(ga, "event_id=\"Play:Theme Index:0\""));
    }

    // The far half of a split long lane is linked to its row's segment only as an
    // extension; a bonus barricade on it still puts its ten supporters in that segment.
    [Fact]
    public void BarricadeOnASplitLanesFarHalfStandsInItsSegment()
    {
        StartRun();
        LaneGenerator generator = LaneGenerator.Instance;
        GameObject[] longLane = { generator.laneComponentMediumPrefabs.First(p => p.name == "Long") };
        generator.passableLanePrefabs = new[] { longLane, longLane, longLane };
        generator.GenerateLanes(true, false, true);
        generator.GenerateLanes(true, false, true);
        LaneComponent far = generator.currentLanes[1];
        Assert.Null(far.environmentLink);
        generator.isSpecialTagging = true;
        GameManager.BarAspiration = GameConfig.barAspirationLimit;
        Assert.True(RunUntil(() => far.environmentExtLink.GetComponentsInChildren<CollectibleSpecial>().Length == 10, 10));
    }

    // On an unpassable lane the coin path leaving it reads each grid's own type.
    // Here grid 0 has no room and the rest takes jump items (always placed in a special stretch).
    [Fact]
    public void CoinPathOffAnUnpassableLaneUsesEachGridsType()
    {
        Menu();
        LaneGenerator generator = LaneGenerator.Instance;
        generator.isSpecialLane = true;
        bool placed = false;
        for (int attempt = 0; attempt < 8 && !placed; attempt++)
        {
            LaneComponent blocked = generator.currentLanes[1];
            blocked.isPassable = false;
            Grid[] types = blocked.collectibleComponent.gridTypes;
            for (int i = 0; i < types.Length; i++) types[i] = i == 0 ? Grid.NOT_AVAILABLE : Grid.JUMPABLE;
            generator.collectibleLane = blocked;
            generator.collectibleGrid = 0;
            generator.GenerateLanes(false, true, false);
            Run("wait 2");
            Transform items = blocked.collectiblesContainer.transform;
            Assert.DoesNotContain(Host.Objects(), go => go.transform.parent == items && go.transform.localPosition.z < 1);
            placed = Host.Objects().Any(go => go.transform.parent == items && go.name == "Item Jump");
        }
        Assert.True(placed);
    }

    // The box appears beside the running (or strafing) runner; the next physics step reports the
    // hit. Within 30 degrees of ahead kills; a side hit kills a runner that is not strafing (the
    // bounce of a strafing one is in FeatureTests); a contact under 20% of the body's height is
    // ignored; a deadly obstacle kills from any side, strafing or not.
    [Theory]
    [InlineData("Front Obstacle", "ahead", "", "dead")]
    [InlineData("Front Obstacle", "right", "", "dead")]
    [InlineData("Front Obstacle", "low", "", "running")]
    [InlineData("Deadly Obstacle", "right", "Right", "dead")]
    public void HitAngleDecidesBetweenDeathAndBounce(string tag, string side, string strafe, string outcome)
    {
        Avatar runner = StartRun();
        LaneComponent lane = runner.m_currLane;
        if (strafe != "") Run("key " + strafe);
        Vector3 p = runner.transform.position;
        var box = new GameObject("Hazard");
        box.tag = tag;
        box.layer = GameManager.LYR_OBSTACLE;
        var collider = box.AddComponent<BoxCollider>();
        collider.size = side == "low" ? new Vector3(0.6f, 0.3f, 0.6f) : new Vector3(0.6f, 2f, 0.6f);
        box.transform.position = p + (side == "right" ? new Vector3(0.45f, 1, 0) : side == "left" ? new Vector3(-0.45f, 1, 0)
            : side == "low" ? new Vector3(0, 0.2f, 0.45f) : new Vector3(0, 1, 0.45f));
        if (tag == "Deadly Obstacle") box.AddComponent<Obstacle>();

        Host.RunFrames(2);

        Assert.Equal(outcome != "dead", runner.m_isAlive);
        if (outcome != "dead") Assert.Same(lane, runner.m_currLane);
    }

    // The game's own marks (17, 47, 77, 107, 137, 167) prompt jump, jump, slide,
    // slide, right, left, each pausing the run on the frame that reaches the mark.
    [Fact]
    public void TutorialPromptsComeAtTheMarksInOrder()
    {
        Menu(tutorial: true);
        GameManager.IsLanlaViaWActive = true; // obstacles do not kill: only the prompts matter here
        Run("click ButtonPlay");
        var prompts = new[] { ("Swipe up to jump", "Jump"), ("Swipe up to jump", "Jump"), ("Swipe down to slide", "Slide"),
            ("Swipe down to slide", "Slide"), ("Swipe right", "Right"), ("Swipe left", "Left") };
        float[] expected = { 17, 47, 77, 107, 137, 167 };
        for (int i = 0; i < prompts.Length; i++)
        {
            Assert.True(RunUntil(() => Time.timeScale == 0), "no prompt " + i);
            Assert.InRange(GameManager.runDistance, expected[i], expected[i] + 0.2f); // within this frame's step
            Host.Frame();
            Assert.Contains("label LabelTutorial: " + prompts[i].Item1, Screen());
            Run("key " + prompts[i].Item2 + "\nwait 0.1");
            Assert.NotEqual(0f, Time.timeScale);
        }
        Assert.Equal(0, PlayerPrefs.GetInt(GameManager.KEY_IS_TUTORIAL, 1)); // seen, and saved
    }

    // The last step of a curve is cut by the overshoot, so the turn totals 90
    // degrees and the runner leaves the curve on the next lane's line. A high speed makes each
    // step turn about 6 degrees, so a wrong last step shows.
    [Fact]
    public void CurveEndsOnTheNextLanesLine()
    {
        Avatar runner = StartRun();
        LaneGenerator generator = LaneGenerator.Instance;
        GameObject[] empty = { generator.emptyLanePrefabs };
        generator.passableLanePrefabs = new[] { empty, empty, empty };
        GameManager.IsLanlaViaWActive = true; // nothing kills and no turns on the way
        generator.isGenerateTurn = true;
        Run("key Right");
        Assert.True(RunUntil(() => runner.m_currLane.isCurveLane), runner.m_currLane.name + " " + runner.transform.position + " " + runner.m_isAlive);
        Assert.True(runner.m_currLane.isCurveRight);
        runner.m_runSpeed = 200;
        Assert.True(RunUntil(() => !runner.m_currLane.isCurveLane, 1));
        LaneComponent next = runner.m_currLane;
        Vector3 off = runner.transform.position - next.transform.position;
        Vector3 r = next.transform.right;
        Assert.Equal(0f, off.x * r.x + off.y * r.y + off.z * r.z, 2);
    }

    // The glow waits m_delayShine seconds before it fades in.
    [Fact]
    public void ShineWaitsItsDelayBeforeFadingIn()
    {
        var go = Inactive("Shine");
        var shine = go.AddComponent<Shine>();
        shine.m_spriteRenderer = go.AddComponent<SpriteRenderer>();
        shine.m_delayShine = 3;
        go.SetActive(true);
        Host.RunSeconds(2.9f);
        Assert.Equal(0f, shine.m_spriteRenderer.color.a);
        Host.RunSeconds(0.3f);
        Assert.True(shine.m_spriteRenderer.color.a > 0);
    }

    // After a bonus, a stored snap may be shared blended only while its theme is not flagged shared;
    // a new capture clears every flag.
    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void SharedPhotoFlagsDecideWhetherTheBlendedPhotoIsShared(int sharedFlag, bool photoShare)
    {
        GameManager.isJokowiShowed = true;
        PlayerPrefs.SetInt("theme_idx", 3);
        PlayerPrefs.SetInt("shared_2", sharedFlag);
        PlayerPrefs.SetInt("shared_4", 1);
        var snap = new Texture2D(4, 4);
        File.WriteAllBytes(DataPath + UIResultManager.PHOTO_PATH, snap.EncodeToPNG());
        Load("Result");
        Host.Frame();
        UIResultManager result = Host.FindAll<UIResultManager>()[0];
        Assert.Equal(2, result.selectedIdx);
        Assert.Equal(photoShare, result.isPhotoShare);

        result.resetSharedPhoto(); // what a new capture does first
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(result.canSharePhoto(i)));
    }

    // A new round starts at x1, at normal speed
    // and out of slow motion, even after a maxed multiplier and during the ease back from it.
    [Fact]
    public void RetryStartsAtX1AndNormalSpeedAfterAMaxedMultiplierAndDuringTheSlowMotionEase()
    {
        StartRun();
        GameManager.BarMultiplier = 784; // x99
        Time.timeScale = 1.5f;
        GameManager.IsSlowMotion = true;
        GameManager.IsSlowMotion = false; // the ease back to 1.5 begins
        GameManager.IsSlowMotion = true; // and the next slow motion, left from the pause menu
        Time.timeScale = 1;
        Load("Result");
        Run("wait 0.2\nclick ButtonRetry\nwait 1");
        Assert.True(GameManager.isStartCountTime);
        Assert.Equal(1u, GameManager.multiplier);
        Assert.False(GameManager.IsSlowMotion);
        Assert.Equal(1f, Time.timeScale);
    }

    // A supporter facing the runner's way turns around before it
    // waves, clockwise on the left and counter-clockwise on the right, from a local yaw past 190 too.
    [Fact]
    public void SupportersFacingTheRunnersWayTurnAroundAndWaveFromAnyLocalYaw()
    {
        Avatar runner = StartRun();
        var waves = new List<(Animation animation, string clip)>();
        foreach (GameObject prefab in new[] { ThemeManager.instance.themes[0].npc[0], ThemeManager.instance.themes[1].npc[0] }) // NPCAnimXar, NPCAnimGeneral
            foreach (bool right in new[] { false, true })
            {
                var side = new GameObject("Side"); // turned a quarter: the supporter's local yaw 270 faces ahead
                side.transform.position = runner.transform.position + new Vector3(right ? 1 : -1, 0, 6 + 3 * waves.Count);
                side.transform.rotation = Quaternion.LookRotation(Vector3.right);
                var supporter = UnityEngine.Object.Instantiate(prefab) as GameObject;
                supporter.transform.parent = side.transform;
                supporter.transform.localPosition = Vector3.zero;
                supporter.transform.localEulerAngles = new Vector3(0, 270, 0);
                supporter.GetComponent<CollectibleSpecial>().m_isRight = right;
                waves.Add((supporter.GetComponent<Animation>(), right ? "wave_right" : "wave_left"));
            }
        var waved = new HashSet<int>();
        Assert.True(RunUntil(() =>
        {
            for (int i = 0; i < waves.Count; i++)
                if (waves[i].animation.IsPlaying(waves[i].clip)) waved.Add(i);
            return waved.Count == waves.Count;
        }, 5), "waved: " + string.Join(",", waved));
    }

    // A row whose three columns all reuse unpassable far halves is laid as it
    // is; there is no fresh column to make passable.
    [Fact]
    public void ARowOfThreeUnpassableFarHalvesIsLaidAsItIs()
    {
        Menu();
        LaneGenerator generator = LaneGenerator.Instance;
        GameObject[] block = { generator.laneComponentPrefabs.First(p => p.name == "Long Block") };
        generator.passableLanePrefabs = generator.unPassableLanePrefabs = new[] { block, block, block };
        generator.nextLanes = new LaneComponent[3];
        generator.GenerateLanes(true, false, true);
        LaneComponent[] halves = generator.nextLanes.ToArray();
        Assert.All(halves, half => Assert.False(half.isPassable));
        Assert.True(Task.Run(() => generator.GenerateLanes(true, false, false)).Wait(5000), "the row never finished");
        Assert.Equal(halves, generator.currentLanes);
    }

    // A pit hides the road over it on either half of a split long
    // pit lane and on a long one left whole; removing the pit brings that road back.
    [Fact]
    public void APitHidesTheRoadOverItOnEachHalfOfALongLaneAndRemovingItShowsTheRoad()
    {
        Menu();
        GameObject block = LaneGenerator.Instance.laneComponentPrefabs.First(p => p.name == "Long Block");
        LaneComponent near = (UnityEngine.Object.Instantiate(block) as GameObject).GetComponent<LaneComponent>();
        near.isPit = true;
        LaneComponent far = near.SplitLane();
        LaneComponent whole = (UnityEngine.Object.Instantiate(block) as GameObject).GetComponent<LaneComponent>();
        whole.isPit = true;
        Host.Frame();
        foreach (LaneComponent lane in new[] { near, far, whole })
            Assert.False(lane.visualPart1.activeInHierarchy || lane.visualPart2.activeInHierarchy, lane.name);
        far.RemovePit(GameManager.avatar.m_vfxSmoke);
        whole.RemovePit(GameManager.avatar.m_vfxSmoke);
        Assert.True(far.visualPart1.activeInHierarchy);
        Assert.True(whole.visualPart1.activeInHierarchy && whole.visualPart2.activeInHierarchy);
    }
}
