/*
 * Plays the cooking level end to end through simulated loads, clicks, drags, and ad or purchase
 * answers. The constructor registers the scene builder, which stores the built manager in m so V
 * can reach the view, and registers the popup prefabs. ReachLock, PassLock, Toast, Sandwich and
 * Juice are chained in that order; each one starts where the previous one left off. The purchase
 * test puts a purchase in place of PassLock. The facts check the view state after each step and
 * both unlock paths. They also check that a higher map level is kept on a replay, and the details
 * of each cooking step.
 */
using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;
using State = FoodViewController.EFoodViewState;

public class Level2Tests : GameTest {
    FoodManager m;
    /// <summary>
    /// m is assigned only when the registered builder runs on a scene load, so V works only after
    /// ReachLock has loaded the level.
    /// </summary>
    FoodViewController V => m.viewController;

    public Level2Tests() {
        EngineHost.RegisterScene("SceneLevel2", () => m = Scenes.Level2());
        Scenes.RegisterLevel2Popups();
    }

    /// <summary>
    /// Converts a world position to screen pixels through Camera.main for the drag helpers.
    /// </summary>
    static Vector2 Screen(Transform t) => Camera.main.WorldToScreenPoint(t.position);

    static void DragTo(Component tool, Transform to) {
        EngineHost.Drag(tool.gameObject, Screen(tool.transform), Screen(to));
    }

    /// <summary>The map loads the level; the storyboard closes by itself; the lock waits for the popup's video.</summary>
    void ReachLock() {
        Loading.Create("SceneLevel2", 0);
        // Waits for both the lock controller and the purchase popup, then one second before acting
        // on the popup.
        RunUntil(() => Find<ScenLockedController>() != null && Find<IapPopUp>() != null);
        EngineHost.Run(1f);
    }

    void PassLock(bool reach = true) {
        if (reach) ReachLock();
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        Assert.Contains("ShowRewardVideo", PluginManager.Instance.Calls);
        // Answering true reports the video as watched; the level then plays lv2/1, and 1.5 s more
        // passes before the first step.
        PluginManager.Instance.AnswerVideo(true);
        RunUntil(() => Played("lv2/1"));
        EngineHost.Run(1.5f);
    }

    void Toast() {
        EngineHost.Click(V.touchDieZi.gameObject);
        RunUntil(() => Played("lv2/2"));
        // Both slices go in before the switch is clicked; the toast test shows that with one slice
        // the switch stays off.
        DragTo(V.dragMianBao1, V.kitMianBaoJi.transform);
        DragTo(V.dragMianBao2, V.kitMianBaoJi.transform);
        EngineHost.Run(1.5f);
        EngineHost.Click(V.touchSwitch.gameObject);
        RunUntil(() => Played("effect/toaster"));
        EngineHost.Run(1.5f);
        DragTo(V.dragMianBaoOK1, V.kitPanelDieZi.transform);
        DragTo(V.dragMianBaoOK2, V.kitPanelDieZi.transform);
        // The sandwich popup opens only after both toasted slices are on the plate.
        RunUntil(() => Find<FoodViewSubSanMingZhi>() != null);
        EngineHost.Run(1f);
    }

    void Sandwich() {
        foreach (UITouch part in Find<FoodViewSubSanMingZhi>().parts) {
            EngineHost.Click(part.gameObject);
            EngineHost.Run(0.4f);
        }
        // The second half is eaten only after the first is gone; lv2/9 marks the end of the
        // sandwich step.
        RunUntil(() => V.dragMianBaoCut2.gameObject.activeInHierarchy);
        EngineHost.Run(2.5f);
        DragTo(V.dragMianBaoCut1, V.tranColliderToast);
        RunUntil(() => !V.dragMianBaoCut1.gameObject.activeSelf);
        DragTo(V.dragMianBaoCut2, V.tranColliderToast);
        RunUntil(() => Played("lv2/9"));
    }

