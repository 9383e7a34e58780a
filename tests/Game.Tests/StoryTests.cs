/*
 * Tests the intro and ending story scenes and a story view's question step against the fake
 * engine. Each test builds or loads a scene, advances time with RunUntil or EngineHost.Run, and
 * checks the sounds, logs, loaded scenes and active objects that EngineHost records. The
 * constructor registers default builders for both story scenes so Loading.Create can load them by
 * name; a test may register another builder before loading. Heard and PanelsAtSounds read
 * EngineHost.Sounds in recorded order, repeats included.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class StoryTests : GameTest {
    public StoryTests() {
        // xUnit makes a new instance for each test, so every test starts with these builders
        // registered.
        EngineHost.RegisterScene("SceneStory", () => Scenes.Story());
        EngineHost.RegisterScene("SceneStoryEnd", () => Scenes.StoryEnd());
    }

    static List<string> Heard(string prefix) {
        return EngineHost.Sounds.Where(s => s.StartsWith(prefix)).ToList();
    }

    /// <summary>
    /// Runs until each sound plays in turn and counts the panels shown at that moment.
    /// </summary>
    static int[] PanelsAtSounds(ActionKit[] panels, params string[] sounds) {
        // Handles repeated names: it counts the plays of s so far and waits for one more. A list
        // such as storyend/3, storyend/3 therefore waits for the second play instead of returning
        // at once.
        return sounds.Select(s => {
            int seen = EngineHost.Sounds.Count(x => x == s);
            RunUntil(() => EngineHost.Sounds.Count(x => x == s) > seen);
            // Counts panels whose own active flag is set, on the frame the awaited play is first
            // recorded.
            return panels.Count(p => p.gameObject.activeSelf);
        }).ToArray();
    }

    [Fact]
    public void IntroStoryRunsItsStepsAndPanelsThenLoadsTheMap() {
        // Replaces the constructor's builder so the story view shows the menu.
        EngineHost.RegisterScene("SceneStory", () => Scenes.Story(true));
        Loading.Create("SceneStory");
        RunUntil(() => StoryManager.Instance != null && ModuleManager.Instance.EnteredModules.Count > 0);
        Assert.Equal(GameKit.STUDIONAME + "noncore_story", ModuleManager.Instance.EnteredModules.Last());
        Assert.NotNull(GameObject.Find("BlockLayer2"));
        StoryManager manager = StoryManager.Instance;

        // Ten voice lines, story/1 to story/10. After each one the count of shown panels is taken:
        // three lines per panel, with the fourth panel on the last line.
        int[] shown = PanelsAtSounds(manager.viewController.kitContents, Enumerable.Range(1, 10).Select(i => "story/" + i).ToArray());
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3, 3, 4 }, shown);
        string[] steps = { "FIRST", "SECOND", "THIRD", "FOURTH", "LAST" };
        // Each of the five steps logs start, finish and on finish in that order, and the next
        // start step then becomes MAX.
        Assert.Equal(steps.SelectMany(s => new[] { "ON START: " + s, "FINISH: " + s, "ON FINISH: " + s }).Concat(new[] { "NEXT START STEP: MAX" }),
            EngineHost.Logs.Where(l => l.StartsWith("ON START") || l.StartsWith("FINISH") || l.StartsWith("ON FINISH:") || l.StartsWith("NEXT")));
        Assert.True(manager.uiController.kitMenu.IsOpen);

        RunUntil(() => GameObject.Find("BlockLayer2") != null);
        float blocked = Time.time;
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
        // The block layer appears first, and the map loads between 0.5 and 0.6 seconds after it.
        Assert.InRange(Time.time - blocked, 0.5f, 0.6f);
        Assert.Equal(Enumerable.Range(1, 10).Select(i => "story/" + i), Heard("story/"));
        // Every panel's first child has scaled in to almost 1.
        Assert.All(manager.viewController.kitContents, p => Assert.True(p.transform.GetChild(0).localScale.x > 0.99f));
        Assert.False(manager.viewController.btnSkip.gameObject.activeSelf);
    }

    [Fact]
    public void SkipShowsForAReturningPlayerAndEndsTheStoryOnce() {
        // Map level 2 is the returning player case in which this test expects the skip button.
        UnlockManager.instance.SetMapLevel(2);
        StoryManager manager = Scenes.Story();
        UITouch skip = manager.viewController.btnSkip;
        RunUntil(() => Played("story/1"));
        // Timing after story/1: the skip is hidden at 2.9 s, shown by 3.1 s but not taking
        // raycasts, taking them by 3.7 s, and scaled above 1.05 by 4.0 s.
        EngineHost.Run(2.9f);
        Assert.False(skip.gameObject.activeSelf);
        EngineHost.Run(0.2f);
        Assert.True(skip.gameObject.activeSelf);
        Assert.False(skip.GetComponent<Image>().raycastTarget);
        EngineHost.Run(0.6f);
        Assert.True(skip.GetComponent<Image>().raycastTarget);
        EngineHost.Run(0.3f);
        Assert.True(skip.transform.localScale.x > 1.05f);

        // Two clicks plus a direct OnClickSkip call must still give a single map load, a single
        // Loading and no further voice lines.
        EngineHost.Click(skip.gameObject);
        EngineHost.Click(skip.gameObject);
        manager.viewController.OnClickSkip();
        EngineHost.Run(30f);
        Assert.Equal(new[] { "SceneMap" }, EngineHost.ScenesLoaded);
        Assert.Single(Object.FindObjectsOfType<Loading>());
        Assert.Equal(new[] { "story/1" }, Heard("story/"));
    }

    [Fact]
    public void StoryStartsAtItsFirstStepAndNoneOrMaxEndsItAtOnce() {
        foreach (BaseStoryView.EStoryStep step in new[] { BaseStoryView.EStoryStep.NONE, BaseStoryView.EStoryStep.MAX }) {
            // Each pass resets the engine and reloads game data, so the MAX pass does not see what
            // the NONE pass left behind.
            EngineHost.Reset();
            Scenes.RegisterGameData();
            GameData.SharedData["FINISHSTORY"] = 0;
            StoryManager manager = Scenes.Story();
            manager.storyController.nextStep = step;
            RunUntil(() => Played("story/1"));
            // With NONE or MAX, the only START log is the next start step itself; no step starts.
            Assert.Equal(new[] { "NEXT START STEP: " + step }, EngineHost.Logs.Where(l => l.Contains("START")));
            EngineHost.Run(4f);
            Assert.False(manager.viewController.btnSkip.gameObject.activeSelf);
        }
    }

    [Fact]
    public void EndingStoryPlaysItsPanelsThenLoadsTheMapAndSkipsOnlyPastLevelFive() {
        // At map level 5 the first run ends with the skip button hidden.
        UnlockManager.instance.SetMapLevel(5);
        Loading.Create("SceneStoryEnd");
        RunUntil(() => StoryEndManager.Instance != null && ModuleManager.Instance.EnteredModules.Count > 0);
        Assert.Equal(GameKit.STUDIONAME + "noncore_story", ModuleManager.Instance.EnteredModules.Last());
        StoryEndViewController view = StoryEndManager.Instance.viewController;
        // storyend/3 plays twice and PanelsAtSounds waits for each play separately; the panel
        // count goes 1, 2, 3 and stays at 3.
        Assert.Equal(new[] { 1, 2, 3, 3, 3 }, PanelsAtSounds(view.kitContents, "storyend/1", "storyend/2", "storyend/3", "storyend/3", "storyend/4"));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
        Assert.Equal(new[] { "storyend/1", "storyend/2", "storyend/3", "storyend/3", "storyend/4" }, Heard("storyend/"));
        Assert.False(view.btnSkip.gameObject.activeSelf);

        EngineHost.Reset();
        Scenes.RegisterGameData();
        // Second run: with FINISHSTORYEND set to 1, a skip click after 4 s loads the map before
        // storyend/2 ever plays.
        GameData.SharedData["FINISHSTORYEND"] = 1;
        view = Scenes.StoryEnd().viewController;
        EngineHost.Run(4f);
        EngineHost.Click(view.btnSkip.gameObject);
        EngineHost.Run(1f);
        Assert.Equal(new[] { "SceneMap" }, EngineHost.ScenesLoaded);
        Assert.DoesNotContain("storyend/2", EngineHost.Sounds);
    }

    /// <summary>
    /// A story whose first step asks a question.
    /// </summary>
    class QuizStory : BaseStoryView {
        /// <summary>
        /// Records each pick together with whether story/b had already played when the callback
        /// ran.
        /// </summary>
        public List<string> picks = new List<string>();
        public override void OnEnter() { StartCoroutine(StartAnim()); }
        public override void OnExit() { }
        protected override IEnumerator OnStartAnimFirst() {
            yield return ShowQuestion("Which one?", "Apple", "Cake", "story/a", "story/b", 1f, 1.5f,
                i => picks.Add(i + (Played("story/b") ? " after" : " before")));
            FinishAnimFirst();
        }
    }

    [Fact]
    public void QuestionTakesTheFirstTapOnlyAndCallsBackBeforeTheAnswerSound() {
        Transform root = Scenes.Root("SceneQuiz");
        QuizStory story = Scenes.Add<QuizStory>("Quiz", Scenes.Canvas(root));
        story.nextStep = BaseStoryView.EStoryStep.THIRD;
        Scenes.Question(story);
        root.gameObject.SetActive(true);
        story.OnEnter();
        EngineHost.Run(1.5f);
        Assert.Equal("Which one?", story.kitTitle.GetComponentInChildren<Text>().text);
        Assert.True(story.kitQA.gameObject.activeSelf && story.kitQB.gameObject.activeSelf && story.kitHandTips.gameObject.activeSelf);

        // B is tapped before A. Only the first tap counts, and its callback runs before story/b
        // plays, giving the single pick "2 before".
        EngineHost.Click(story.kitQB.gameObject);
        EngineHost.Click(story.kitQA.gameObject);
        Assert.Equal(new[] { "2 before" }, story.picks);
        // The chosen answer takes this color until the next step starts, when it is back to white.
        Assert.Equal(new Color32(0xFF, 0xDB, 0x4F, 0xFF), (Color32)story.kitQB.GetComponent<Image>().color);
        Assert.False(story.kitHandTips.gameObject.activeSelf);
        EngineHost.Run(0.5f);
        Assert.False(story.kitQA.gameObject.activeSelf);
        Assert.Equal(new[] { "story/b" }, Heard("story/"));
        RunUntil(() => EngineHost.Logs.Contains("ON START: SECOND"));
        Assert.False(story.kitQB.gameObject.activeSelf);
        Assert.Equal(Color.white, story.kitQB.GetComponent<Image>().color);
    }
}
