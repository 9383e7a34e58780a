/*
 * Tests the test scene, the empty scene and TalkingKit against the fake engine. Each test builds a
 * scene through Scenes or loads it with Loading.Create, drives keys, pointer and time through
 * EngineHost, and checks the logs, sounds, texts, animation names and transforms. The constructor
 * registers builders for SceneTest and SceneZero so they can be loaded by name. Screen converts
 * world points through Camera.main, and LogsFrom filters the log from a start index so a test can
 * look only past a point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class TestSceneTests : GameTest {
    public TestSceneTests() {
        EngineHost.RegisterScene("SceneTest", () => Scenes.TestScene());
        EngineHost.RegisterScene("SceneZero", () => Scenes.Zero());
    }

    static Vector3 Screen(float x, float y) {
        // Needs a main camera; EngineHost takes pointer positions in screen space.
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    static List<string> LogsFrom(int from, string part) {
        return EngineHost.Logs.Skip(from).Where(l => l.Contains(part)).ToList();
    }

    [Fact]
    public void TestSceneMovesThePictureAndLogsTheSpineTracksOnKeys() {
        Loading.Create("SceneTest");
        RunUntil(() => TestManager.Instance != null && Loading.current == null);
        TestViewController view = TestManager.Instance.viewController;
        // After 1.1 s the picture sits on the head and the model runs huxidonghua, with no
        // animation start logged yet.
        EngineHost.Run(1.1f);
        Assert.Equal(view.head.transform.position, view.picture.transform.position);
        Assert.Equal("huxidonghua", view.anim.AnimationName);
        Assert.Empty(LogsFrom(0, "started a new animation"));

        // A held for 0.5 s starts track 1, then B held for 1 s starts track 2; each start is
        // logged once.
        EngineHost.SetKey(KeyCode.A, true);
        EngineHost.Run(0.5f);
        EngineHost.SetKey(KeyCode.A, false);
        EngineHost.SetKey(KeyCode.B, true);
        EngineHost.Run(1f);
        Assert.Equal(new[] { "track 1 started a new animation.", "track 2 started a new animation." }, LogsFrom(0, "started"));
        // Track 0 keeps looping under the tracks the keys play on.
        Assert.Equal(new[] { "track 0 An animation ended!", "track 1 An animation ended!", "track 0 An animation ended!", "track 1 An animation ended!" }, LogsFrom(0, "ended"));
    }

    [Fact]
    public void StepInTypesFourLinesWithTheTypeSoundAndTheVoices() {
        TestViewController view = Scenes.TestScene().viewController;
        view.StartStepIn();
        // At 4.1 s the first line is partly typed, between 5 and 29 characters, and the looping
        // UI/Type sound is playing; by 5.3 s the line is complete and the sound has stopped.
        EngineHost.Run(4.1f);
        string line = view.texView.text;
        Assert.InRange(line.Length, 5, 29);
        AudioSource type = AudioManager.Instance.GetComponents<AudioSource>().Single(a => a.clip && a.clip.name == "UI/Type");
        Assert.True(type.isPlaying && type.loop);
        EngineHost.Run(1.2f);
        Assert.Equal("Will Riley go out with Farkle?", view.texView.text);
        Assert.False(type.isPlaying);
        // After 9 more seconds the fourth line is shown. The four lv7 voices played in order, and
        // UI/Type played once for each line.
        EngineHost.Run(9f);
        Assert.Equal("Stay tuned to our next app.", view.texView.text);
        Assert.Equal(new[] { "lv7/1", "lv7/2", "lv7/3", "lv7/4" }, EngineHost.Sounds.Where(s => s.StartsWith("lv7/")));
        Assert.Equal(4, EngineHost.Sounds.Count(s => s == "UI/Type"));
        Assert.False(type.isPlaying);
    }

    [Fact]
    public void TestScenePaintsWhileHeldMarksThePathAndEndsInLevelSeven() {
        TestManager manager = Scenes.TestScene();
        TestViewController view = manager.viewController;
        EngineHost.Run(0.2f);
        // Nothing is painted before any pointer input.
        Assert.Equal(0f, view.painter.CoveredShare());
        // Pressing BtnPaint at (-0.5, 0) and moving to (0.5, 0) with the button held paints a
        // stroke covering more than 5 percent.
        EngineHost.PointerDown(GameObject.Find("BtnPaint"), Screen(-0.5f, 0));
        EngineHost.Run(0.1f);
        EngineHost.SetMouse(Screen(0.5f, 0), true);
        EngineHost.Run(0.1f);
        float stroke = view.painter.CoveredShare();
        Assert.True(stroke > 0.05f);
        EngineHost.SetMouse(Screen(0.5f, 0), false);
        EngineHost.Run(0.1f);
        // After release, pressing again at (0, 0.8) away from BtnPaint leaves the covered share
        // exactly at the stroke's value.
        EngineHost.SetMouse(Screen(0, 0.8f), true);
        EngineHost.Run(0.1f);
        Assert.Equal(stroke, view.painter.CoveredShare());

        EngineHost.Run(1f);
        // The DOTween path leaves one heart per waypoint, h1 and then h2; the second sits at the
        // second waypoint, (2, 2, 0).
        Assert.Equal(new[] { "h1", "h2" }, view.pathHeart.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new Vector3(2, 2, 0), view.pathHeart.GetChild(1).position);

        manager.OnSceneEnd();
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { "SceneLevel7" }, EngineHost.ScenesLoaded);
    }

    [Fact]
    public void TestUIControllerLogsTheEngineMessagesItDefines() {
        TestManager manager = Scenes.TestScene();
        // Building the scene wakes the UI controller at once, so Awake and OnEnable are logged
        // before any frame runs.
        Assert.Equal(new[] { "Awake", "OnEnable" }, EngineHost.Logs);
        EngineHost.Step(1f / 60);
        // One 1/60 s step runs Start, then one of each frame message in this order.
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI" }, EngineHost.Logs);
        int from = EngineHost.Logs.Count;
        Object.Destroy(manager.uiController.gameObject);
        EngineHost.Step(1f / 60);
        // Destroying logs OnDisable and then OnDestroy at the next step; Reset is an editor
        // message and is never logged.
        Assert.Equal(new[] { "OnDisable", "OnDestroy" }, EngineHost.Logs.Skip(from).Where(l => l.StartsWith("OnD")));
        Assert.DoesNotContain("Reset", EngineHost.Logs);
    }

    [Fact]
    public void EmptyPageStartsAndRemovesTheLoadingLayerAndNothingElse() {
        // Within 2 s the empty scene must load and remove the loading layer, with no sound, no
        // entered module and no error log.
        Loading.Create("SceneZero");
        EngineHost.Run(2f);
        Assert.NotNull(Find<ZeroManager>());
        Assert.Null(Loading.current);
        Assert.Null(Find<Loading>());
        Assert.Empty(EngineHost.Sounds);
        Assert.Empty(ModuleManager.Instance.EnteredModules);
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Error"));
    }

    /// <summary>
    /// A talking panel that waits for "next" (TalkingKit's isAutoTalk is set only by a subclass).
    /// </summary>
    class ManualTalk : TalkingKit {
        /// <summary>
        /// Turns auto talk off before ShowPanel runs, so the panel waits for the next button.
        /// </summary>
        void Awake() { isAutoTalk = false; }
    }

    [Fact]
    public void PanelScalesInSpeaksTypesAndScalesOutByItselfOrAfterNext() {
        TalkingKit talk = Scenes.Talking<TalkingKit>();
        Text label = talk.kitLabel.GetComponent<Text>();
        // Default kit: the panel opens and talk/1 plays within 0.5 s, the text types over about 2
        // s, and the panel scales out on its own by 3.1 s.
        talk.StartCoroutine(talk.ShowPanel("Hello there!", "talk/1", 2f));
        EngineHost.Run(0.5f);
        Assert.True(talk.kitPanel.gameObject.activeSelf);
        Assert.Equal(new[] { "talk/1" }, EngineHost.Sounds.Where(s => s.StartsWith("talk/")));
        EngineHost.Run(1f);
        Assert.InRange(label.text.Length, 3, 9);
        EngineHost.Run(1f);
        Assert.Equal("Hello there!", label.text);
        EngineHost.Run(0.6f);
        Assert.True(talk.kitPanel.transform.localScale.x < 0.01f);

        ManualTalk manual = Scenes.Talking<ManualTalk>();
        // With no sound and auto talk off, the panel stays open with the next button shown until
        // it is clicked; it then scales out within 0.5 s.
        manual.StartCoroutine(manual.ShowPanel("Tap next", null, 1f));
        EngineHost.Run(3f);
        Assert.True(manual.kitBtnNext.gameObject.activeSelf);
        Assert.True(manual.kitPanel.transform.localScale.x > 0.99f);
        EngineHost.Click(manual.kitBtnNext.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(manual.kitPanel.transform.localScale.x < 0.01f);
    }

    [Fact]
    public void TipsWaitAndTextTypesIntoTheOpenPanelThenCallsBack() {
        TalkingKit talk = Scenes.Talking<TalkingKit>();
        // ShowTips with null text opens the panel with an empty label and plays its sound.
        talk.StartCoroutine(talk.ShowTips(null, "talk/tip", 2f, false));
        EngineHost.Run(2.5f);
        Assert.True(talk.kitPanel.gameObject.activeSelf);
        Assert.Equal("", talk.kitLabel.text);
        bool called = false;
        // ShowText types into the panel that is already open and calls back after its 1 s
        // duration, between 0.5 and 1.1 s.
        talk.StartCoroutine(talk.ShowText("Well done", "talk/2", 1f, () => called = true));
        EngineHost.Run(0.5f);
        Assert.False(called);
        EngineHost.Run(0.6f);
        Assert.True(called);
        Assert.Equal("Well done", talk.kitLabel.text);
        Assert.Equal(new[] { "talk/tip", "talk/2" }, EngineHost.Sounds.Where(s => s.StartsWith("talk/")));
    }

    [Fact]
    public void AnimationCallsBackOnceAndDelayedOneTurnsToBreathing() {
        TalkingKit talk = Scenes.Talking<TalkingKit>();
        talk.strAnimHuXi = "huxi";
        int calls = 0;
        talk.PlayAnimation("wave", () => calls++);
        EngineHost.Run(2.5f);
        // After 2.5 s the callback has run exactly once.
        Assert.Equal(1, calls);

        // The 1 s delay keeps wave playing until then. With toHuxi true, track 0 is cleared after
        // jump and strAnimHuXi runs on track 1.
        talk.PlayAnimation("jump", 1f, true);
        EngineHost.Run(0.5f);
        Assert.Equal("wave", talk.animModel.AnimationName);
        EngineHost.Run(0.6f);
        Assert.Equal("jump", talk.animModel.AnimationName);
        EngineHost.Run(1f);
        Assert.Null(talk.animModel.state.GetCurrent(0));
        Assert.Equal("huxi", talk.animModel.state.GetCurrent(1).Animation.Name);

        // Without toHuxi the clip does not turn to breathing.
        talk.PlayAnimation("wave", 0f, false);
        EngineHost.Run(1.5f);
        Assert.Null(talk.animModel.state.GetCurrent(1));
    }
}
