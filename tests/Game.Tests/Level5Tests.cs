using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using GalneTor;
using Xunit;

public class Level5Tests : GameTest {
    ExerciseManager manager;
    ExerciseViewController view;

    public Level5Tests() {
        Scenes.RegisterLevel5();
    }

    /// <summary>
    /// Loads the level; after the storyboard the lock's popup opens, and only a watched video
    /// (asked by its video button) lets the level go on.
    /// </summary>
    void PassLock() {
        SceneManager.LoadScene("SceneLevel5");
        EngineHost.Step(1f / 60f);
        manager = ExerciseManager.Instance;
        view = manager.viewController;
        RunUntil(() => Find<IapPopUp>() != null);
        EngineHost.Run(1f);
        Assert.NotNull(ScenLockedController.Instance);
        Assert.False(manager.uiController.layerBench.activeSelf);
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        Assert.Contains("ShowRewardVideo", PluginManager.Instance.Calls);
        PluginManager.Instance.AnswerVideo(true);
    }

    Transform Cue() {
        return view.tranTipsPanel.Cast<Transform>().First(t => t.gameObject.activeSelf);
    }

    /// <summary>
    /// Waits for the next cue, until it is in the good (or perfect) window, and taps the pose
    /// button `shift` places after the cued one; returns the cued pose.
    /// </summary>
    int Tap(bool perfect, int shift = 0) {
        RunUntil(() => !view.imgTips.gameObject.activeSelf);
        RunUntil(() => view.imgTips.gameObject.activeSelf && view.imgTips.color == Color.green
            && (!perfect || Cue().GetChild(0).position.y <= Cue().position.y + 0.501f));
        int pose = Cue().GetSiblingIndex() + 1;
        TapPose((pose - 1 + shift) % 6 + 1);
        return pose;
    }

    void TapPose(int pose) {
        EngineHost.Click(manager.uiController.layerBench.transform.GetChild(pose - 1).gameObject);
    }

    int Count(string prefix) {
        return EngineHost.Sounds.Count(s => s.StartsWith(prefix));
    }

    [Fact]
    public void LevelFiveRunsFromTheLockToTheEndingStory() {
        PassLock();
        Assert.Equal(GameKit.STUDIONAME + "nocore_exercise", ModuleManager.Instance.EnteredModules.Last());
        Assert.True(Played("storyboard/5"));
        RunUntil(() => ScenLockedController.Instance == null);
        Assert.True(Played("UI/KeyUnlock"));
        for (int i = 0; i < 12; i++) {
            // The cheer comes once, a second after the eighth count.
            Assert.Equal(i > 8 ? 1 : 0, Count("lv5/"));
            Tap(true);
        }
        Assert.True(manager.uiController.kitMenu.IsOpen);
        RunUntil(() => !manager.uiController.layerBench.activeSelf);
        Assert.Contains("QuanPing", EngineHost.Particles);
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneStoryEnd"));
        Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(6, GameData.SharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Played("UI/MagicWand") && Played("storyboardend/5"));
        Assert.Contains("LevelFinish", EngineHost.Particles);
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void CountdownThenTimedTapsOfTheCuedPoseCount() {
        PassLock();
        RunUntil(() => Played("counter/0"));
        Assert.Equal(new[] { "counter/2", "counter/1", "counter/0" }, EngineHost.Sounds.Where(s => s.StartsWith("counter/")));
        int pose = Tap(false);
        Assert.True(Played("lv1/10") && !Played("lv1/9"));
        Assert.Equal(pose.ToString(), view.animPlayer.animation.lastAnimationName);
        EngineHost.Run(0.2f);
        Assert.Equal(1f / 12, view.proHeart.fillAmount, 3);
        Tap(true);
        Assert.True(Played("lv1/9"));
        EngineHost.Run(0.2f);
        Assert.Equal(2f / 12, view.proHeart.fillAmount, 3);
    }

    [Fact]
    public void WrongPoseEarlyTapAndTapDuringAnAnimationDoNotCount() {
        PassLock();
        int pose = Tap(false, 1);
        Assert.Equal(1, Count("effect/Ow"));
        Assert.Equal("pu_dao", view.animPlayer.animation.lastAnimationName);
        TapPose(pose);
        Assert.Equal(1, Count("effect/Ow"));
        Assert.Equal(0, Count("lv1/"));
        RunUntil(() => view.animPlayer.animation.lastAnimationName == "hu_xi_dong_hua");
        // The next cue, tapped right but before its window.
        RunUntil(() => !view.imgTips.gameObject.activeSelf);
        RunUntil(() => view.imgTips.gameObject.activeSelf);
        TapPose(Cue().GetSiblingIndex() + 1);
        Assert.Equal(2, Count("effect/Ow"));
        Assert.True(view.kitOops.gameObject.activeSelf);
        // A right tap in the window while a pose plays is ignored.
        pose = Tap(false);
        TapPose(pose);
        Assert.Equal(1, Count("lv1/"));
        EngineHost.Run(0.2f);
        Assert.Equal(1f / 12, view.proHeart.fillAmount, 3);
        // A fall that ends while the cue is still in its window leaves that cue to the right pose.
        EngineHost.AnimationLengths["pu_dao"] = 0.3f;
        pose = Tap(false, 1);
        EngineHost.Run(0.35f);
        TapPose(pose);
        Assert.Equal(2, Count("lv1/"));
    }
}