    void Juice() {
        EngineHost.Click(V.touchZuoGuoZhi.gameObject);
        RunUntil(() => Find<FoodViewSubGuoZhi>() != null);
        EngineHost.Run(1f);
        foreach (UITouch fruit in Find<FoodViewSubGuoZhi>().fruits) {
            EngineHost.Click(fruit.gameObject);
            EngineHost.Run(0.4f);
        }
        // Waits for the juice image in the cup, then 1.5 s before the cup is dragged to the cup
        // mouth.
        RunUntil(() => V.imgGuoZhi.gameObject.activeInHierarchy);
        EngineHost.Run(1.5f);
        DragTo(V.dragCupGuoZhi, V.tranColliderCup);
    }

    [Fact]
    public void LevelRunsFromStoryboardThroughLockToMap() {
        ReachLock();
        Assert.Contains(GameKit.STUDIONAME + "noncore_makefood", ModuleManager.Instance.EnteredModules);
        Assert.True(Played("storyboard/2"));
        // Locked: nothing goes on until the ads stand-in reports the video watched.
        PluginManager.Instance.AnswerVideo(false);
        // After a failed video answer the level stays locked and page one hidden, even 2 s later.
        EngineHost.Run(2f);
        Assert.NotNull(Find<ScenLockedController>());
        Assert.False(V.layerPage1.activeSelf);
        PassLock(false);
        Assert.Null(Find<ScenLockedController>());
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("SceneLevel2"));
        Assert.Equal(State.EKaoMianBao, V.state);
        Assert.True(V.layerPage1.activeSelf);
        Toast();
        Assert.Equal(State.ESanMingZhi, V.state);
        Sandwich();
        Assert.Equal(State.EZuoGuoZhi, V.state);
        Juice();
        RunUntil(() => Played("UI/MagicWand"));
        Assert.Equal(State.EZuoGuoZhiDone, V.state);
        // Finishing level 2 raises the unlocked map to 3, both in UnlockManager and in SharedData,
        // with one completed level.
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(3, GameData.SharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Contains("LevelFinish", EngineHost.Particles);
        RunUntil(() => Played("storyboardend/2"));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
    }

    [Fact]
    public void LockPassesByPurchase_AReplayKeepsTheHigherMapLevel() {
        // The map level is preset to 5, above the 3 this level gives; after the run it stays 5,
        // and SharedData gets no UnlockedMap key.
        UnlockManager.instance.SetMapLevel(5);
        ReachLock();
        // Clicking buy alone does not unlock; the lock remains until AnswerPurchase(true) arrives,
        // after which UI/KeyUnlock plays.
        EngineHost.Click(Find<IapPopUp>().btnBuy.gameObject);
        EngineHost.Run(1f);
        Assert.NotNull(Find<ScenLockedController>());
        PluginManager.Instance.AnswerPurchase(true);
        RunUntil(() => Played("lv2/1"));
        Assert.True(Played("UI/KeyUnlock"));
        Assert.Null(Find<ScenLockedController>());
        EngineHost.Run(1.5f);
        Toast();
        Sandwich();
        Juice();
        RunUntil(() => Played("UI/MagicWand"));
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
        Assert.False(GameData.SharedData.ContainsKey("UnlockedMap"));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }

