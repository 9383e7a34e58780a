/*
 * Tests the launch and home flow on a fresh engine. Launch reads stored prefs and store ids, mutes
 * or keeps audio, and loads the home scene under a loading layer that is removed later. The home
 * page's play button, menu items, reset, sound toggle, particles, ad pauses and random-sound
 * cadence are driven by clicks and direct calls. Time is advanced in amounts that fall just short
 * of a delay and then just past it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class HomeTests : GameTest {
    /// <summary>
    /// A menu as a scene holds it: built under an inactive root, then woken.
    /// </summary>
    static MenuKit Menu(params MenuType[] types) {
        Transform root = Scenes.Root("Scene");
        MenuKit menu = Scenes.Menu(Scenes.Canvas(root), types);
        root.gameObject.SetActive(true);
        return menu;
    }

    /// <summary>
    /// Menu items are named "Item" plus the enum name, for example "ItemSHOP".
    /// </summary>
    static GameObject Item(MenuKit menu, MenuType type) {
        return menu.transform.Find("Item" + type).gameObject;
    }

    [Fact]
    public void LaunchAppliesStoredSettingsAndLoadsHomeUnderTheLoadingLayer() {
        PlayerPrefs.SetInt("CurrentLv", 3);
        PlayerPrefs.SetInt("audio", 0);
        LaunchManager launch = Scenes.Launch();
        // Surrounding whitespace and the newline are trimmed, which gives "com.kids.full".
        launch.ios_full_version = " com.kids.full\n";
        launch.bgVolume = 0.5f;
        EngineHost.Run(0.1f);
        Assert.Equal("com.kids.full", UnlockManager.full_version);
        Assert.Equal(3, UnlockManager.currentLv);
        // After 0.1 s no module has been entered yet; the studio module comes with the first scene
        // load.
        Assert.Empty(ModuleManager.Instance.EnteredModules);
        RunUntil(() => EngineHost.ScenesLoaded.Count > 0);
        Assert.Equal(new[] { GameKit.STUDIONAME + "studio" }, ModuleManager.Instance.EnteredModules);
        // The stored audio value of 0 mutes the listener.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0.5f, AudioManager.Instance.bgMusicVolume);
        Assert.Equal("SceneHome", EngineHost.CurrentSceneName);
        // The layer outlived the load; the page asks for its removal, which takes nextDelay 2 s.
        Loading loading = Loading.current;
        Assert.True(loading.isLaunchLoading);
        // The 1.8 s run falls short of the delay, and the 0.3 s run passes it, which removes the
        // layer and enters the home module.
        EngineHost.Run(1.8f);
        Assert.Same(loading, Loading.current);
        Assert.Single(ModuleManager.Instance.EnteredModules);
        EngineHost.Run(0.3f);
        Assert.True(loading == null && Loading.current == null);
        Assert.Equal(GameKit.STUDIONAME + "home", ModuleManager.Instance.EnteredModules.Last());
    }

    [Fact]
    public void PlayLeavesForTheStoryThroughTheLoadingLayer() {
        HomeManager home = Scenes.Home();
        // The play button is clicked only after the kit menu has opened.
        RunUntil(() => home.uiController.kitMenu.IsOpen);
        EngineHost.Click(home.uiController.btnPlay.gameObject);
        Assert.True(Played("effect/play_magic"));
        Assert.Contains("Particle", EngineHost.Particles);
        Assert.Equal(0f, Loading.current.nextDelay);
        // The story scene loads between 1.9 s and 2.1 s after the click.
        EngineHost.Run(1.9f);
        Assert.DoesNotContain("SceneStory", EngineHost.ScenesLoaded);
        EngineHost.Run(0.2f);
        Assert.Equal("SceneStory", EngineHost.CurrentSceneName);
    }

    [Fact]
    public void MenuStepsInReportsTapsAndClosesAsItsItemsSay() {
        MenuKit menu = Menu(MenuType.NONE, MenuType.SHOP, MenuType.MAP);
        var taps = new List<MenuType>();
        int shopClosed = 0;
        menu.clickItemHandler += taps.Add;
        menu.onCloseShopCallback += () => shopClosed++;
        // Closing hides the items within half a second, and stepping in shows them again.
        menu.OnClose();
        EngineHost.Run(0.5f);
        Assert.False(Item(menu, MenuType.SHOP).activeSelf);
        menu.StartItemStepIn();
        EngineHost.Run(0.5f);
        Assert.True(Item(menu, MenuType.SHOP).activeSelf);
        EngineHost.Click(Item(menu, MenuType.NONE));
        // A NONE item keeps the menu open, while SHOP closes it and opens the purchase popup.
        Assert.True(menu.IsOpen);
        EngineHost.Click(Item(menu, MenuType.SHOP));
        Assert.False(menu.IsOpen);
        EngineHost.Run(0.5f);
        EngineHost.Click(Find<IapPopUp>().btnClose.gameObject);
        EngineHost.Run(1f);
        // Closing the popup fires the shop-closed callback exactly once.
        Assert.Equal(1, shopClosed);
        // The shop tap closed the menu, so it steps in again before MAP is tapped.
        menu.StartItemStepIn();
        EngineHost.Run(0.5f);
        EngineHost.Click(Item(menu, MenuType.MAP));
        EngineHost.Run(0.1f);
        // Every tap is reported in order, NONE included.
        Assert.Equal(new[] { MenuType.NONE, MenuType.SHOP, MenuType.MAP }, taps);
        Assert.Equal("SceneMap", EngineHost.CurrentSceneName);
    }

    [Fact]
    public void ResetOnTheHomeMenuStartsProgressOver() {
        PlayerPrefs.SetInt("UnlockMapLevel", 4);
        PlayerPrefs.SetInt("lv_complete_count", 3);
        UnlockManager.currentLv = 4;
        GameObject model = new GameObject("Model");
        // A retained player model checks that reset also clears the retained objects.
        GameData.Instance.RetainObject(model, ModelInfo.CLONE_MODEL_PLAYER);
        HomeManager home = Scenes.Home();
        EngineHost.Run(0.5f);
        EngineHost.Click(Item(home.uiController.kitMenu, MenuType.RESET));
        // Prefs are read back, so the checks see what reset saved.
        EngineHost.ReloadPrefs();
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv"));
        Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(model == null);
        Assert.Empty(GameData.Instance.Retains);
    }

    [Fact]
    public void SoundToggleMutesSavesAndTheNextLaunchAppliesIt() {
        Toggle toggle = Menu(MenuType.NONE).GetComponentInChildren<Toggle>();
        EngineHost.Run(0.1f);
        // The toggle starts off while sound is on.
        Assert.False(toggle.isOn);
        EngineHost.Click(toggle.gameObject);
        Assert.True(Played("UI/button_common"));
        Assert.Equal(0f, AudioListener.volume);
        EngineHost.ReloadPrefs();
        Assert.Equal(0, PlayerPrefs.GetInt("audio"));
        // The volume is restored by hand, so the next check shows the launch muting it again.
        AudioListener.volume = 1f;
        Scenes.Launch();
        EngineHost.Run(0.2f);
        Assert.Equal(0f, AudioListener.volume);
        Toggle next = Menu(MenuType.NONE).GetComponentInChildren<Toggle>();
        EngineHost.Run(0.1f);
        // A fresh menu shows the saved mute as on, and clicking it unmutes and saves 1.
        Assert.True(next.isOn);
        EngineHost.Click(next.gameObject);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("audio"));
    }

    [Fact]
    public void PageParticlesAdsAndRandomSoundCadence() {
        HomeManager home = Scenes.Home();
        home.quanpingParticle = Scenes.Add<ParticleSystem>("Quanping", home.transform);
        home.togetherParticle = Scenes.Add<ParticleSystem>("Together", home.transform);
        EngineHost.Run(0.1f);
        // Drops the sounds from startup, so only the particle calls are counted.
        EngineHost.Sounds.Clear();
        GamePageManager.PlayParticle(EGameParticle.QUANPING, new Vector3(1, 2, 0));
        GamePageManager.PlayParticle(EGameParticle.TOGETHER, Vector3.zero, "lv1/9", true);
        GamePageManager.PlayParticle(EGameParticle.LEVELFINISH, Vector3.zero);
        // QUANPING plays the assigned system itself, moved to the given point; TOGETHER with true
        // plays a clone; LEVELFINISH, with no system assigned, plays nothing.
        Assert.Equal(new[] { "Quanping", "Together(Clone)" }, EngineHost.Particles);
        // QUANPING brings its own sound, and TOGETHER plays the sound it was passed.
        Assert.Equal(new[] { "UI/magic", "lv1/9" }, EngineHost.Sounds);
        Assert.Equal(new Vector3(1, 2, 0), home.quanpingParticle.transform.position);
        EngineHost.Run(5.1f);
        // After 5.1 s only the two assigned systems are found under the page.
        Assert.Equal(2, home.GetComponentsInChildren<ParticleSystem>().Length);

        PluginManager.Instance.RaiseAdShown(AdType.BANNER);
        // A banner leaves time running; an in-game ad pauses it until it is removed.
        Assert.Equal(1f, Time.timeScale);
        PluginManager.Instance.RaiseAdShown(AdType.InGame);
        Assert.Equal(0f, Time.timeScale);
        PluginManager.Instance.RaiseAdRemoved(AdType.InGame);
        Assert.Equal(1f, Time.timeScale);

        EngineHost.Sounds.Clear();
        home.SetSounds(new[] { "common 1", "common 2" });
        var played = new List<int>();
        for (int i = 1; i <= 7; i++) {
            int n = EngineHost.Sounds.Count;
            home.PlayRandomSound();
            if (EngineHost.Sounds.Count > n) played.Add(i);
        }
        // Only calls 1, 4 and 7 play, every third call starting with the first, and the two sounds
        // played in a row differ.
        Assert.Equal(new[] { 1, 4, 7 }, played);
        Assert.NotEqual(EngineHost.Sounds[0], EngineHost.Sounds[1]);
        home.PlayAudio("lv1/1");
        home.PlayRandomSound();
        // After PlayAudio the next random call is silent, and the call after it plays.
        Assert.Equal(4, EngineHost.Sounds.Count);
        home.PlayRandomSound();
        Assert.Equal(5, EngineHost.Sounds.Count);
        home.ResetSoundRandCount();
        home.PlayRandomSound();
        // After ResetSoundRandCount the next call plays at once.
        Assert.Equal(6, EngineHost.Sounds.Count);
    }
}
