using System.Linq;
using UnityEngine;
using GalneTor;
using Xunit;

public class LaunchHomeTests : GameTest {
    [Fact]
    public void LaunchReachesTheHomePage() {
        Scenes.Launch();
        RunUntil(() => HomeManager.Instance != null && HomeManager.Instance.uiController.kitMenu.IsOpen);
        Assert.Equal(new[] { "SceneHome" }, EngineHost.ScenesLoaded);
        Assert.Equal(GameKit.STUDIONAME + "home", ModuleManager.Instance.EnteredModules.Last());
        Assert.Equal("logo", HomeManager.Instance.viewController.animTitle.animation.lastAnimationName);
        Assert.True(Played("home/1"));
        Assert.Null(Loading.current);
    }
}
