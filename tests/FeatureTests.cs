// One test per feature of the game, driven as the program joins it: the example's scene
// stand-ins, frames, and the example's typed commands (click, swipe, key, wait).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives a scene through Load, Run, RunUntil and Capture from the GameTest base. It then
/// checks the game's statics, PlayerPrefs and the text of Screen(), whose lines read like "label
/// Name: text" or "button Name: enabled".
/// </summary>
public class FeatureTests : GameTest
{
    // ---- helpers

    /// <summary>A box the way a level part holds one: a front hazard at the runner's right hand plus (x, z).</summary>
    static GameObject Hazard(Avatar runner, float x, float z, Vector3 size)
    {
        var go = new GameObject("Test Hazard");
        go.tag = GameManager.TAG_HAZARD_FRONT;
        // The offset is in world axes from the runner's current position: x sideways, z ahead
        // along the run, and y left at the runner's height.
        go.transform.position = runner.transform.position + new Vector3(x, 0, z);
        go.AddComponent<BoxCollider>().size = size;
        // Raising the centre by half the height puts the box's base at the object's origin, so it
        // stands on the runner's level: a height of 3 spans 0 to 3 above it rather than -1.5 to
        // 1.5.
        go.GetComponent<BoxCollider>().center = new Vector3(0, size.y / 2, 0);
        return go;
    }

    /// <summary>
    /// This is a plain substring test over the whole rendered screen, so a prefix also matches:
    /// "label LabelScore: 1" is true when the label reads 12.
    /// </summary>
    static bool Shows(string line) => Screen().Contains(line);

    static Texture2D ReadPng(string path)
    {
        var tex = new Texture2D(1, 1);
        // LoadImage resizes the 1x1 placeholder to the file's size; a file that does not decode
        // fails the test here rather than at a later pixel check.
        Assert.True(tex.LoadImage(File.ReadAllBytes(path)));
        return tex;
    }

    [Fact]
    public void SplashInitialisesSocialSendsAnalyticsAndOpensMenuAfter4s()
    {
        Load("Splash");
        // 3.9 s leaves the 4 s switch unreached and the next 0.2 s passes it, so the menu must
        // open between 3.9 and 4.1 s after load.
        Run("wait 3.9");
        Assert.Equal("Splash", Host.LoadedLevelName);
        Run("wait 0.2");
        Assert.Equal("LaneTest", Host.LoadedLevelName);
        Assert.True(SPFacebook.instance.IsInited);
        Assert.True(SPTwitter.instance.IsInited);
        // Capture returns what is printed while the queued analytics are flushed, so the events
        // sent during the splash show up as their event_id lines.
        string ga = Capture(GA_Queue.ForceSubmit);
        Assert.Contains("event_id=\"Start App\"", ga);
        Assert.Contains("event_id=\"android:Version:1.5\"", ga);
    }

    [Fact]
    public void LoadingOpensStoredSceneAndSubmitsAnalytics()
    {
        Load("Result");
        Run("wait 0.5");
        // The click and the following frame are captured separately and joined, so the design
        // event passes whether it is printed on the click or when Loading moves on.
        string output = Capture(() => Run("click ButtonHome"));
        Assert.Equal("Loading", Host.LoadedLevelName);
        // Loading is showing but has not moved on yet; the scene it will open is already stored
        // under this key.
        Assert.Equal("LaneTest", PlayerPrefs.GetString("lv_auto_load", ""));
        output += Capture(() => Run("wait 0.1"));
        Assert.Equal("LaneTest", Host.LoadedLevelName);
        Assert.Contains("GA design event_id=\"Result:Home\"", output);
        Assert.Equal("", Capture(GA_Queue.ForceSubmit)); // the queue went out
    }

