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

    static void DoneAll(MakeupUIController ui) {
        foreach (BenchTool tool in ui.layerBench.GetComponentsInChildren<BenchTool>(true)) {
            ui.SetToolDone(tool);
            EngineHost.Run(1.5f);
        }
    }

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
        Transform after = Find<StoryBoardPopup>().bg.transform.Find("after");
        Transform clone = after.GetChild(0);
        Assert.NotNull(clone.Find("LayerMakeup"));
        Assert.Empty(clone.GetComponentsInChildren<PreloadKit>(true));
        Assert.NotEmpty(m.viewController.layerModel.GetComponentsInChildren<PreloadKit>(true));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
        Assert.NotNull(GameData.Instance.GetObject(ModelInfo.CLONE_MODEL_MAKEUP));
    }
}
