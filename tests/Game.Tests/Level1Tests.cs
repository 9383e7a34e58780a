/*
 * Drives the training level with EngineHost's simulated time and input, then checks sounds,
 * particles, animations and saved progress. The constructor registers the scene builder;
 * StartAtBench builds the scene directly and waits for the bench. Pick and BackAtBenchWithTool
 * bracket each exercise test. Pick taps a tool and steps through the fade, the tips and the
 * countdown. BackAtBenchWithTool waits for the done badge and checks the return to the bench.
 * Between them, the tests feed timed clicks, presses and taps for the treadmill, dumbbell and
 * rope. Other facts cover the full run from storyboard to map, and the badges with the
 * prerequisite check.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class Level1Tests : GameTest {
    public Level1Tests() {
        // xUnit creates a new instance for every test, so the builder is registered again before
        // each one.
        Scenes.RegisterLevel1();
    }

    static BodyManager StartAtBench() {
        BodyManager m = Scenes.Level1();
        // Waits until the bench is shown with the menu open, then runs one more simulated second
        // before handing the manager back.
        RunUntil(() => m.uiController.layerBench.activeSelf && m.uiController.kitMenu.IsOpen);
        EngineHost.Run(1f);
        return m;
    }

    [Fact]
    public void LevelRunsFromStoryboardThroughBenchToMap() {
        BodyManager m = Scenes.Level1();
        // The storyboard popup is not created by the builder, so it is looked up by type once the
        // level opens it.
        RunUntil(() => Find<StoryBoardPopup>() != null);
        StoryBoardPopup board = Find<StoryBoardPopup>();
        Assert.Equal(GameKit.STUDIONAME + "noncore_training", ModuleManager.Instance.EnteredModules.Last());
        RunUntil(() => Played("storyboard/1"));
        Assert.Equal("Assets/Preloads/Texture/storyboard/text.png", board.txtInfo.texture.name);
        Assert.False(m.uiController.layerBench.activeSelf);
        // Unity's overloaded equality makes a destroyed popup compare equal to null, so this waits
        // for the board to close; the next check puts that between 5 and 6.5 seconds of game time.
        RunUntil(() => board == null);
        Assert.InRange(Time.time, 5f, 6.5f);
        RunUntil(() => m.uiController.layerBench.activeSelf && m.uiController.kitMenu.IsOpen);
        RunUntil(() => Played("lv1/1"));
        Assert.Equal(BaseStoryView.EStoryStep.MAX, m.storyController.nextStep);

        // SetToolDone marks each tool finished directly, without playing its exercise, with 1.2 s
        // of game time between calls.
        foreach (string tool in new[] { "ToolPaoBu", "ToolYaLing", "ToolTiaoSheng" }) {
            m.uiController.SetToolDone(tool);
            EngineHost.Run(1.2f);
        }
        RunUntil(() => Played("UI/MagicWand"));
        // Finishing level 1 raises the unlocked map to 2, both in SharedData and in UnlockManager,
        // and counts one completed level.
        Assert.Equal(2, GameData.SharedData["UnlockedMap"]);
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Contains("LevelFinish", EngineHost.Particles);
        RunUntil(() => Played("storyboardend/1"));
        GameObject end = GameObject.Find("StoryBoardEndPopup");
        RunUntil(() => Loading.current != null);
        Assert.Equal(Vector3.one, end.transform.localScale); // kept open until the map loads
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
    }

    // Taps a bench tool: white fade, tips, tips button, counter.
    static BodyViewController Pick(BodyManager m, string tool, int tipIndex) {
        // tipIndex selects the tip child expected for this tool. The counter check needs Pick to
        // run only once per test, because it compares every counter sound played so far, which
        // must be exactly counter/2, counter/1, counter/0 in that order.
        BodyViewController v = m.viewController;
        EngineHost.Click(GameObject.Find(tool));
        Image fade = GameObject.Find("TransitionFade").GetComponent<Image>();
        // Only the RGB channels are compared; the fade's alpha is not checked.
        Assert.Equal((Color.white.r, Color.white.g, Color.white.b), (fade.color.r, fade.color.g, fade.color.b));
        RunUntil(() => v.layerTips.activeSelf);
        Assert.True(v.rtTranTips.GetChild(tipIndex).gameObject.activeSelf);
        EngineHost.Click(v.btnTips.gameObject);
        Assert.False(v.layerTips.activeSelf);
        RunUntil(() => !v.layerCounter.activeSelf);
        Assert.Equal(new[] { "counter/2", "counter/1", "counter/0" }, EngineHost.Sounds.Where(x => x.StartsWith("counter/")).ToArray());
        EngineHost.Run(0.1f);
        return v;
    }

    static void BackAtBenchWithTool(BodyManager m, string tool) {
        // Waits for both the done flag and the tool's [done] child, found by path under the
        // bench's Tools node, to reach scale one.
        RunUntil(() => m.uiController.IsToolDone(tool) && m.uiController.layerBench.transform.Find("Tools/" + tool + "/[done]").localScale == Vector3.one);
        Assert.Contains("QuanPing", EngineHost.Particles);
        Assert.True(Played("UI/magic"));
        Assert.True(m.uiController.layerBench.activeSelf);
        Assert.Equal("moren_huxidonghua", m.viewController.animPlayer.animation.lastAnimationName);
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void TreadmillCountsAlternateTapsUntilDone() {
        BodyManager m = StartAtBench();
        // Sets the run clip to 0.2 s of game time in the host.
        EngineHost.AnimationLengths["run"] = 0.2f;
        BodyViewController v = Pick(m, "ToolPaoBu", 0);
        Assert.True(v.btnLeft.gameObject.activeSelf);
        // A first tap on the right only switches to run_huxidonghua without the running effect;
        // two left taps then start the run animation.
        EngineHost.Click(v.btnRight.gameObject);
        EngineHost.Run(0.3f);
        Assert.Equal("run_huxidonghua", v.animPlayer.animation.lastAnimationName);
        Assert.False(Played("effect/running"));
        EngineHost.Click(v.btnLeft.gameObject);
        EngineHost.Click(v.btnLeft.gameObject);
        Assert.Equal("run", v.animPlayer.animation.lastAnimationName);
        EngineHost.Run(0.5f);
        // Progress is counted steps over 50: after the first counted step it is 1/50 = 0.02, and
        // the 49 alternating taps below bring it to 50/50 = 1.
        Assert.Equal(1f / 50, v.proHeart.fillAmount, 3);
        bool hinted = false;
        for (int i = 1; i < 50; i++) {
            // Odd i taps right and even i taps left, so each tap alternates with the one before,
            // starting after the left tap above; 7 frames at 60 fps (about 0.117 s) pass between
            // taps.
            EngineHost.Click((i % 2 == 1 ? v.btnRight : v.btnLeft).gameObject);
            for (int f = 0; f < 7; f++) {
                EngineHost.Step(1f / 60);
                // Sampled every frame, so a hint shown for even a single frame is caught.
                hinted |= m.uiController.itemHandTip.gameObject.activeSelf;
            }
        }
        Assert.False(hinted); // no hint while the player keeps running
        Assert.Equal(1f, v.proHeart.fillAmount, 3);
        Assert.True(Played("effect/running"));
        BackAtBenchWithTool(m, "ToolPaoBu");
    }

    // Presses on the model, holds and releases.
    static void Lift(float hold) {
        // Presses at the screen point of the world origin, holds for the given game time,
        // releases, then waits 1.2 s for the result to play out.
        Vector3 at = Camera.main.WorldToScreenPoint(Vector3.zero);
        EngineHost.SetMouse(at, true);
        EngineHost.Run(hold);
        EngineHost.SetMouse(at, false);
        EngineHost.Run(1.2f);
    }

    [Fact]
    public void DumbbellCountsReleasesInsideTheWindow() {
        BodyManager m = StartAtBench();
        // The lift clip is set to 1.5 s. The times in the comments below are a quarter of each
        // hold: 1 gives 0.25, 2.6 gives 0.65 and 1.9 gives 0.475.
        EngineHost.AnimationLengths["ju_ya_ling"] = 1.5f;
        BodyViewController v = Pick(m, "ToolYaLing", 1);
        Lift(1f); // lift at 0.25 s: too early, nothing counts
        Assert.Equal("yaling_huxidonghua", v.animPlayer.animation.lastAnimationName);
        Lift(4.6f); // past the top, hovering: released, the dumbbell is lowered
        Assert.Equal("ju_ya_ling_fangxia", v.animPlayer.animation.lastAnimationName);
        Assert.Equal(0f, v.proHeart.fillAmount);
        Assert.False(Played("lv1/9") || Played("lv1/10"));
        Lift(2.6f); // 0.65 s: perfect
        Assert.True(Played("lv1/9") && !Played("lv1/10"));
        Assert.Equal("yaling_huxidonghua", v.animPlayer.animation.lastAnimationName);
        Assert.Equal(1f, v.animPlayer.timeScale);
        Lift(1.9f); // 0.475 s: good
        Assert.True(Played("lv1/10"));
        // Perfect and good lifts both count: after two counted lifts progress is 2/15, so fifteen
        // lifts fill the heart, and the loop adds the remaining thirteen (i from 2 to 14).
        Assert.Equal(2f / 15, v.proHeart.fillAmount, 3);
        for (int i = 2; i < 15; i++) {
            Lift(2f);
        }
        Assert.Equal(1f, v.proHeart.fillAmount, 3);
        BackAtBenchWithTool(m, "ToolYaLing");
    }

    [Fact]
    public void RopeCountsTimedJumpsAndFallsOnAMistimedOne() {
        BodyManager m = StartAtBench();
        BodyViewController v = Pick(m, "ToolTiaoSheng", 2);
        SpriteRenderer rope = v.tranShengZi.GetComponent<SpriteRenderer>();
        Tap(Vector3.zero);
        Assert.Equal("tiao_sheng", v.animPlayer.animation.lastAnimationName);
        Assert.True(Played("effect/rope"));
        // The rope's sorting layer switching to UI is the test's cue for the rope's phase; a tap
        // at that point counts as a fall.
        RunUntil(() => rope.sortingLayerName == "UI");
        Tap(Vector3.zero); // the rope is on its way up: a fall
        Assert.Equal("tiao_sheng_bandao", v.animPlayer.animation.lastAnimationName);
        Tap(Vector3.zero); // ignored while falling
        Assert.Single(EngineHost.Sounds, "effect/Ow");
        RunUntil(() => v.animPlayer.animation.lastAnimationName == "moren_huxidonghua");
        Assert.Equal(-1.75f, v.tranShengZi.position.y, 3);
        Assert.Equal(0f, v.proHeart.fillAmount);
        Tap(Vector3.zero);
        Tap(Vector3.zero); // the rope only starts down: not a jump
        // Twenty counted jumps fill the heart. Each pass waits for the rope on UI and the jump
        // area turning green. A tap at that moment is perfect (lv1/9) when i is 0, and i = 1 waits
        // 0.1 s to get a good (lv1/10). The running total of lv1/9 plus lv1/10 must equal i + 1,
        // so the double tap at i = 2 counts once.
        for (int i = 0; i < 20; i++) {
            RunUntil(() => rope.sortingLayerName == "UI");
            RunUntil(() => v.spriteTiaoShengQuYu.color == Color.green);
            if (i == 1) EngineHost.Run(0.1f); // late in the window: good
            Tap(Vector3.zero);
            if (i == 2) Tap(Vector3.zero); // again as the rope goes on down: one pass, one jump
            Assert.Equal(i + 1, EngineHost.Sounds.Count(s => s == "lv1/9" || s == "lv1/10"));
            Assert.Equal(i >= 1, Played("lv1/10"));
        }
        Assert.True(Played("lv1/9"));
        Assert.Single(EngineHost.Sounds, "effect/Ow");
        EngineHost.Run(0.2f);
        // 20 of 20 jumps gives a full heart.
        Assert.Equal(1f, v.proHeart.fillAmount, 3);
        BackAtBenchWithTool(m, "ToolTiaoSheng");
    }

    [Fact]
    public void BenchToolsGetBadgesAndCheckTheirPrerequisite() {
        // Registers a PresentPopup prefab with its Animator disabled; the last check waits for the
        // level to enable that Animator.
        Scenes.Prefab("PresentPopup", typeof(Animator), typeof(PresentPopupController)).GetComponent<Animator>().enabled = false;
        BodyManager m = StartAtBench();
        m.showPresentPopup = true;
        BenchTool run = GameObject.Find("ToolPaoBu").GetComponent<BenchTool>();
        BenchTool lift = GameObject.Find("ToolYaLing").GetComponent<BenchTool>();
        // Makes ToolYaLing depend on ToolPaoBu. Tapping it twice before ToolPaoBu is done starts
        // no exercise (no fade) and puts up BlockLayer2. Meanwhile ToolPaoBu rises and comes back
        // to its old y within 0.6 s, after which the block layer is gone.
        lift.preDoneTool = run;
        float y = run.transform.localPosition.y;
        EngineHost.Click(lift.gameObject);
        EngineHost.Click(lift.gameObject);
        Assert.NotNull(GameObject.Find("BlockLayer2"));
        Assert.Null(GameObject.Find("TransitionFade"));
        EngineHost.Run(0.1f);
        Assert.True(run.transform.localPosition.y > y);
        EngineHost.Run(0.5f);
        Assert.Equal(y, run.transform.localPosition.y, 3);
        Assert.Null(GameObject.Find("BlockLayer2"));

        m.uiController.SetToolDone("ToolPaoBu");
        Transform badge = run.transform.Find("[done]");
        // The badge starts at scale zero and grows to one after the tool is marked done; then the
        // prerequisite check passes.
        Assert.Equal(Vector3.zero, badge.localScale);
        RunUntil(() => badge.localScale == Vector3.one);
        Assert.True(Played("UI/star_shine"));
        Assert.Contains("Together", EngineHost.Particles);
        Assert.True(lift.CheckPreDoneTool());
        m.uiController.SetToolDone("ToolYaLing");
        EngineHost.Run(3f);
        Assert.True(m.uiController.IsToolDone("ToolYaLing"));
        // With two of the three tools done, lv1/11 has still not played after 3 s; the third tool
        // triggers it and the present popup, and SceneMap is not loaded by then.
        Assert.False(Played("lv1/11"));
        m.uiController.SetToolDone("ToolTiaoSheng");
        RunUntil(() => Played("lv1/11"));
        RunUntil(() => Find<PresentPopupController>() != null && Find<PresentPopupController>().GetComponent<Animator>().enabled);
        Assert.DoesNotContain("SceneMap", EngineHost.ScenesLoaded);
    }
}
