using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;

public class Level1Tests : GameTest {
    public Level1Tests() {
        Scenes.RegisterLevel1();
    }

    static BodyManager StartAtBench() {
        BodyManager m = Scenes.Level1();
        RunUntil(() => m.uiController.layerBench.activeSelf && m.uiController.kitMenu.IsOpen);
        EngineHost.Run(1f);
        return m;
    }

    static bool Done(BodyManager m, string tool) {
        return m.uiController.IsToolDone(tool);
    }

    [Fact]
    public void LevelRunsFromStoryboardThroughBenchToMap() {
        BodyManager m = Scenes.Level1();
        RunUntil(() => Find<StoryBoardPopup>() != null);
        StoryBoardPopup board = Find<StoryBoardPopup>();
        Assert.Equal(GameKit.STUDIONAME + "noncore_training", ModuleManager.Instance.EnteredModules.Last());
        RunUntil(() => Played("storyboard/1"));
        Assert.Equal("Assets/Preloads/Texture/storyboard/text.png", board.txtInfo.texture.name);
        Assert.False(m.uiController.layerBench.activeSelf);
        RunUntil(() => board == null);
        Assert.InRange(Time.time, 5f, 6.5f);
        RunUntil(() => m.uiController.layerBench.activeSelf && m.uiController.kitMenu.IsOpen);
        RunUntil(() => Played("lv1/1"));
        Assert.Equal(BaseStoryView.EStoryStep.MAX, m.storyController.nextStep);

        foreach (string tool in new[] { "ToolPaoBu", "ToolYaLing", "ToolTiaoSheng" }) {
            m.uiController.SetToolDone(tool);
            EngineHost.Run(1.2f);
            Assert.True(Done(m, tool));
        }
        RunUntil(() => Played("lv1/11"));
        RunUntil(() => Played("UI/MagicWand"));
        Assert.Equal(2, GameData.SharedData["UnlockedMap"]);
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Contains("LevelFinish", EngineHost.Particles);
        RunUntil(() => Played("storyboardend/1"));
        Assert.NotNull(GameObject.Find("StoryBoardEndPopup"));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
    }
}