    [Fact]
    public void ToastIsToastedAndPlated_ADropElsewhereGoesBack() {
        PassLock();
        EngineHost.Click(V.touchDieZi.gameObject);
        RunUntil(() => Played("lv2/2"));
        // Dropped off the toaster: the slice tweens back and nothing moves on.
        Vector3 home = V.dragMianBao1.transform.position;
        // Drops the slice at screen point (384, 100), away from the toaster.
        EngineHost.Drag(V.dragMianBao1.gameObject, Screen(V.dragMianBao1.transform), new Vector2(384, 100));
        EngineHost.Run(0.5f);
        Assert.Equal(home, V.dragMianBao1.transform.position);
        Assert.False(V.kitMianBao1.gameObject.activeSelf);
        // One slice in: the switch stays off.
        DragTo(V.dragMianBao1, V.kitMianBaoJi.transform);
        EngineHost.Run(1f);
        Assert.False(V.dragMianBao1.gameObject.activeSelf);
        Assert.True(V.kitMianBao1.gameObject.activeSelf);
        EngineHost.Click(V.touchSwitch.gameObject);
        Assert.False(Played("effect/bell"));
        DragTo(V.dragMianBao2, V.kitMianBaoJi.transform);
        EngineHost.Run(1f);
        // With both slices in, two switch clicks play effect/bell only once.
        EngineHost.Click(V.touchSwitch.gameObject);
        EngineHost.Click(V.touchSwitch.gameObject);
        Assert.Single(EngineHost.Sounds, "effect/bell");
        RunUntil(() => Played("effect/toaster"));
        Assert.True(V.tipsGuan.activeSelf);
        Assert.False(V.kitMianBao1.gameObject.activeSelf);
        EngineHost.Run(1.5f);
        DragTo(V.dragMianBaoOK1, V.kitPanelDieZi.transform);
        EngineHost.Run(2f);
        // One toasted slice on the plate does not open the sandwich popup; the second does, and it
        // ends at the plate's position.
        Assert.Null(Find<FoodViewSubSanMingZhi>());
        DragTo(V.dragMianBaoOK2, V.kitPanelDieZi.transform);
        RunUntil(() => Find<FoodViewSubSanMingZhi>() != null);
        Assert.Equal(V.kitPanelDieZi.transform.position, V.dragMianBaoOK2.transform.position);
    }

    [Fact]
    public void SandwichIsStackedThenEaten() {
        PassLock();
        Toast();
        FoodViewSubSanMingZhi popup = Find<FoodViewSubSanMingZhi>();
        // The popup's scaleCenter is the plate's touch transform.
        Assert.Equal(V.touchDieZi.transform, popup.scaleCenter);
        // Only the next part answers a tap.
        EngineHost.Click(popup.parts[1].gameObject);
        EngineHost.Run(0.5f);
        Assert.False(Played(GameSound.COMMON.TOOLIN));
        foreach (UITouch part in popup.parts) {
            EngineHost.Click(part.gameObject);
            EngineHost.Run(0.4f);
        }
        RunUntil(() => V.dragMianBaoCut1.gameObject.activeInHierarchy);
        Assert.Equal(State.ESanMingZhiDone, V.state);
        Assert.False(V.dragMianBaoOK1.gameObject.activeSelf);
        EngineHost.Run(2.5f);
        DragTo(V.dragMianBaoCut1, V.tranColliderToast);
        EngineHost.Run(1.5f);
        Assert.Equal("sandwich", V.animPlayer.animation.lastAnimationName);
        Assert.True(Played("lv2/7"));
        RunUntil(() => !V.dragMianBaoCut1.gameObject.activeSelf);
        Assert.False(V.layerPage2.activeSelf);
        DragTo(V.dragMianBaoCut2, V.tranColliderToast);
        RunUntil(() => V.layerPage2.activeSelf);
        Assert.Equal(State.EZuoGuoZhi, V.state);
    }

    [Fact]
    public void JuiceIsMadeThenDrunk() {
        PassLock();
        Toast();
        Sandwich();
        // The cup's start position is saved before Juice so the test can check that the cup
        // returns there after drinking.
        Vector3 home = V.dragCupGuoZhi.transform.position;
        Juice();
        EngineHost.Run(1.5f);
        Assert.Equal("juice", V.animPlayer.animation.lastAnimationName);
        Assert.True(Played("effect/straw_slurp"));
        Assert.False(V.layerPage1.activeSelf);
        RunUntil(() => Played("lv2/8"));
        // After drinking, the juice fill is back to zero.
        Assert.Equal(0f, V.imgGuoZhi.fillAmount);
        Assert.Equal(home, V.dragCupGuoZhi.transform.position);
        RunUntil(() => Played("UI/MagicWand"));
    }
}
