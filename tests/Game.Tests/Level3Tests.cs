/*
 * Plays SceneLevel3 and checks its tools, popups and two drawing tools using EngineHost's
 * simulated clicks, drags, mouse and clock. xUnit builds a new Level3Tests for each test, so the
 * constructor registers the level's prefabs and scene factory before every test. Most tests begin
 * with StartLevel, drop bench items on the model's named spots, and assert on sounds played,
 * particles emitted, objects shown or hidden, and unlock state. The last two tests build a brush
 * and a sponge on their own, without the scene. Positions are given in world space and converted
 * to screen points for every drag.
 */
using System;
using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;

public class Level3Tests : GameTest {
    public Level3Tests() {
        Scenes.RegisterLevel3();
    }

    /// <summary>
    /// Loads SceneLevel3 and plays it to the first bench: the storyboard closes by itself, the
    /// scene lock's popup asks for a video, the test's own answer unlocks it, the story runs.
    /// </summary>
    static MakeupManager StartLevel() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("SceneLevel3");
        RunUntil(() => Find<IapPopUp>() != null);
        EngineHost.Run(0.1f);
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        Assert.Equal("ShowRewardVideo", PluginManager.Instance.Calls.Last());
        PluginManager.Instance.AnswerVideo(true);
        MakeupManager m = MakeupManager.Instance;
        RunUntil(() => m.uiController.benchFirst.activeSelf);
        EngineHost.Run(2f);
        return m;
    }

    /// <summary>
    /// Marks every BenchTool in the current bench done, 1.5 s apart. The true argument includes
    /// inactive tools, so hidden second steps (ToolMiLa2, ToolMianMo2) are marked too: seven tools
    /// on the first bench and one on the second. The list is read once, so a bench switch during
    /// the loop doesn't change it.
    /// </summary>
    static void DoneAll(MakeupUIController ui) {
        foreach (BenchTool tool in ui.layerBench.GetComponentsInChildren<BenchTool>(true)) {
            ui.SetToolDone(tool);
            EngineHost.Run(1.5f);
        }
    }

    /// <summary>
    /// Searches whichever bench layerBench points to at the time, which is the second bench after
    /// the switch.
    /// </summary>
    static BenchTool Tool(MakeupUIController ui, string name) {
        return ui.layerBench.GetComponent<BenchKit>().GetTool(name);
    }

    [Fact]
    public void LevelRunsFromTheLockThroughBothBenchesToTheMap() {
        MakeupManager m = StartLevel();
        MakeupUIController ui = m.uiController;
        Assert.Contains(GameKit.STUDIONAME + "core_makeup", ModuleManager.Instance.EnteredModules);
        Assert.True(Played("storyboard/3") && Played("UI/KeyUnlock") && Played("lv3/1"));
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("SceneLevel3"));
        Assert.False(ui.benchSecond.activeSelf);

        // Finishing the first bench should play the star sound; after lv3/8, layerBench becomes
        // the second bench and the first is hidden.
        DoneAll(ui);
        Assert.True(Played("UI/star_shine"));
        RunUntil(() => Played("lv3/8"));
        Assert.Same(ui.benchSecond, ui.layerBench);
        Assert.True(ui.benchSecond.activeSelf);
        Assert.False(ui.benchFirst.activeSelf);

        DoneAll(ui);
        RunUntil(() => Find<StoryBoardPopup>() != null);
        Assert.False(ui.benchSecond.activeSelf);
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Played("UI/MagicWand"));
        Assert.Contains("LevelFinish", EngineHost.Particles);
        // The end storyboard's "after" slot gets a copy of the model as its first child. The copy
        // keeps LayerMakeup but has no PreloadKit, while the live model keeps its own PreloadKit.
        Transform after = Find<StoryBoardPopup>().bg.transform.Find("after");
        Transform clone = after.GetChild(0);
        Assert.NotNull(clone.Find("LayerMakeup"));
        Assert.Empty(clone.GetComponentsInChildren<PreloadKit>(true));
        Assert.NotEmpty(m.viewController.layerModel.GetComponentsInChildren<PreloadKit>(true));
        // After the storyboard, the map loads and GameData holds the makeup model copy.
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
        Assert.NotNull(GameData.Instance.GetObject(ModelInfo.CLONE_MODEL_MAKEUP));
    }

    /// <summary>
    /// Camera.main maps a world point to pixels; converting to Vector2 drops the depth component.
    /// </summary>
    static Vector2 Screen(Vector3 world) {
        return Camera.main.WorldToScreenPoint(world);
    }

    static Vector3 At(MakeupViewController v, string path) {
        return v.layerModel.transform.Find(path).position;
    }

    static GameObject Item(MakeupUIController ui, string name) {
        return ui.layerBench.GetComponent<BenchKit>().GetItem(name);
    }

    /// <summary>
    /// Drags from the tool's current position rather than a fixed home, then advances the clock by
    /// wait seconds (0.6 by default).
    /// </summary>
    static void DropAt(GameObject tool, Vector3 world, float wait = 0.6f) {
        EngineHost.Drag(tool, Screen(tool.transform.position), Screen(world));
        EngineHost.Run(wait);
    }

    /// <summary>
    /// Used for tools that need several strokes: up to 15 drops of 0.1 s each, stopping as soon as
    /// done holds, then RunUntil waits for the rest. For example, if done turns true after the
    /// third drop, the loop exits at i = 3.
    /// </summary>
    static void DropUntil(GameObject tool, Vector3 world, Func<bool> done) {
        for (int i = 0; i < 15 && !done(); i++) {
            DropAt(tool, world, 0.1f);
        }
        RunUntil(done);
    }

    [Fact]
    public void TweezersPluckSixBrowsOntoTheTrayAndADropElsewhereReturns() {
        MakeupManager m = StartLevel();
        MakeupViewController v = m.viewController;
        GameObject tweezers = Item(m.uiController, "ToolMeiMaoJia");
        Vector3 home = tweezers.transform.position;
        // (3, -1) is away from every spot the tweezers target, so the drop must send them back
        // home.
        DropAt(tweezers, new Vector3(3f, -1f, 0));
        Assert.Equal(home, tweezers.transform.position);
        Vector3[] brows = Enumerable.Range(0, 6).Select(i => At(v, "Brow" + i + "/collider_brow" + i)).ToArray();
        foreach (Vector3 brow in brows) {
            // Each brow is plucked (the hold image shows) and then dropped on the tray, so the
            // tray ends with one child per brow.
            DropAt(tweezers, brow);
            Assert.True(v.imgMeiMaoJiaHold.gameObject.activeSelf);
            DropAt(tweezers, At(v, "collider_tuopan"));
        }
        RunUntil(() => Tool(m.uiController, "ToolMeiMaoJia").IsDone);
        Assert.Equal(6, v.kitTuoPan.transform.childCount);
        Assert.True(Played("effect/tape") && (Played("lv3/4") || Played("lv3/5")));
        Assert.Equal(home, tweezers.transform.position);
        Assert.False(v.arrowLeft.activeSelf || v.arrowRight.activeSelf);
    }

    [Fact]
    public void AcneToolOpensThePopupWhereATapSqueezesTheSpot() {
        MakeupManager m = StartLevel();
        GameObject tool = Item(m.uiController, "ToolDouDou");
        // The 1 s wait lets the popup open; the tool stays hidden while the popup is up and comes
        // back once the squeeze is done.
        DropAt(tool, m.viewController.acnes[0].transform.position, 1f);
        AcnePopup popup = Find<AcnePopup>();
        Assert.Same(m.viewController.acnes[0].transform, popup.scaleCenter);
        Assert.False(tool.activeSelf);
        EngineHost.Click(popup.glass.gameObject);
        Assert.True(Played("effect/pimple_squezz"));
        Assert.True(popup.animAcne.gameObject.activeSelf);
        RunUntil(() => Tool(m.uiController, "ToolDouDou").IsDone);
        // Any one of the three reaction sounds is accepted.
        Assert.Contains(EngineHost.Sounds, s => s == "effect/acne/12" || s == "effect/acne/ouch" || s == "effect/acne/ow");
        Assert.True(tool.activeSelf);
        Assert.False(m.viewController.acnes[0].activeSelf);
        EngineHost.Run(0.5f);
        Assert.Null(Find<AcnePopup>());
    }

    [Fact]
    public void WaxMaskClipAndPowderEachMarkTheirBenchTool() {
        MakeupManager m = StartLevel();
        MakeupUIController ui = m.uiController;
        MakeupViewController v = m.viewController;
        // The first wax step is rubbed until ToolMiLa2 appears, after which the hidden wax sprite
        // shows at full alpha; the second step needs only one drop.
        DropUntil(Item(ui, "ToolMiLa"), At(v, "collider_lip"), () => Item(ui, "ToolMiLa2").activeSelf);
        Assert.False(Item(ui, "ToolMiLa").activeSelf);
        Assert.Equal(1f, v.spriteChunMaoMiLa.color.a);
        DropAt(Item(ui, "ToolMiLa2"), At(v, "collider_lip"));
        RunUntil(() => Tool(ui, "ToolMiLa2").IsDone);
        Assert.False(v.spriteChunMao.gameObject.activeSelf);

        // The mask also takes two rubbed steps, with the ticking sound between them, and ends with
        // the mask sprite at alpha 0.
        DropUntil(Item(ui, "ToolMianMo"), At(v, "collider_face"), () => Item(ui, "ToolMianMo2").activeSelf);
        Assert.True(Played("effect/ticking"));
        DropUntil(Item(ui, "ToolMianMo2"), At(v, "collider_face"), () => Tool(ui, "ToolMianMo2").IsDone);
        Assert.Equal(0f, v.spriteMask.color.a);

        // The clip needs two drops, onto the teeth and then onto the tray, after which YaTao is
        // found under TuoPanYaTao.
        GameObject clip = Item(ui, "ToolYaTaoJia");
        DropAt(clip, At(v, "YaTao/collider_teeth"));
        DropAt(clip, At(v, "collider_tuopan"));
        RunUntil(() => Tool(ui, "ToolYaTaoJia").IsDone);
        Assert.True(Played("effect/scale"));
        Assert.Equal(v.kitTuoPanYaTao.transform, v.layerModel.transform.Find("TuoPanYaTao/YaTao").parent);

        DropUntil(Item(ui, "ToolSanFen"), At(v, "collider_cheek"), () => Tool(ui, "ToolSanFen").IsDone);
        Assert.Equal(0f, v.spriteQueBan.color.a);
        Assert.False(ui.layerSidebar.activeSelf);
    }

    [Fact]
    public void ASidebarToolDroppedOffTargetOpensTheSidebarExceptTheLipCase() {
        MakeupManager m = StartLevel();
        MakeupUIController ui = m.uiController;
        // Both items are dropped at the origin; only ToolLip opens the sidebar, and it also hides
        // the first bench.
        DropAt(Item(ui, "LipDiy1"), Vector3.zero, 1f);
        Assert.False(ui.layerSidebar.activeSelf);
        DropAt(Item(ui, "ToolLip"), Vector3.zero, 1f);
        Assert.True(ui.layerSidebar.activeSelf);
        Assert.False(ui.benchFirst.activeSelf);
    }

    /// <summary>
    /// Only active buttons are searched, since the include-inactive flag isn't passed; First throws
    /// if no button has that name.
    /// </summary>
    static GameObject Icon(EyeShadowPopupController popup, string name) {
        return popup.GetComponentsInChildren<ToolIconButton>().First(b => b.name == name).gameObject;
    }

    /// <summary>
    /// Presses at world, moves to `to` while held, then releases, allowing 0.1 s for each step, to
    /// make one painted stroke.
    /// </summary>
    static void Paint(Vector3 world, Vector3 to) {
        EngineHost.SetMouse(Screen(world), true);
        EngineHost.Run(0.1f);
        EngineHost.SetMouse(Screen(to), true);
        EngineHost.Run(0.1f);
        EngineHost.SetMouse(Screen(to), false);
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void EyeShadowPopupPaintsInSidebarColoursAndPutsTheLayerOnBothEyes() {
        MakeupManager m = StartLevel();
        MakeupUIController ui = m.uiController;
        // Reaching the eye shadow tool requires finishing the first bench and waiting for lv3/8.
        DoneAll(ui);
        RunUntil(() => Played("lv3/8"));
        EngineHost.Run(1f);
        DropAt(Item(ui, "ToolYanYing"), At(m.viewController, "collider_eye"));
        Assert.True(Played("lv3/9"));
        EyeShadowPopupController popup = Find<EyeShadowPopupController>();
        EngineHost.Run(1.5f);
        // Three registered colours plus reset make four buttons; Item_2 is locked, Item_3 is not,
        // and the pen starts at the first colour.
        Assert.Equal(4, popup.GetComponentsInChildren<ToolIconButton>().Count(b => b.name.StartsWith("Item_")));
        Assert.NotNull(Icon(popup, "Item_2").transform.Find("lockImg"));
        Assert.Null(Icon(popup, "Item_3").transform.Find("lockImg"));
        Assert.Equal((Color)new Color32(255, 31, 42, 255), popup.painter.penColor);

        EngineHost.Click(Icon(popup, "Item_3"));
        Assert.Equal((Color)new Color32(66, 53, 251, 255), popup.painter.penColor);
        // Tapping the locked colour leaves the pen unchanged, and 0.5 s later the purchase popup
        // is there.
        EngineHost.Click(Icon(popup, "Item_2"));
        Assert.True(Played("UI/button_common"));
        Assert.Equal((Color)new Color32(66, 53, 251, 255), popup.painter.penColor);
        // Paying in the popup the locked icon opened unlocks it in the open sidebar.
        EngineHost.Run(0.5f);
        EngineHost.Click(Find<IapPopUp>().btnBuy.gameObject);
        Assert.Equal("Purchase:" + UnlockManager.all_content, PluginManager.Instance.Calls.Last());
        PluginManager.Instance.AnswerPurchase(true);
        EngineHost.Run(0.1f);
        // Paying unlocks Item_2 in the sidebar that is already open, without reopening it.
        Assert.Null(Icon(popup, "Item_2").transform.Find("lockImg"));
        EngineHost.Click(Icon(popup, "Item_2"));
        Assert.Equal((Color)new Color32(251, 38, 170, 255), popup.painter.penColor);
        Paint(popup.painter.transform.position, popup.painter.transform.position + Vector3.right);
        Assert.True(popup.painter.CoveredShare() > 0f);
        // Reset clears the canvas and sets the pen back to the first colour; the next stroke
        // ensures the layer isn't empty when the popup closes.
        EngineHost.Click(Icon(popup, "Item_reset"));
        Assert.Equal(0f, popup.painter.CoveredShare());
        Assert.Equal((Color)new Color32(255, 31, 42, 255), popup.painter.penColor);
        Paint(popup.painter.transform.position, popup.painter.transform.position + Vector3.up);

        // Two stickers from the decoration tab: one dropped on the UI-layer eye area stays, one
        // dropped off it shrinks away.
        EngineHost.Click(popup.transform.Find("BtnDecoration").gameObject);
        EngineHost.Run(1f);
        EngineHost.Click(Icon(popup, "Item_1"));
        EngineHost.Click(Icon(popup, "Item_1"));
        EngineHost.Run(0.1f);
        // Child 0 is the Sticker spot the scene builder put in the container, so the two tapped
        // stickers are children 1 and 2.
        Transform decos = popup.decorationContainer, kept = decos.GetChild(1), dropped = decos.GetChild(2);
        Assert.Equal(3, decos.childCount);
        MouseDrag(kept.position, popup.transform.Find("EyeArea").position);
        MouseDrag(dropped.position, dropped.position + Vector3.down * 3);
        EngineHost.Run(0.2f);
        // `dropped` converts to false once Unity has destroyed the object, because
        // UnityEngine.Object overloads the bool conversion.
        Assert.True(kept && !dropped && kept.localScale == Vector3.one);

        GameObject layer = popup.layerEyeShadow;
        float painted = popup.painter.CoveredShare();
        Assert.True(painted > 0f);
        // Closing finishes the tool. The painted layer itself becomes the first child of the
        // model's eye-shadow node and a copy becomes the second, both with the same coverage, and
        // the layer's collider is switched off.
        EngineHost.Click(popup.transform.Find("BtnClose").gameObject);
        RunUntil(() => Tool(ui, "ToolYanYing").IsDone);
        EngineHost.Run(0.5f);
        Transform eyes = m.viewController.layerEyeShadow;
        Assert.Equal(2, eyes.childCount);
        Assert.Same(layer.transform, eyes.GetChild(0));
        Assert.Equal(painted, layer.GetComponentInChildren<RenderTexturePainter>().CoveredShare());
        Assert.Equal(painted, eyes.GetChild(1).GetComponentInChildren<RenderTexturePainter>().CoveredShare());
        Assert.False(layer.GetComponentInChildren<Collider2D>().enabled);
        // A Together particle must be emitted under a derived name, not the bare one.
        Assert.Contains(EngineHost.Particles, p => p.StartsWith("Together") && p != "Together");
        Assert.Null(GameData.Instance.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK));

        // The finished model in the end storyboard shows the paint on both eyes.
        RunUntil(() => Find<StoryBoardPopup>() != null);
        // Both painters in the storyboard's copy of the model must show the same coverage as the
        // popup's painter.
        RenderTexturePainter[] shown = Find<StoryBoardPopup>().bg.transform.Find("after").GetComponentsInChildren<RenderTexturePainter>();
        Assert.Equal(new[] { painted, painted }, shown.Select(p => p.CoveredShare()));
    }

    // Presses the mouse at the first point, moves through the others a frame each, releases.
    static void MouseDrag(params Vector3[] path) {
        foreach (Vector3 p in path) {
            EngineHost.SetMouse(Screen(p), true);
            EngineHost.Step(1 / 60f);
        }
        // The path needs at least one point, since the release reads the last one; 0.5 s then runs
        // after the release.
        EngineHost.SetMouse(Screen(path[path.Length - 1]), false);
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Zigzags from `from` across a 1 × 0.8 strip around centre. Rows y = -0.4, -0.2, 0, 0.2 and
    /// 0.4 are each visited left (x - 0.5) then right (x + 0.5), giving 11 points. The 0.41 bound
    /// keeps the last row despite float rounding in the repeated 0.2 additions.
    /// </summary>
    static Vector3[] Sweep(Vector3 from, Vector3 centre) {
        var path = new System.Collections.Generic.List<Vector3> { from };
        for (float y = -0.4f; y <= 0.41f; y += 0.2f) {
            path.Add(centre + new Vector3(-0.5f, y));
            path.Add(centre + new Vector3(0.5f, y));
        }
        return path.ToArray();
    }

    /// <summary>
    /// Builds a top-level draggable sprite at `at` and adds T last, so its collider and SpriteDrag
    /// siblings already exist when T is added.
    /// </summary>
    static T DragTool<T>(string name, Vector3 at) where T : Component {
        GameObject go = Scenes.Node(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SpriteDrag));
        go.transform.position = at;
        return go.AddComponent<T>();
    }

    [Fact]
    public void ScribbleCompletesOnlyWhenEveryPainterReachesTheRate() {
        // Two 1 × 1 painters at (0, 0) and (0, 2), each with its own checker.
        var painters = new[] { Vector3.zero, new Vector3(0, 2) }.Select(p => {
            GameObject go = Scenes.Node("Painter", null, typeof(RenderTexturePainter), typeof(PaintCompleteChecker));
            go.transform.position = p;
            go.GetComponent<RenderTexturePainter>().canvasSize = Vector2.one;
            return go.GetComponent<RenderTexturePainter>();
        }).ToArray();
        Vector3 home = new Vector3(2, -2);
        SpriteScribbleTool tool = DragTool<SpriteScribbleTool>("Brush", home);
        tool.painters = painters;
        float progress = 0;
        int completed = 0;
        tool.onProgress = p => progress = p;
        tool.onComplete = () => completed++;
        EngineHost.Step(1 / 60f);

        // Sweeping the first painter fills its checker, but overall progress reaches only about
        // 0.6, so nothing completes.
        MouseDrag(Sweep(home, Vector3.zero));
        Assert.Equal(1f, painters[0].GetComponent<PaintCompleteChecker>().Progress);
        Assert.Equal(0, completed);
        Assert.InRange(progress, 0.55f, 0.65f);
        // A short stroke on the second painter stays under checkOverRate, and completion requires
        // every painter to be over it.
        MouseDrag(tool.transform.position, new Vector3(0, 1.6f), new Vector3(0.2f, 2f));
        Assert.Equal(0, completed);
        Assert.True(painters[1].GetComponent<PaintCompleteChecker>().Progress < tool.checkOverRate);

        // Once the second painter is swept too, onComplete fires exactly once and the brush
        // returns home with dragging turned off.
        MouseDrag(Sweep(tool.transform.position, new Vector3(0, 2)));
        Assert.Equal(1, completed);
        Assert.Equal(home, tool.transform.position);
        Assert.False(tool.GetComponent<SpriteDrag>().canDrag);
    }

    [Fact]
    public void FoamCoversTheCheckPointsToTheRateThenWashesClean() {
        // Four check points at the corners of a unit square, on a 50 × 50 grid, with the sponge
        // set to complete at a rate of 0.75.
        ScribbleCheckData data = ScriptableObject.CreateInstance<ScribbleCheckData>();
        data.checkPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) });
        data.gridSize = new Vector2(50, 50);
        Vector3 home = new Vector3(2, -2);
        SpriteFoamTool tool = DragTool<SpriteFoamTool>("Sponge", home);
        tool.checkData = data;
        tool.addFoamCompleteRate = 0.75f;
        tool.foamPrefab = new GameObject("Foam").transform;
        tool.foamAddContainer = new GameObject("Foams").transform;
        tool.addFoamSoundPath = "effect/foam";
        float progress = 0;
        int completed = 0;
        tool.onProgress = p => progress = p;
        tool.onComplete = () => completed++;
        EngineHost.Step(1 / 60f);

        // Passing over two points adds two foams and reports 0.75 progress, which is still short
        // of completion.
        MouseDrag(home, new Vector3(0, 0), new Vector3(1, 0));
        Assert.Equal(2, tool.foamAddContainer.childCount);
        Assert.Equal(0.75f, progress);
        Assert.Equal(0, completed);
        Assert.True(Played("effect/foam"));
        // Covering the remaining points adds one more foam, three in all, completes once, and
        // sends the sponge home.
        MouseDrag(tool.transform.position, new Vector3(0, 1), new Vector3(1, 1));
        Assert.Equal(3, tool.foamAddContainer.childCount);
        Assert.Equal(1, completed);
        Assert.Equal(home, tool.transform.position);
        Assert.False(tool.IsCleanOver());
        // Removing foam at each check point with 0.3 washes the face clean and sets progress to 1.
        foreach (Vector2 p in data.checkPoints) {
            tool.RemoveFoam(p, 0.3f);
        }
        Assert.True(tool.IsCleanOver());
        Assert.Equal(1f, progress);
    }
}
