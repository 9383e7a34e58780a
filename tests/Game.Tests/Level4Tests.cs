/*
 * Drives level 4 end to end. Each test builds the scene through Scenes.Level4, gets past the lock
 * with a watched video, then opens the dress sidebar and picks items by icon name. The constructor
 * writes the files the dress node reads. Enter, OpenSidebar and Choose must run in that order,
 * since the icons exist only once the sidebar is open. Assertions read the dress and back images,
 * ModelInfo, played sounds and unlock progress.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class Level4Tests : GameTest {
    DressupManager manager;
    TargetNode dress;

    public Level4Tests() {
        EngineHost.RegisterScene("SceneLevel4", () => Scenes.Level4());
        // The end board's picture holds an "after" slot for the dressed model.
        Scenes.Node("after", Resources.Load<StoryBoardPopup>("StoryBoardEndPopup").bg.transform);
        // The build's StreamingAssets hold dresses 1 and 2 with their back layers; dress 3 is missing.
        foreach (string dir in new[] { "lv4/dress", "lv4/back" }) {
            // Only dresses 1 and 2 get files, each empty, in both folders. Choosing item 3
            // therefore finds no image and hides the dress and its back.
            Directory.CreateDirectory(Path.Combine(EngineHost.StreamingAssetsPath, dir));
            foreach (int i in new[] { 1, 2 }) File.WriteAllBytes(Path.Combine(EngineHost.StreamingAssetsPath, dir, i + ".png"), new byte[0]);
        }
    }

    /// <summary>
    /// Loads the level, runs the storyboard, passes the lock through the video popup (the test's own
    /// answer) and runs the story until the model and the bench are in.
    /// </summary>
    void Enter() {
        manager = Scenes.Level4();
        // Passing true includes inactive children, so the node is found even before the model is
        // shown.
        dress = manager.viewController.layerModel.GetComponentInChildren<TargetNode>(true);
        RunUntil(() => Find<IapPopUp>() != null);
        EngineHost.Run(1f);
        // While the lock is up the bench must still be hidden.
        Assert.False(manager.uiController.layerBench.activeSelf);
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        // The click only asks for the video; nothing unlocks until AnswerVideo below reports it
        // watched.
        Assert.Contains("ShowRewardVideo", PluginManager.Instance.Calls);
        EngineHost.Run(1f);
        Assert.NotNull(Find<ScenLockedController>());
        PluginManager.Instance.AnswerVideo(true);
        // This story line brings in the model and the bench, and the extra second lets them finish
        // appearing.
        RunUntil(() => Played("lv4/1"));
        EngineHost.Run(1f);
    }

    ToolIconButton Icon(string name) {
        // First throws when no icon has that name, so a missing sidebar item fails the test here.
        return manager.uiController.kitSidebar.GetComponentsInChildren<ToolIconButton>(true).First(b => b.name == name);
    }

    void OpenSidebar() {
        EngineHost.Click(manager.uiController.layerBench.transform.Find("ToolPanel/ToolDress").gameObject);
        // Icons are created when the tool is clicked. Waiting until Item_1 is active in the
        // hierarchy means the list is both built and shown.
        RunUntil(() => Icon("Item_1").gameObject.activeInHierarchy);
        EngineHost.Run(1f);
    }

    void Choose(string item) {
        EngineHost.Click(Icon(item).gameObject);
        EngineHost.Run(0.2f);
    }

    [Fact]
    public void LevelRunsFromStoryboardThroughLockToTheMap() {
        // Retained before the level loads, this object is what the level places under LayerMakeup
        // as "FaceMakeup(Clone)", while its own Makeup slot stays off.
        GameData.Instance.RetainObject(new GameObject("FaceMakeup"), ModelInfo.CLONE_MODEL_MAKEUP);
        Enter();
        Assert.Equal(GameKit.STUDIONAME + "core_dressup", ModuleManager.Instance.EnteredModules.Last());
        Assert.True(Played("storyboard/4") && Played("UI/KeyUnlock"));
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("SceneLevel4"));
        Assert.False(manager.viewController.subItemMakeup.activeSelf);
        Assert.True(manager.viewController.tranLayerMakeup.Find("FaceMakeup(Clone)").gameObject.activeSelf);
        Assert.True(manager.uiController.layerBench.activeSelf);

        OpenSidebar();
        Choose("Item_1");
        EngineHost.Click(manager.uiController.layerSidebar.transform.Find("BtnDone").gameObject);
        RunUntil(() => Played("storyboardend/4"));
        Assert.False(manager.uiController.layerBench.activeSelf);
        // Finishing level 4 moves the map unlock to 5 and leaves the same number in SharedData for
        // the map to reveal.
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(5, GameData.SharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Played("UI/MagicWand") && EngineHost.Particles.Contains("LevelFinish"));
        Transform after = Find<StoryBoardPopup>().bg.transform.Find("after");
        // The end board's "after" slot gets a copy of the dressed model, still showing dress 1.
        Assert.Equal("lv4/dress/1.png", after.GetComponentInChildren<TargetNode>().GetComponent<Image>().sprite.texture.name);
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
    }

    [Fact]
    public void SidebarChoicesDressTheModel() {
        Enter();
        OpenSidebar();
        Assert.False(manager.uiController.layerBench.activeSelf);
        TargetNodeBinding back = dress.bindingNodes[0];
        ToolIconButton[] icons = manager.uiController.kitSidebar.GetComponentsInChildren<ToolIconButton>(true);
        Assert.Equal(new[] { "Item_reset", "Item_1", "Item_2", "Item_3", "Item_4" }, icons.Select(b => b.name));
        // Items 2 and 4 carry a lock image; the reset item and items 1 and 3 do not.
        Assert.Equal(new[] { false, false, true, false, true }, icons.Select(b => b.transform.Find("lockImg") != null));

        Choose("Item_1");
        Assert.Equal("lv4/dress/1.png", dress.GetComponent<Image>().sprite.texture.name);
        Assert.Equal("lv4/back/1.png", back.GetComponent<Image>().sprite.texture.name);
        Assert.Equal(1, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));
        Assert.True(Played("lv4/2") || Played("lv4/3"));
        // The "[done]" marker appears on the tool after its first choice.
        Assert.NotNull(manager.uiController.layerBench.transform.Find("ToolPanel/ToolDress/[done]"));

        // A locked icon opens the video popup and leaves the model as it is.
        Choose("Item_2");
        Assert.Equal("MiniIapPopup", Find<IapPopUp>().name);
        // The model keeps index 1 from the earlier choice.
        Assert.Equal(1, dress.curIndex);

        // A missing image hides the item; the reset item restores the default.
        Choose("Item_3");
        Assert.False(dress.gameObject.activeSelf || back.gameObject.activeSelf);
        // The saved choice is still 3, though nothing is shown for it.
        Assert.Equal(3, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));
        Choose("Item_reset");
        Assert.True(dress.gameObject.activeSelf && back.gameObject.activeSelf);
        // Reset brings back index 1 with both layers visible.
        Assert.Equal(1, dress.curIndex);

        // The voice plays every third choice, from the later lines after the first.
        Choose("Item_1");
        Choose("Item_1");
        Assert.Contains(EngineHost.Sounds, s => new[] { "lv4/4", "lv4/5", "lv4/6", "lv4/7", "lv4/8", "lv4/9", "lv4/10" }.Contains(s));

        EngineHost.Click(manager.uiController.layerSidebar.transform.Find("BtnDone").gameObject);
        // Done closes the sidebar and brings the bench back. Waiting for the marker to reach a
        // scale of one lets its animation finish first.
        RunUntil(() => manager.uiController.layerBench.transform.Find("ToolPanel/ToolDress/[done]").localScale == Vector3.one);
        Assert.True(manager.uiController.layerBench.activeSelf);
    }

    [Fact]
    public void ShortDragOnTheListCountsAsATap() {
        Enter();
        OpenSidebar();
        Vector2 at = Camera.main.WorldToScreenPoint(Icon("Item_3").transform.position);
        // A 100-pixel drag moves the list instead of choosing the item.
        EngineHost.Drag(Icon("Item_3").gameObject, at, at + new Vector2(100, 0));
        // The same small move, made with the extra arguments 5 and 0.5f, does not select item 3
        // either.
        EngineHost.Drag(Icon("Item_3").gameObject, at, at + new Vector2(5, 5), 5, 0.5f);
        EngineHost.Run(0.2f);
        Assert.Equal(1, dress.curIndex);
        Assert.True(dress.gameObject.activeSelf);
        // Only this plain short drag selects item 3.
        EngineHost.Drag(Icon("Item_3").gameObject, at, at + new Vector2(5, 5));
        EngineHost.Run(0.2f);
        Assert.Equal(3, dress.curIndex);
    }
}
