using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;

public class LaunchHomeTests : GameTest {
    [Fact]
    public void LaunchReachesTheHomePage() {
        GameObject kept = new GameObject("Kept");
        GameData.Instance.RetainObject(kept, "kept");
        ParticleSystem finish = null;
        EngineHost.RegisterScene("SceneHome", () => {
            HomeManager home = Scenes.Home();
            finish = Scenes.Add<ParticleSystem>("Finish", home.transform);
            finish.gameObject.SetActive(false);
            home.levelfinishParticle = finish;
            home.uiController.transform.position = new Vector3(0, 2, 0);
            home.uiController.kitBanner.subOff.position = new Vector3(0, -3, 0);
        });
        Scenes.Launch();
        RunUntil(() => HomeManager.Instance != null && HomeManager.Instance.uiController.kitMenu.IsOpen);
        HomeUIController ui = HomeManager.Instance.uiController;
        Assert.Equal(new[] { "SceneHome" }, EngineHost.ScenesLoaded);
        Assert.Equal(GameKit.STUDIONAME + "home", ModuleManager.Instance.EnteredModules.Last());
        Assert.True(ModuleManager.Instance.AdRequests.Last());
        Assert.True(finish.gameObject.activeSelf);
        Assert.False(kept.activeSelf);
        DragonBones.Animation title = HomeManager.Instance.viewController.animTitle.animation;
        Assert.Equal(1, title.GetState("logo").playTimes);
        Assert.True(Played("home/1"));
        Assert.Null(Loading.current);
        // No banner outside the editor: the menu sits at the banner's "off" place.
        Assert.False(ui.kitBanner.gameObject.activeSelf);
        Assert.Equal(-3f, ui.kitMenu.transform.position.y, 3);
        Assert.True(ui.kitMenu.transform.GetChild(0).gameObject.activeSelf);
        // Then the Play button moves in and pulses.
        RunUntil(() => ui.btnPlay.transform.localScale.x > 1.1f, 3f);
        // (The pulse kills the move-in a frame before its end, so it stops a few pixels short.)
        Assert.InRange(ui.btnPlay.rectTransform.anchoredPosition.y, -10f, 10f);
    }
}
