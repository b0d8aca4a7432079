// The rules the game rests on, checked on small objects built for the test (no scene loaded).
using System.Linq;
using UnityEngine;
using Xunit;
using Grid = CollectibleComponent.CollectibleGridType;

public class RuleTests : GameTest
{
    /// <summary>
    /// Dots go between groups of three, counting from the right, and every group after the first
    /// keeps its leading zeros: 1005 gives "1.005" rather than "1.5", and 20050 gives "20.050".
    /// </summary>
    [Theory]
    [InlineData(999, "999")]
    [InlineData(1005, "1.005")]
    [InlineData(20050, "20.050")]
    [InlineData(1234567, "1.234.567")]
    [InlineData(1000000, "1.000.000")]
    public void FormatNumberGroupsDigitsInPaddedThrees(int number, string text)
    {
        Assert.Equal(text, UIIngameManager.formatNumber(number));
    }

    // A lane as the prefabs are built: "Obstacles" with templates at the given z, "Visuals" with
    // part1 and part2, the ground box. Left inactive.
    static LaneComponent Lane(bool isLong = false, bool pit = false, params float[] templates)
    {
        // The lane stays inactive until every child and field is in place, so LaneComponent.Awake,
        // which only runs on first activation, sees the finished hierarchy and the isLongLane and
        // isPit values set below.
        GameObject go = Inactive("Lane");
        var box = go.AddComponent<BoxCollider>();
        // The collider depth follows the lane length, 30 units or 60 for a long lane; SplitLane is
        // later expected to shrink it.
        box.size = new Vector3(1, 0.1f, isLong ? 60 : 30);
        Transform obstacles = Inactive(LaneComponent.NAME_CONTAINER_OBSTACLES, go.transform).transform;
        for (int i = 0; i < templates.Length; i++)
        {
            GameObject t = Inactive("T" + i, obstacles, templates[i]);
            t.AddComponent<ObstacleTemplate>();
            t.SetActive(true); // the lane itself is still inactive: no Awake yet
        }
        obstacles.gameObject.SetActive(true);
        Transform visuals = Inactive(LaneComponent.NAME_CONTAINER_VISUAL, go.transform).transform;
        visuals.gameObject.SetActive(true);
        Inactive("part1", visuals).SetActive(true);
        // part2 sits at z 30, the back half of a long lane, and is shown only when the lane is
        // long.
        Inactive("part2", visuals, 30).SetActive(isLong);
        var lane = go.AddComponent<LaneComponent>();
        lane.isLongLane = isLong;
        lane.isPit = pit;
        return lane;
    }

    /// <summary>
    /// Looks a template up by its child name, so it can be reached before Awake has filled
    /// lane.obstacles.
    /// </summary>
    static ObstacleTemplate Template(LaneComponent lane, int i) =>
        lane.transform.FindChild(LaneComponent.NAME_CONTAINER_OBSTACLES).FindChild("T" + i).GetComponent<ObstacleTemplate>();

    /// <summary>
    /// Reads local z in the order of lane.obstacles, so the arrays below check both the sorting and
    /// the snapped positions.
    /// </summary>
    static float[] Zs(LaneComponent lane) => lane.obstacles.Select(o => o.transform.localPosition.z).ToArray();