    [Fact]
    public void MenuChoosesRunnerBySwipeKeyAndButtonAndSavesIt()
    {
        PlayerPrefs.SetInt(GameManager.KEY_IS_TUTORIAL, 0); // the first prompt (at 2.9 s) would stop the clock
        Load("LaneTest");
        // Swipe left, key Left and ButtonRight each switch to the other runner, so the three
        // inputs give Female, Male, Female in turn.
        Run("wait 2\nswipe left\nwait 1");
        Assert.Equal("Runner Female", GameManager.avatar.name);
        Run("key Left\nwait 1");
        Assert.Equal("Runner Male", GameManager.avatar.name);
        Run("click ButtonRight\nwait 2.5\nclick ButtonPlay\nwait 3.5");
        Assert.Equal("Runner Female", GameManager.avatar.name);
        // The saved index is 1 for the female runner; reading with a default of -1 makes a missing
        // key fail.
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_LAST_GENDER, -1));
        // After Play only the chosen runner is left in the scene.
        Assert.Null(Host.Find("Runner Male"));
    }

    [Fact]
    public void CostumeCyclesBothRunnersAndIsSaved()
    {
        Load("LaneTest");
        // Four clicks leave index 4 and the fifth wraps to 0, so the cycle has five costumes; both
        // runners' meshes follow, not only the one on show.
        Run("wait 1\nclick ButtonCostume\nclick ButtonCostume\nclick ButtonCostume\nclick ButtonCostume");
        Assert.Equal(4, PlayerPrefs.GetInt(GameManager.KEY_IDX_COSTUME, -1));
        Assert.Equal("Runner Male skin 4", Host.Find("Runner Male").GetComponent<Avatar>().m_renderer.sharedMesh.name);
        Assert.Equal("Runner Female skin 4", Host.Find("Runner Female").GetComponent<Avatar>().m_renderer.sharedMesh.name);
        Run("click ButtonCostume");
        Assert.Equal(0, PlayerPrefs.GetInt(GameManager.KEY_IDX_COSTUME, -1));
        Assert.Equal("Runner Male skin 0", Host.Find("Runner Male").GetComponent<Avatar>().m_renderer.sharedMesh.name);
    }

    [Fact]
    public void OptionsTogglesMusicAndSoundAndSavesThem()
    {
        Load("LaneTest");
        // ButtonBGMOn and ButtonSFXOn mute. Afterwards the keys hold 1, the music is stopped, the
        // effect volumes are 0, and each On button gives way to its Off button.
        Run("wait 2\nclick ButtonOptions\nwait 1\nclick ButtonBGMOn\nclick ButtonSFXOn\nwait 1");
        AudioManager audio = GameManager.audioManager;
        Assert.False(audio.m_audioSourceBGM.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_BGM, 0));
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_SFX, 0));
        Assert.Equal(0f, audio.m_audioSourceGo.volume);
        Assert.Equal(0f, GameManager.avatar.m_audioSourceJump.volume);
        Assert.True(Shows("button ButtonBGMOff: enabled") && !Shows("button ButtonBGMOn: enabled"));
        // The Off buttons undo the mute. SFX goes back to 0 (read with a default of 1 so that an
        // unwritten key fails), the jump sound returns to full volume and the music plays again
        // once the options close.
        Run("click ButtonBGMOff\nclick ButtonSFXOff\nclick ButtonClose\nwait 1");
        Assert.True(audio.m_audioSourceBGM.isPlaying);
        Assert.Equal(1f, GameManager.avatar.m_audioSourceJump.volume);
        Assert.Equal(0, PlayerPrefs.GetInt(GameManager.KEY_SFX, 1));
        Assert.False(Host.Find("PopUpOptions").activeInHierarchy);
        Assert.True(Shows("button ButtonPlay: enabled"));
    }

    [Fact]
    public void RunGeneratesAheadSpeedsUpAndScoresDistance()
    {
        Avatar runner = StartRun();
        // Over 10 s the runner must pass z 80, an average above 8 units a second, with lanes
        // already laid more than 30 units ahead of it.
        Run("wait 10");
        float z = runner.transform.position.z;
        Assert.True(z > 80);
        Assert.Contains(Host.FindAll<LaneComponent>(), l => l.transform.position.z > z + 30);
        Assert.Contains(Host.FindAll<EnvironmentComponent>(), e => e.transform.position.z > z
            && e.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("building_")) == 6
            && e.GetComponentsInChildren<Transform>().Count(t => t.name == "sideBox1") == 2); // six buildings, two side walls
        Assert.Contains(Host.FindAll<Obstacle>(), o => o.transform.position.z > z && o.transform.parent.GetComponent<ObstacleTemplate>() != null);
        // The speed-up shows as a time scale above 1.
        Assert.True(Time.timeScale > 1f);
        Assert.True(GameManager.score >= GameManager.runDistance && GameManager.runDistance > 80);
        Assert.True(Shows("label LabelScore: " + UIIngameManager.formatNumber((int)GameManager.score)));
        float p = GameManager.BarAspiration / (float)GameConfig.barAspirationLimit; // the bar eases: p + p(1 - p)
        // The slider line prints the eased value to two decimals with invariant culture: a bar at
        // half its limit gives 0.5 + 0.25, shown as 0.75.
        Assert.True(Shows("slider BarAspiration: " + (p + p * (1 - p)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void StrafeJumpSlideAndSideHitBouncesBack()
    {
        Avatar runner = StartRun();
        // Each strafe moves one lane, 1 unit along x, and settles within 0.6 s.
        Run("key Left\nwait 0.6");
        Assert.Equal(-1f, runner.transform.position.x, 2);
        Run("key Right\nwait 0.6");
        Assert.Equal(0f, runner.transform.position.x, 2);
        // 0.3 s into a jump the runner is above y 0.5; the following 1.5 s lets it land before the
        // slide, which shrinks the capsule to 0.7.
        Run("key Jump\nwait 0.3");
        Assert.True(runner.transform.position.y > 0.5f);
        Run("wait 1.5\nkey Slide");
        Assert.Equal(0.7f, runner.GetComponent<CapsuleCollider>().height, 3);
        Run("wait 1.5");
        LaneComponent middle = runner.m_currLane;
        // A 0.6-wide box centred at x -0.9 spans -1.2 to -0.6, the left lane beside the runner.
        // Centred 1.5 ahead with depth 4, it reaches from 0.5 behind to 3.5 ahead, so the strafe
        // meets its side rather than its front: the runner lives, keeps the middle lane and ends
        // back at x 0.
        Hazard(runner, -0.9f, 1.5f, new Vector3(0.6f, 3, 4));
        Run("key Left\nwait 1");
        Assert.True(runner.m_isAlive);
        Assert.Same(middle, runner.m_currLane);
        Assert.Equal(0f, runner.transform.position.x, 2);
        Hazard(runner, 0.9f, 1.5f, new Vector3(0.6f, 3, 4)); // and the mirror: a hit on the right
        Run("key Right\nwait 1");
        Assert.True(runner.m_isAlive);
        Assert.Same(middle, runner.m_currLane);
        Assert.Equal(0f, runner.transform.position.x, 2);
    }

    [Fact]
    public void CoinAddsFiftyTimesMultiplierFillsBarAndClimbsCombo()
    {
        Avatar runner = StartRun();
        GameManager.BarMultiplier = 8; // x2, as after eight supporters
        GameObject prefab = LaneGenerator.Instance.collectiblePrefab;
        // The coins are 6 and 8 units ahead in the runner's lane, so 1.2 s of running passes
        // through both.
        Vector3 ahead = runner.transform.position + new Vector3(0, 0, 6);
        var coins = new[] { UnityEngine.Object.Instantiate(prefab, ahead, Quaternion.identity) as GameObject,
            UnityEngine.Object.Instantiate(prefab, ahead + new Vector3(0, 0, 2), Quaternion.identity) as GameObject };
        Run("wait 1.2");
        // Destroyed objects compare equal to null, so this checks that both coins were taken.
        Assert.True(coins.All(c => c == null));
        Assert.True(GameManager.BarAspiration >= 2);
        // With the multiplier at 2 each coin adds 100 over the distance run, so two coins leave
        // 200 with the bar at 2.
        Assert.Equal(100f * GameManager.BarAspiration, GameManager.score - GameManager.runDistance, 1);
        float p = GameManager.BarAspiration / (float)GameConfig.barAspirationLimit; // the bar eases: p + p(1 - p)
        // The first UISlider must hold the eased value to four places, not only as printed on
        // screen.
        Assert.Equal(p + p * (1 - p), Host.FindAll<UISlider>()[0].value, 4);
        // The pickup sound plays as a one-shot object carrying the clip named coin 1.
        Assert.Contains(Host.FindAll<AudioSource>(), s => s.gameObject.name == "One shot audio" && s.clip.name == "coin 1");
    }

    [Fact]
    public void PassingSupporterPopsUpAndRaisesMultiplier()
    {
        Avatar runner = StartRun();
        // Seven plus the one supporter passed makes eight, the count that gives the x2 multiplier.
        GameManager.BarMultiplier = 7;
        GameObject prefab = ThemeManager.instance.activeTheme.npc[0];
        // The supporter stands one unit left and 6 ahead, so the runner passes it within 1.5 s and
        // it joins the left holder.
        var supporter = UnityEngine.Object.Instantiate(prefab, runner.transform.position + new Vector3(-1, 0, 6), Quaternion.identity) as GameObject;
        Run("wait 1.5");
        Assert.Equal(8u, GameManager.BarMultiplier);
        Assert.Equal(2u, GameManager.multiplier);
        Assert.Equal(GameManager.holderLeft, supporter.transform.parent);
        Assert.Equal(supporter.GetComponent<CollectibleSpecial>().m_showPos.y, supporter.transform.localPosition.y, 3); // risen
        Assert.True(Shows("label LabelMultiplier: x2"));
        Assert.Contains(new[] { "wave_left", "show" }, supporter.GetComponent<Animation>().IsPlaying); // NPCAnimXar
    }

    [Fact]
    public void FullBarBringsCompanionCameoSlowMotionThenThemeCyclesAndLimitRises()
    {
        StartRun();
        int theme = ThemeManager.instance.activeIndex;
        // Setting the bar straight to its limit starts the bonus without collecting anything.
        GameManager.BarAspiration = GameConfig.barAspirationLimit;
        Run("wait 0.1");
        var companion = Host.FindAll<LanlaViaW>().Single();
        Assert.Single(Host.FindAll<CameoAvatar>(), c => c.enabled && c.gameObject.name.StartsWith("Cameo Female"));
        Assert.True(GameManager.IsSlowMotion);
        // 0.1 s in, the slow motion has stopped the clock entirely.
        Assert.Equal(0f, Time.timeScale);
        // RunUntil stops as soon as the bonus ends or the limit of 60 is used up; the next assert
        // catches a timeout.
        RunUntil(() => !GameManager.IsLanlaViaWActive, 60);
        Assert.False(GameManager.IsLanlaViaWActive);
        Assert.True(companion == null);
        // One bonus moves to the next of five themes, wrapping from index 4 to 0, and raises the
        // bar limit to 250.
        Assert.Equal((theme + 1) % 5, ThemeManager.instance.activeIndex);
        Assert.Equal(250u, GameConfig.barAspirationLimit);
        Assert.Contains(Host.FindAll<ObstacleTemplate>(), t => !t.gameObject.activeInHierarchy && t.tag != "Untagged");
        Assert.True(GameManager.avatar.m_isAlive);
    }

    [Fact]
    public void CurveTakesChosenBranchAndDisposesTheOther()
    {
        Avatar runner = StartRun();
        // Forcing the flag makes the road fork, so the run is waiting for a choice within 0.1 s.
        LaneGenerator.Instance.isGenerateTurn = true;
        Run("wait 0.1");
        Assert.True(GameManager.isWaitingForTurn);
        LaneComponent left = LaneGenerator.Instance.leftTurnLane, right = LaneGenerator.Instance.rightTurnLane;
        // The exits are read before the choice, because the one not taken is destroyed later and
        // then reads as null.
        LaneComponent chosenExit = left.neighborFront, otherExit = right.neighborFront;
        Run("key Left");
        RunUntil(() => !GameManager.isWaitingForTurn, 25);
        Assert.Same(left, runner.m_currLane);
        Run("wait 6");
        // A left turn leaves the runner heading along -x, a yaw of 270 degrees, checked to one
        // decimal.
        Assert.Equal(270f, runner.transform.eulerAngles.y, 1);
        Assert.Same(chosenExit, runner.m_currLane);
        Run("wait 7.5"); // the other exit goes 12 s after the choice; the chosen one stays
        Assert.True(otherExit == null);
        Assert.False(chosenExit == null);
    }

    [Fact]
    public void FrontHitKillsSavesHiScoreAndShowsResultAfter5s()
    {
        Avatar runner = StartRun();
        // A 1-wide box 3 ahead in the runner's own lane is a head-on hit.
        Hazard(runner, 0, 3, new Vector3(1, 3, 1));
        Run("wait 0.5");
        Assert.False(runner.m_isAlive);
        int score = (int)GameManager.score;
        // 0.5 + 4.5 s after the hazard the run scene still shows; 0.6 s more brings Result, so the
        // change falls between 5 and 5.6 s.
        Run("wait 4.5");
        Assert.Equal("LaneTest", Host.LoadedLevelName);
        Run("wait 0.6");
        Assert.Equal("Result", Host.LoadedLevelName);
        // The saved best equals this run's score, and Result shows it as both score and best.
        Assert.Equal(score, PlayerPrefs.GetInt(GameManager.KEY_HI_SCORE, 0));
        Assert.True(Shows("label LabelScore: " + UIIngameManager.formatNumber(score)));
        Assert.True(Shows("label LabelBest: " + UIIngameManager.formatNumber(score)));
    }

    [Fact]
    public void PitFallKills()
    {
        Avatar runner = StartRun();
        runner.m_currLane.neighborFront.IsPit = true; // the lane ahead keeps only its thin pit edge
        // The run goes on until the runner falls, within a limit of 10; the assert reports a
        // runner that never died.
        RunUntil(() => !runner.m_isAlive, 10);
        Assert.False(runner.m_isAlive);
        // The death is reported in the analytics queue with its cause, the pit.
        Assert.Contains("event_id=\"Die:Pit:True\"", Capture(GA_Queue.ForceSubmit));
    }

    // The first prompt; the six in order, at their marks, are RunRuleTests' TutorialPromptsComeAtTheMarksInOrder.
    [Fact]
    public void TutorialPromptsPauseUntilTheMatchingInput()
    {
        Load("LaneTest");
        Run("wait 2\nclick ButtonPlay");
        // The prompt pauses the game by setting the time scale to 0, which is what RunUntil waits
        // for.
        Assert.True(RunUntil(() => Time.timeScale == 0f, 10));
        Run("wait 0.5");
        Assert.True(Shows("label LabelTutorial: Swipe up to jump"));
        // A slide against a jump prompt is the wrong input, so the clock stays stopped.
        Run("key Slide\nwait 0.5");
        Assert.Equal(0f, Time.timeScale);
        Run("key Jump\nwait 0.1");
        Assert.True(Time.timeScale > 0f);
    }

    [Fact]
    public void PauseByButtonOrEscapeResumesTogglesAndGoesHome()
    {
        StartRun();
        Run("click ButtonPause\nwait 1");
        // The score is read once paused, and it must not move while the sound buttons are used
        // under the pause.
        float score = GameManager.score;
        Assert.Equal(0f, Time.timeScale);
        Run("click ButtonBGMOn\nclick ButtonSFXOn\nwait 1");
        Assert.Equal(score, GameManager.score);
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_BGM, 0));
        Assert.False(GameManager.audioManager.m_audioSourceBGM.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.KEY_SFX, 0));
        Assert.Equal(0f, GameManager.avatar.m_audioSourceJump.volume);
        Run("click ButtonResume\nwait 1");
        // Resume restores at least normal speed, and the score moves again.
        Assert.True(Time.timeScale >= 1f && GameManager.score > score);
        // Escape during a run opens the same pause, and Main Menu returns to the menu with the
        // count off.
        Run("key Escape\nwait 1");
        Assert.Equal(0f, Time.timeScale);
        Run("click ButtonMainMenu\nwait 0.1");
        Assert.Equal("LaneTest", Host.LoadedLevelName);
        Assert.False(GameManager.isStartCountTime);
        Assert.True(Shows("button ButtonPlay: enabled"));
    }

    [Fact]
    public void ResultAfterBonusTakesBlendedPhotoSharesAndRetries()
    {
        string camera = Path.Combine(DataPath, "camera.png");
        var frame = new Texture2D(640, 480);
        // left half red, right half blue: turned a quarter clockwise and cropped from the middle up, only blue is left
        frame.SetPixels(Enumerable.Range(0, 640 * 480).Select(i => i % 640 < 320 ? new Color(1, 0, 0, 1) : new Color(0, 0, 1, 1)).ToArray());
        File.WriteAllBytes(camera, frame.EncodeToPNG());
        // The variable points the camera at this file; the finally clears it so later tests see no
        // camera image.
        Environment.SetEnvironmentVariable("RUNNER_CAMERA_PNG", camera);
        try
        {
            GameManager.isJokowiShowed = true;
            GameManager.score = 1234;
            GameManager.hiScore = 5000;
            Load("Result");
            GameManager.avatar = Host.Find("Male").GetComponent<Avatar>();
            Run("wait 0.2");
            Assert.True(Shows("label LabelTakePhoto: Take photo"));
            Run("click ButtonTakePhoto\nwait 0.2\nclick ButtonCapture\nwait 0.2");
            Assert.True(File.Exists(DataPath + "/Snap.png"));
            Color[] snap = ReadPng(DataPath + "/Snap.png").GetPixels();
            Assert.Equal(0, snap.Count(c => !c.Equals(new Color(0, 0, 1, 1)))); // all blue
            // Numbers use a dot between thousands, so 1234 shows as 1.234; the picture is 96x72.
            Assert.True(Shows("label LabelScore: 1.234") && Shows("label LabelBest: 5.000") && Shows("texture Picture: 96x72"));
            Texture2D picture = Resources.Load<Texture2D>("result_photo_4");
            Run("click ButtonShareNative");
            Texture2D blended = ReadPng(Path.Combine(DataPath, "share_native.png"));
            // Index x + y * 96 reads pixel (38, 30) of the 96-wide blend, inside the photo, which
            // must be blue. The corner (5, 5) below must instead match the overlay picture with
            // its alpha forced to 1.
            Assert.Equal(new Color(0, 0, 1, 1), blended.GetPixels()[38 + 30 * 96]);
            Color corner = picture.GetPixels()[5 + 5 * 96];
            corner.a = 1;
            Assert.Equal(corner, blended.GetPixels()[5 + 5 * 96]);
            Run("click ButtonShareInstagram\nclick ButtonShareTwitter\nclick ButtonShareFacebook\nclick ButtonShareFacebook");
            // Each share writes its own file, named after its target.
            foreach (string name in new[] { "share_instagram.png", "share_twitter.png", "share_facebook.png" })
                Assert.True(File.Exists(Path.Combine(DataPath, name)), name);
            // Retry opens the run scene with the count started, unlike Main Menu, which leaves it
            // off.
            Run("click ButtonRetry\nwait 0.2");
            Assert.Equal("LaneTest", Host.LoadedLevelName);
            Assert.True(GameManager.isStartCountTime);
        }
        finally { Environment.SetEnvironmentVariable("RUNNER_CAMERA_PNG", null); }
    }

    [Fact]
    public void CreditsShowSupportersCaptionsAndGoHome()
    {
        Load("Credits");
        Run("wait 4");
        // After 4 s the first credit's name and role are on screen.
        Assert.True(Shows("label LabelName: rowan halvorsen") && Shows("label LabelRole: as programmer"));
        Assert.True(Time.timeScale < 0.1f); // slow motion ramps down before the supporter
        Run("wait 2.5");
        Assert.Equal(1f, Time.timeScale); // and back up as the supporter rises
        // The first supporter ends up under HolderLeft, as it does in a run.
        Assert.Equal("HolderLeft", Host.Find("Supporter 0").transform.parent.name);
        // The end caption can take a long time, so RunUntil is given a limit of 90.
        RunUntil(() => Shows("label CreditsEnd0: thank you for playing"), 90);
        Assert.True(Shows("label CreditsEnd0: thank you for playing"));
        Run("click ButtonHome\nwait 0.1");
        Assert.Equal("LaneTest", Host.LoadedLevelName);
    }

    [Fact]
    public void EscapeInMenuQuits()
    {
        Load("LaneTest");
        Run("wait 1");
        Assert.False(Host.QuitRequested);
        // Escape in the menu asks the host to quit.
        Run("key Escape");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void FacebookPostsTheScoreOrUploadsTheSavedSnapBlend()
    {
        GameManager.score = 1234; // no snap yet: a score post
        Load("Result");
        GameManager.avatar = Host.Find("Female").GetComponent<Avatar>();
        Run("wait 0.2");
        // With no Snap.png the post is a feed post with the score in its caption, and the button
        // disables after one post.
        string post = Capture(() => Run("click ButtonPostFacebook\nwait 0.1"));
        Assert.Contains("[Facebook] feed ", post);
        Assert.Contains("caption=\"Saya berhasil mendapatkan 1234 poin optimis\"", post);
        Assert.True(Shows("button ButtonPostFacebook: disabled"));
        var snap = new Texture2D(320, 320);
        snap.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 320 * 320).ToArray());
        // A red 320x320 snap, saved where the result scene reads it, turns the next post into a
        // photo upload.
        File.WriteAllBytes(DataPath + "/Snap.png", snap.EncodeToPNG());
        GameManager.isJokowiShowed = true;
        Load("Result");
        GameManager.avatar = Host.Find("Female").GetComponent<Avatar>();
        Run("wait 0.2\nclick ButtonNext");
        string output = Capture(() => Run("click ButtonPostFacebook\nwait 0.1"));
        Assert.Contains("[Facebook] photo upload \"Run with the guest star!\"", output);
        Texture2D sent = ReadPng(Path.Combine(DataPath, "facebook_photo.png"));
        // Pixel (58, 30) of the 96-wide upload must be the red of the snap.
        Assert.Equal(new Color(1, 0, 0, 1), sent.GetPixels()[58 + 30 * 96]);
        Assert.True(Shows("button ButtonPostFacebook: disabled"));
    }

    [Fact]
    public void MenuAndRunSceneComponentsDoTheirWork()
    {
        PlayerPrefs.SetInt(GameManager.KEY_IS_TUTORIAL, 0);
        Load("LaneTest");
        LaneGenerator.Instance.generateTurnChance = 0; // no turn: the road bends freely
        GameManager.isJokowiShowed = true; // as after a bonus: posters on the buildings
        Run("wait 0.1");
        Assert.False(Host.Find("PopUpOptions").activeInHierarchy); // UIUtilityManager
        Assert.False(Host.Find("InGame").activeInHierarchy);
        Run("wait 3");
        Assert.True(Host.Find("Shine").GetComponent<SpriteRenderer>().color.a > 0.9f); // Shine
        GameObject back = Host.Find("Back Scene(Clone)"); // BackSceneGenerator, CombineChildren
        Assert.True(back.GetComponent<MeshRenderer>().enabled);
        // The combined mesh draws from the parent while the child's own renderer is switched off.
        Assert.False(back.transform.FindChild("Skyline 0").GetComponent<MeshRenderer>().enabled);
        Run("click ButtonPlay\nwait 3");
        RunUntil(() => LaneCurveManager.instance.currentCurve.x != 0, 10);
        Assert.NotEqual(0f, LaneCurveManager.instance.currentCurve.x); // LaneCurveManager
        Assert.True(Vector3.Distance(Host.Find("Camera Rig").transform.position, back.transform.position) < 0.5f); // CopyCat
        Assert.True(back.transform.position.z > 20);
        Transform tree = Host.Find("Tree(Clone)").transform; // Billboard
        Assert.True(Vector3.Angle(tree.forward, -Camera.main.transform.forward) < 1f);
        Avatar runner = GameManager.avatar;
        GameObject prefab = LaneGenerator.Instance.collectiblePrefab;
        // The far coin, 5 to the side and 20 ahead, is used for the spin check; the near one sits
        // 0.45 below the runner for the pull.
        var far = UnityEngine.Object.Instantiate(prefab, runner.transform.position + new Vector3(5, 0, 20), Quaternion.identity) as GameObject;
        var near = UnityEngine.Object.Instantiate(prefab, runner.transform.position + new Vector3(0, -0.45f, 0), Quaternion.identity) as GameObject;
        // In this single frame the near coin moves from -0.45 to -0.3375, a step of 0.1125, which
        // is a quarter of the 0.45 gap.
        Host.Frame();
        Assert.Equal(-0.3375f, near.transform.position.y, 3); // MagneticItem: a quarter of the way to the runner
        Run("wait 0.1");
        // A precision of 0 means the expected yaw, scaled time times 360 wrapped into 0..360, and
        // the actual yaw must round to the same whole degree.
        Assert.Equal(360f * Time.time % 360f, far.transform.eulerAngles.y, 0); // RotatingObject: a turn a second, in step
        RunUntil(() => Host.Find("Poster(Clone)") != null, 10); // BaligoSpawner
        Assert.NotNull(Host.Find("Poster(Clone)").transform.parent.GetComponent<BaligoSpawner>());
    }

    [Fact]
    public void FloodThemeLaysGroundCoverChainAndItsSupportersWatchTheRunner()
    {
        PlayerPrefs.SetInt("theme_idx", 2); // the flood theme, as saved by the last bonus
        Avatar runner = StartRun();
        GroundCover first = EnvironmentGenerator.Instance.firstGroundCover;
        Assert.Equal(GameManager.TAG_GROUND_COVER, first.gameObject.tag);
        // The ground cover sits on layer 8.
        Assert.Equal(8, first.gameObject.layer);
        Assert.Equal("Water Start(Clone)", first.visual.name);
        Assert.Equal("Water(Clone)", first.nextCover.visual.name);
        // The chain is doubly linked: the next cover points back to the first.
        Assert.Same(first, first.nextCover.prevCover);
        // NPCAnimGeneral: in a bonus a tagged supporter facing back (as a barricade's) waves once passed
        // and keeps turning to face the runner.
        GameManager.IsLanlaViaWActive = true;
        var supporter = UnityEngine.Object.Instantiate(ThemeManager.instance.activeTheme.npc[0],
            runner.transform.position + new Vector3(-1, 0, 6), Quaternion.LookRotation(Vector3.back)) as GameObject;
        supporter.GetComponent<CollectibleSpecial>().m_isSpecialTagging = true;
        Run("wait 1.5");
        Assert.True(supporter.GetComponent<Animation>().IsPlaying("wave_left"));
        Vector3 toRunner = runner.transform.position - supporter.transform.position;
        // The facing is compared on the ground plane only, so a height difference between the two
        // does not count.
        Assert.True(Vector3.Angle(supporter.transform.forward, new Vector3(toRunner.x, 0, toRunner.z)) < 1f);
    }

    [Fact]
    public void SplashTapResultReaderAndCreditsFollowers()
    {
        Load("Splash");
        // A press at (540, 960), one frame, then the release makes a tap that leaves the splash.
        Host.SetMouse(true, new Vector3(540, 960, 0)); // ClickToChangeScene
        Host.Frame();
        Host.SetMouse(false, new Vector3(540, 960, 0));
        Assert.Equal("LaneTest", Host.LoadedLevelName);
        Load("Result");
        var reader = Host.FindAll<ImageReader>()[0]; // ImageReader: a premultiplied copy, shown
        reader.sourceTexture = new Texture2D(2, 1);
        reader.sourceTexture.SetPixels(new[] { new Color(1, 0.5f, 0, 0.5f), new Color(1, 1, 1, 1) });
        Run("wait 0.1");
        // The first source pixel (1, 0.5, 0, 0.5), premultiplied by its alpha, becomes (0.5, 0.25,
        // 0, 0.5).
        Color output = reader.outputTexture.GetPixels()[0];
        Assert.Equal(0.5f, output.r, 2); // 1 x alpha 0.5
        Assert.Equal(0.25f, output.g, 2);
        Assert.True(Shows("texture ImageReaderView: 2x1"));
        Load("Credits");
        Transform balloon = Host.FindAll<Test>()[0].transform; // Test: after path Test1, TestThis takes
        AudioSource horn = Host.Find("Horn").GetComponent<AudioSource>(); // Test2 (which dips below y 4) and fades the horn
        // RunUntil returns false if the limit of 30 passes before the horn reaches exactly 0.5.
        Assert.True(RunUntil(() => horn.volume == 0.5f, 30));
        Assert.True(balloon.localPosition.y < 4f);
        Transform camera = Camera.main.transform, runner = Host.Find("CreditsRunner").transform; // SmoothFollow
        // The camera keeps 8 units behind the runner along z, checked to the nearest unit.
        Assert.Equal(8f, runner.position.z - camera.position.z, 0);
    }
}