    [Fact]
    public void SortObstacleSnapsInsideTheLaneAndOrdersNearestFirst()
    {
        // Expected snapping, traced: 1 rises to 3.5, 12.2 goes to 12.5, 20 goes to 20.5 and 27.9
        // drops to 26.5; the order comes out nearest first whatever order the templates were made
        // in.
        LaneComponent lane = Lane(false, false, 20f, 1f, 27.9f, 12.2f);
        Template(lane, 0).transform.localPosition = new Vector3(0.7f, 0, 20f); // off the centre line
        lane.gameObject.SetActive(true);
        Assert.Equal(new[] { 3.5f, 12.5f, 20.5f, 26.5f }, Zs(lane));
        // Template 0 was moved to x 0.7, so this checks that sorting also puts it back on the
        // centre line.
        Assert.All(lane.obstacles, o => Assert.Equal(0f, o.transform.localPosition.x));

        LaneComponent longLane = Lane(true, false, 59f, 40.2f);
        longLane.gameObject.SetActive(true);
        // On a 60-unit lane the upper bound moves with the length: 59 drops to 56.5, which is 3.5
        // short of the end, just as 26.5 is on a 30-unit lane.
        Assert.Equal(new[] { 40.5f, 56.5f }, Zs(longLane));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SplitLaneMovesTheFarHalfIntoANewShortLane(bool pit)
    {
        LaneComponent lane = Lane(true, pit, 45.5f, 15.5f);
        lane.name = "Long";
        lane.gameObject.SetActive(true);
        // Index 1 is the farther template, because Awake has already sorted the list nearest
        // first: 15.5, then 45.5.
        ObstacleTemplate far = lane.obstacles[1];

        // The template at 45.5 lies past the 30-unit midpoint, so it should end up in the returned
        // lane.
        LaneComponent back = lane.SplitLane();

        Assert.Equal("Long_ext", back.name);
        // The new lane starts where the old one's second half began, 30 units ahead.
        Assert.Equal(new Vector3(0, 0, 30), back.transform.position);
        Assert.False(lane.isLongLane);
        Assert.False(back.isLongLane);
        Assert.Equal(new[] { 15.5f }, Zs(lane));
        Assert.Same(far, Assert.Single(back.obstacles));
        Assert.Same(back.transform, far.transform.parent.parent);
        // Each half keeps one visual: the original hides part2, and the new lane hides part1 and
        // moves part2 to its own origin.
        Assert.False(lane.transform.FindChild("Visuals").FindChild("part2").gameObject.activeInHierarchy);
        Transform visuals = back.transform.FindChild("Visuals");
        Assert.False(visuals.FindChild("part1").gameObject.activeInHierarchy);
        Assert.Equal(Vector3.zero, visuals.FindChild("part2").localPosition);
        // Both halves become 30 units deep, unless the lane is a pit, in which case both colliders
        // shrink to a depth of 0.1.
        Vector3 size = pit ? new Vector3(1, 0.1f, 0.1f) : new Vector3(1, 0.1f, 30);
        Assert.Equal(size, lane.GetComponent<BoxCollider>().size);
        Assert.Equal(size, back.GetComponent<BoxCollider>().size);
    }

    [Fact]
    public void SplitLaneRefusesShortOrLinkedLanes()
    {
        LaneComponent shortLane = Lane();
        shortLane.gameObject.SetActive(true);
        // A lane that is already short has nothing to split, so the call returns null.
        Assert.Null(shortLane.SplitLane());

        LaneComponent linked = Lane(true);
        linked.gameObject.SetActive(true);
        linked.neighborFrontLeft = shortLane;
        // Any front link stops the split; the assertion after it shows the lane is left long and
        // untouched.
        Assert.Null(linked.SplitLane());
        Assert.True(linked.isLongLane);
    }

    [Fact]
    public void GetMiddleLaneFindsTheRowsMiddleFromAnyColumn()
    {
        LaneComponent single = Lane(), left = Lane(), mid = Lane(), right = Lane();
        left.neighborRight = mid;
        mid.neighborLeft = left;
        mid.neighborRight = right;
        right.neighborLeft = mid;
        // A lane with no side neighbours is its own middle. From either edge, the search follows
        // the side links to the centre lane of a three-wide row.
        Assert.Same(single, single.GetMiddleLane());
        Assert.Same(mid, left.GetMiddleLane());
        Assert.Same(mid, mid.GetMiddleLane());
        Assert.Same(mid, right.GetMiddleLane());
    }

    [Fact]
    public void MarkAsDisposedSpreadsBackAndAcrossButSparesALongLaneSpanningAhead()
    {
        // With no delay the objects are destroyed within the single Host.Frame below, so the null
        // checks can see it.
        GameConfig.objectDestroyDelay = 0;
        LaneComponent lane = Lane(), behind = Lane(), right = Lane(), leftLong = Lane(true),
            front = Lane(), rightsLeftLong = Lane(true);
        lane.neighborBack = behind;
        behind.neighborFront = lane;
        lane.neighborFront = front;
        lane.neighborRight = right;
        right.neighborLeft = lane;
        lane.neighborLeft = leftLong; // long, its front-right is another lane: spared
        leftLong.neighborFrontRight = front;
        right.neighborRight = rightsLeftLong; // long, but its front-left points back at right
        rightsLeftLong.neighborFrontLeft = right;

        lane.MarkAsDisposed();
        // Unity destroys objects at the end of the frame, and a destroyed object then compares
        // equal to null, which is what the assertions rely on.
        Host.Frame();

        // The disposal reaches the lane behind, the right neighbour, and through it the long lane
        // whose front-left points back at right; it never reaches the lane ahead.
        Assert.True(lane == null && behind == null && right == null && rightsLeftLong == null);
        Assert.False(leftLong == null);
        Assert.False(front == null);
    }

    // ObstacleManager's flag index: jumpable 1, slideable 2, moving 4, and one hazard bit: front 16
    // (it wins over full-body), else full-body 32, else none 8.
    [Theory]
    [InlineData(true, false, false, true, false, 17)]
    [InlineData(false, true, true, false, true, 38)]
    [InlineData(true, true, false, true, true, 19)]
    [InlineData(false, false, false, false, false, 8)]
    public void ObstacleFlagsPickTheTableSlotTheTemplateAsksFor(bool jump, bool slide, bool moving, bool front, bool deadly, int slot)
    {
        // Slot numbers, traced: 17 is jumpable 1 plus front 16; 38 is slideable 2, moving 4 and
        // full-body 32; 19 is 1 plus 2 plus front 16, because front wins over full-body; with
        // nothing set, the slot is 8.
        var manager = new GameObject("OM").AddComponent<ObstacleManager>();
        GameObject prefab = Inactive("Prefab");
        var obstacle = prefab.AddComponent<Obstacle>();
        (obstacle.isJumpable, obstacle.isSlideable, obstacle.isMoving, obstacle.isFrontHazard, obstacle.isFullBodyHazard) = (jump, slide, moving, front, deadly);
        obstacle.isMiddleLane = false; // left and right only
        var template = new GameObject("Template").AddComponent<ObstacleTemplate>();
        (template.isJumpable, template.isSlideable, template.isMoving, template.isFrontHazard, template.isFullBodyHazard) = (jump, slide, moving, front, deadly);

        // The same flags sit on both the prefab's Obstacle and the template, so the slot the
        // prefab is filed under must be the slot the template asks for.
        manager.FilterObstacle(new[] { prefab });

        Assert.Equal(slot, manager.GetTemplateType(template));
        Assert.Same(prefab, Assert.Single(manager.filteredObstaclesL[slot]));
        Assert.Same(prefab, Assert.Single(manager.filteredObstaclesR[slot]));
        Assert.Empty(manager.filteredObstaclesM[slot]);
        // Across all 64 slots the left table holds the prefab exactly once, so filtering never
        // files a prefab under two slots.
        Assert.Equal(1, Enumerable.Range(0, 64).Sum(i => manager.filteredObstaclesL[i].Length));
        // The second argument picks a side table: -1 and 1 find the prefab in the left and right
        // lists, and 0 gives null because the middle list is empty.
        Assert.Same(prefab, manager.GetRandomObstacle(template, -1));
        Assert.Null(manager.GetRandomObstacle(template, 0));
        Assert.Same(prefab, manager.GetRandomObstacle(template, 1));
    }

    [Fact]
    public void FilterObstacleSkipsPlainObjectsAndHoldsBonusOnlyPrefabsUntilTheCompanionShowed()
    {
        var manager = new GameObject("OM").AddComponent<ObstacleManager>();
        GameObject plain = Inactive("Plain"), bonusOnly = Inactive("Bonus");
        // A GameObject without an Obstacle component is never filed. This one has an Obstacle but
        // is held back while the global flag set later in this test is false.
        bonusOnly.AddComponent<Obstacle>().onlyAfterJokowiShowed = true;

        manager.FilterObstacle(new[] { plain, bonusOnly });
        Assert.All(manager.filteredObstaclesM, slot => Assert.Empty(slot));

        // This is a static field, so setting it here carries over to any later code that reads it
        // in the same run.
        GameManager.isJokowiShowed = true;
        manager.FilterObstacle(new[] { plain, bonusOnly });
        // Slot 17, which is 1 plus 16, is where an Obstacle with untouched flags lands, and it
        // also goes into the middle table.
        Assert.Same(bonusOnly, Assert.Single(manager.filteredObstaclesM[17]));
    }

    // A lane whose templates are replaced through the real ObstacleManager by prefabs 3 units long.
    [Fact]
    public void CollectibleGridTypesFollowTheSpawnedObstacles()
    {
        new GameObject("LG").AddComponent<LaneGenerator>(); // Obstacle.Awake reads LaneGenerator.Instance
        var manager = new GameObject("OM").AddComponent<ObstacleManager>();
        // One prefab for each mix of jumpable and slideable, each 3 units long. Their grid marks
        // map as follows: jump only gives JUMPABLE, slide only gives SLIDEABLE, both give
        // PASSABLE, and neither gives NOT_AVAILABLE.
        var kinds = new (bool jump, bool slide)[] { (true, false), (false, true), (true, true), (false, false) };
        manager.FilterObstacle(kinds.Select(k =>
        {
            var go = new GameObject("Prefab");
            var o = go.AddComponent<Obstacle>();
            (o.isJumpable, o.isSlideable, o.obstacleLength) = (k.jump, k.slide, 3);
            // Each object goes through Host.MakePrefab before filtering, which is the form the
            // manager is given for spawning.
            return Host.MakePrefab(go);
        }).ToArray());
        // Templates are spaced every 5 units, starting at 5.5, and each one asks for the slot
        // matching the prefab with the same index.
        LaneComponent lane = Lane(false, false, 5.5f, 10.5f, 15.5f, 20.5f, 25.5f);
        for (int i = 0; i < 5; i++)
        {
            ObstacleTemplate t = Template(lane, i);
            (t.isJumpable, t.isSlideable, t.isFrontHazard) = i < 4 ? (kinds[i].jump, kinds[i].slide, true) : (true, false, true);
            if (i == 4) t.spawnChance = 0; // nothing spawned there
        }
        lane.gameObject.SetActive(true);

        // Initialize replaces the templates with prefabs from the manager, and the collectible
        // grid is built from what was actually spawned.
        lane.Initialize(0);

        var expected = Enumerable.Repeat(Grid.AVAILABLE, 30).ToArray();
        // A 3-unit obstacle at z 5.5 marks cells 3, 4 and 5, and each later one marks 5 cells
        // further on. Because nothing spawns at 25.5, cells 23 to 25 stay AVAILABLE.
        foreach (var (from, type) in new[] { (3, Grid.JUMPABLE), (8, Grid.SLIDEABLE), (13, Grid.PASSABLE), (18, Grid.NOT_AVAILABLE) })
            for (int g = from; g < from + 3; g++) expected[g] = type;
        Assert.Equal(expected, lane.collectibleComponent.gridTypes);
    }

    [Fact]
    public void CollectibleGridTypesOfAPitAreAllUnavailable()
    {
        LaneComponent pit = Lane(true, true);
        pit.gameObject.SetActive(true);
        pit.collectibleComponent.Initialize();
        // A pit marks every cell unavailable, one cell per unit of length, which gives 60 cells on
        // a long lane.
        Assert.Equal(Enumerable.Repeat(Grid.NOT_AVAILABLE, 60), pit.collectibleComponent.gridTypes);
    }

    // A press at the centre, one move by (dx, dy): more than 1080 / 15 = 72 pixels, and clearly
    // more vertical or horizontal, gives a direction.
    [Theory]
    [InlineData(0, 100, "up")]
    [InlineData(10, -100, "down")]
    [InlineData(-100, 20, "left")]
    [InlineData(73, 0, "right")]
    [InlineData(72, 0, "none")]
    [InlineData(80, 80, "none")]
    public void SwipeDirectionNeedsADistanceAndAMainAxis(float dx, float dy, string direction)
    {
        // Each swipe comes from two frames: the first frame presses, and the second moves the
        // still-held pointer by (dx, dy).
        var swipe = new GameObject("Swipe").AddComponent<InputSwipeDetector>();
        var centre = new Vector3(540, 960, 0);
        Host.SetMouse(true, centre);
        Host.Frame();
        Host.SetMouse(true, centre + new Vector3(dx, dy, 0));
        Host.Frame();
        // Checked in a fixed order, and at most one direction is expected to hold: 72 is not more
        // than the threshold, and 80 by 80 has no main axis.
        string seen = swipe.IsSwipeUp() ? "up" : swipe.IsSwipeDown() ? "down" : swipe.IsSwipeLeft() ? "left" : swipe.IsSwipeRight() ? "right" : "none";
        Assert.Equal(direction, seen);
    }

    [Fact]
    public void OneSwipePerPressReadOnce()
    {
        var swipe = new GameObject("Swipe").AddComponent<InputSwipeDetector>();
        var centre = new Vector3(540, 960, 0);
        Host.SetMouse(true, centre);
        Host.Frame();
        Host.SetMouse(true, centre + new Vector3(100, 0, 0));
        Host.Frame();
        Host.SetMouse(true, centre + new Vector3(100, 300, 0)); // still held: ignored
        Host.Frame();
        Assert.False(swipe.IsSwipeUp());
        // Once right has been read, the held pointer's later vertical move never turns into an up
        // swipe, and the first read uses the right swipe up, so a second read is false.
        Assert.True(swipe.IsSwipeRight());
        Assert.False(swipe.IsSwipeRight());
        Host.SetMouse(false, centre);
        Host.Frame();
        // Letting go of the pointer makes the detector ready for the next press.
        Assert.True(swipe.IsReady());
    }

    /// <summary>
    /// Encodes every pixel's own position: red is the column over 255 and green is the row over
    /// 255. Unity lays rows out from the bottom, so index i gives column i % w and row i / w, which
    /// can be read back exactly for sizes under 256.
    /// </summary>
    static Texture2D Coded(int w, int h)
    {
        var t = new Texture2D(w, h);
        var pixels = new Color[w * h];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color((i % w) / 255f, (i / w) / 255f, 0, 1);
        t.SetPixels(pixels);
        return t;
    }

    [Fact]
    public void ImageProcessorRotatesTheSnapIntoPortraitThenCropsAboveTheMiddle()
    {
        var go = new GameObject("Processor");
        var processor = go.AddComponent<ImageProcessor>();
        processor.camFeed = Inactive("Feed").AddComponent<CameraFeed>();
        processor.sourceImage = Coded(6, 4); // landscape 6 x 4
        processor.targetResultContainer = new GameObject("View").AddComponent<UITexture>();
        processor.targetResultContainer.SetDimensions(4, 6);
        processor.cropContainer = new GameObject("Crop").AddComponent<UITexture>();
        processor.cropContainer.SetDimensions(2, 2);

        processor.SnapPicture();
        // Three frames are allowed to pass before the result is read.
        Host.RunFrames(3);

        Texture2D result = processor.resultTexture;
        // The 6 by 4 landscape source becomes 4 wide and 6 high. The decoded colours show that
        // result pixel (x, y) comes from source column y and row 3 - x.
        Assert.Equal((4, 6), (result.width, result.height));
        Color[] r = result.GetPixels();
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 4; x++)
                Assert.Equal((y, 3 - x), (Mathf.RoundToInt(r[y * 4 + x].r * 255), Mathf.RoundToInt(r[y * 4 + x].g * 255))); // source (y, 3 - x)
        // The 2 by 2 crop sets its column offset to centre the width, (4 - 2) / 2 = 1, and starts
        // at row 6 / 2 = 3, taking rows 3 and 4.
        Color[] c = processor.croppedTexture.GetPixels();
        Assert.Equal(4, c.Length);
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 2; x++)
                Assert.Equal(r[(3 + y) * 4 + 1 + x], c[y * 2 + x]); // from column 1, row 3 (the middle) up
        Assert.Same(processor.croppedTexture, processor.cropContainer.mainTexture);
    }

    // scale 2: the base has twice the layout's pixels, and every one inside the rectangle takes the face.
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 1)]
    [InlineData(false, 2)]
    public void ImageCombinerBlendsTheFaceThroughTheCoversHoles(bool monochrome, int scale)
    {
        ImageCombiner.ORI_WIDTH = ImageCombiner.ORI_HEIGHT = 8 / scale; // a layout unit is `scale` base pixels
        var combiner = new GameObject("Combiner").AddComponent<ImageCombiner>();
        combiner.isFaceMonochrome = monochrome;
        var cover = new Texture2D(8, 8);
        var coverPix = new Color[64];
        // The cover is opaque red, except that its alpha depends on the column: 0 in columns 0 to
        // 3, 0.5 in column 4, and 1 in columns 5 to 7. This gives fully open, half open and closed
        // areas.
        for (int i = 0; i < 64; i++) coverPix[i] = new Color(1, 0, 0, (i % 8) < 4 ? 0 : (i % 8) == 4 ? 0.5f : 1);
        cover.SetPixels(coverPix);
        var face = new Texture2D(8, 8); // twice the rectangle: every other pixel is taken
        var facePix = new Color[64];
        // The face is a single colour, apart from face pixel (2, 2), whose alpha is 0.4.
        for (int i = 0; i < 64; i++) facePix[i] = new Color(0, 0.5f, 1, i == 2 * 8 + 2 ? 0.4f : 1);
        face.SetPixels(facePix);

        // The rectangle is given in layout units, so at scale 2 it becomes x 1.3, y 1, width 2 and
        // height 2, which is the same base area of x 2.6, y 2, width 4 and height 4. Its x start
        // of 2.6 covers base column 2 onward.
        Color[] o = combiner.Combine(cover, face, new Rect { x = 2.6f / scale, y = 2 / scale, width = 4 / scale, height = 4 / scale }).GetPixels();

        // Standard luma weights applied to the face colour (0, 0.5, 1) give 0.2935 + 0.114 =
        // 0.4075 for each grey channel.
        float gs = 0.299f * 0 + 0.587f * 0.5f + 0.114f * 1;
        Color f = monochrome ? new Color(gs, gs, gs, 1) : new Color(0, 0.5f, 1, 1);
        Color red = new Color(1, 0, 0, 1);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
            {
                bool inside = x >= 2 && x < 6 && y >= 2 && y < 6 && !(x == 3 && y == 3); // (3,3) samples the 0.4 alpha pixel
                // Inside the rectangle, where the cover is transparent (x < 4) the face shows,
                // where the cover is opaque (x > 4) it stays red, and column 4 is an even mix. All
                // output is expected to be fully opaque.
                Color want = !inside || x > 4 ? red : x < 4 ? f : (red + f) * 0.5f;
                want.a = 1;
                Color got = o[y * 8 + x];
                Assert.True(Mathf.Abs(got.r - want.r) + Mathf.Abs(got.g - want.g) + Mathf.Abs(got.b - want.b) + Mathf.Abs(got.a - want.a) < 0.02f,
                    $"({x},{y}) {got.r},{got.g},{got.b},{got.a}");
            }
    }

    // Covers chained prev <-> next; removing one reshapes its neighbours: one with nothing on its far
    // side goes too, the others become a start or end piece (keeping their one trigger box). When
    // the head goes that way, the strip after the removed one heads the chain.
    [Fact]
    public void GroundCoverRemovalReshapesOrRemovesTheNeighbours()
    {
        var env = new GameObject("Env").AddComponent<EnvironmentGenerator>();
        var theme = new GameObject("Theme").AddComponent<ThemeSet>();
        theme.groundCoverStarts = new[] { Host.MakePrefab(new GameObject("Start")) };
        theme.groundCoverParts = new[] { Host.MakePrefab(new GameObject("Part")) };
        theme.groundCoverEnds = new[] { Host.MakePrefab(new GameObject("End")) };
        var covers = new GroundCover[7];
        for (int i = 0; i < 7; i++)
        {
            covers[i] = new GameObject("Cover " + i).AddComponent<GroundCover>();
            // Cover 0 is made a start piece, cover 6 an end piece, and the five in between are
            // middle pieces, all built from the one theme.
            covers[i].Initialize(i == 0 ? GroundCover.Type.START : i == 6 ? GroundCover.Type.END : GroundCover.Type.MID, theme);
            if (i > 0) (covers[i].prevCover, covers[i - 1].nextCover) = (covers[i - 1], covers[i]);
        }
        // The test never assigns firstGroundCover, yet the environment already points at cover 0
        // as the head.
        Assert.Same(covers[0], env.firstGroundCover);

        covers[0].RemoveCover(); // the head: the next one becomes the head and a start piece
        Host.Frame();
        // The assertion after the removal shows cover 1 has swapped its visual for a new instance
        // of the theme's start prefab.
        Assert.True(covers[0] == null);
        Assert.Same(covers[1], env.firstGroundCover);
        Assert.Null(covers[1].prevCover);
        Assert.Equal("Start(Clone)", covers[1].visual.name);
        // Reshaping into a start piece leaves cover 1 with only one BoxCollider.
        Assert.Single(covers[1].GetComponents<BoxCollider>());

        covers[2].RemoveCover(); // the head 1 has nothing before it and goes too; 3 becomes the head
        Host.Frame();
        Assert.True(covers[1] == null && covers[2] == null);
        Assert.Same(covers[3], env.firstGroundCover);
        Assert.Equal("Start(Clone)", covers[3].visual.name);

        covers[5].RemoveCover(); // 4 becomes an end piece; 6 has nothing after it and goes too
        Host.Frame();
        Assert.True(covers[5] == null && covers[6] == null);
        Assert.Null(covers[4].nextCover);
        Assert.Equal("End(Clone)", covers[4].visual.name);
        Assert.Same(covers[3], covers[4].prevCover);
    }
}
