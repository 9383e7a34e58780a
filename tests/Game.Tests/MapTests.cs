/*
 * Tests the level map, the rating and present popups, and the scene lock. OpenMap seeds saved
 * progress in PlayerPrefs, reinitialises UnlockManager and loads SceneMap through Loading, so it
 * must run before anything reads MapManager.Instance. Lv and Look then read each level object's
 * sprite name and collider. Taps go through the map's input, walks are followed by polling the
 * marker's position, and scene changes are checked in EngineHost.ScenesLoaded.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class MapTests : GameTest {
    public MapTests() {
        // Registering the builders lets Loading and the lock's map button create these scenes and
        // popups by name.
        EngineHost.RegisterScene("SceneMap", () => Scenes.Map());
        Scenes.RegisterRateUs();
        Scenes.RegisterPresent();
    }

    /// <summary>
    /// Progress as saved by earlier play, then the map loaded through Loading and its animation run.
    /// </summary>
    static MapViewController OpenMap(int unlocked, int current, int completed = 0) {
        PlayerPrefs.SetInt("UnlockMapLevel", unlocked);
        PlayerPrefs.SetInt("CurrentLv", current);
        PlayerPrefs.SetInt("lv_complete_count", completed);
        // Init rereads the values just saved, so the map draws from this progress and not from an
        // earlier test's.
        UnlockManager.instance.Init();
        Loading.Create("SceneMap");
        // Both conditions must hold: the manager exists and the loading page has gone.
        RunUntil(() => MapManager.Instance && Loading.current == null);
        return MapManager.Instance.viewController;
    }

    static void ShowAnimDone() {
        RunUntil(() => Played("UI/show"));
        // The extra half second lets the show animation finish after its sound.
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Levels are the children of roadLvs in order, so level 1 is child 0.
    /// </summary>
    static Transform Lv(MapViewController view, int lv) { return view.roadLvs.GetChild(lv - 1); }

    static string Look(MapViewController view, int lv) {
        Transform t = Lv(view, lv);
        // A disabled collider adds "-off", so a gray, untappable level reads "gray-off".
        return t.GetComponent<SpriteRenderer>().sprite.name + (t.GetComponent<Collider2D>().enabled ? "" : "-off");
    }

    [Fact]
    public void MapDrawsTheLevelsAndRevealsTheOneJustUnlocked() {
        // After the ending story: the exercise level (5) unlocked level 6.
        GameData.SharedData["UnlockedMap"] = 6;
        // Six levels are unlocked with level 5 current, yet before the show animation level 6
        // still looks locked.
        MapViewController view = OpenMap(6, 5);
        Assert.Equal(GameKit.STUDIONAME + "map", ModuleManager.Instance.EnteredModules.Last());
        Assert.True(ModuleManager.Instance.AdRequests.Last());
        Assert.Equal("gray-off", Look(view, 6));
        ShowAnimDone();
        // The animation redraws all seven levels with one map_level sound each. Level 6 ends
        // "unlocked" and level 7 stays gray and off.
        Assert.Equal(new[] { "unlocked", "unlocked", "unlocked", "unlocked", "current", "unlocked", "gray-off" }, Enumerable.Range(1, 7).Select(i => Look(view, i)));
        Assert.Equal(7, EngineHost.Sounds.Count(s => s == "effect/map_level"));
        Assert.Equal(new[] { "UI/shiny", "UI/show" }, EngineHost.Sounds.Where(s => s.StartsWith("UI/")));
        Assert.Contains("Together", EngineHost.Particles);
        Assert.Equal(Lv(view, 5).position, view.sign.position);
        Assert.Equal(Vector3.one, view.sign.localScale);
        Assert.True(view.thinModel.activeSelf && !view.fatModel.activeSelf);
        // The map consumes the UnlockedMap entry, so the reveal is not repeated.
        Assert.False(GameData.SharedData.ContainsKey("UnlockedMap"));

        Tap(Lv(view, 7).position);
        EngineHost.Run(1f);
        // Level 7 is locked, so the tap gives no click sound.
        Assert.False(Played("UI/hd_fx_sys_itemplus"));

        // A reset afterwards does not reveal level 6 again.
        EngineHost.Click(MapManager.Instance.uiController.menuKit.transform.GetChild(0).gameObject);
        EngineHost.Run(2f);
        Assert.Equal("gray-off", Look(view, 6));
        // Reset redraws the map without a second reveal, so "UI/shiny" is still heard only once.
        Assert.Single(EngineHost.Sounds, "UI/shiny");
    }

    [Fact]
    public void TapOnALevelWalksTheMarkerThereAndLoadsIt_ATapDuringTheWalkIsIgnored() {
        MapViewController view = OpenMap(3, 1);
        ShowAnimDone();
        // From level 1, the road to level 3 passes through L1's steps.
        Transform step = Lv(view, 1).Find("steps").GetChild(1);
        Tap(Lv(view, 3).position);
        Assert.True(Played("UI/hd_fx_sys_itemplus"));
        // The tapped level's scale changes as tap feedback.
        Assert.NotEqual(Vector3.one, Lv(view, 3).localScale);
        RunUntil(() => Vector3.Distance(view.sign.position, step.position) < 0.01f);
        // The fat model shows while the marker walks.
        Assert.True(view.fatModel.activeSelf);
        // The full-screen blocker is up for the walk: a tap on level 1 is not for the map.
        Assert.NotNull(GameObject.Find("BlockLayer2"));
        Tap(Lv(view, 1).position);
        Assert.Equal(1, EngineHost.Sounds.Count(s => s == "UI/hd_fx_sys_itemplus"));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneLevel3"));
        // The ignored tap on level 1 started no load.
        Assert.DoesNotContain("SceneLevel1", EngineHost.ScenesLoaded);
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));
        // Both the saved and the in-memory current level follow the chosen one.
        Assert.Equal(3, UnlockManager.currentLv);
    }

    [Fact]
    public void WalkingBackPassesTheStepsInReverse_TheCurrentLevelLoadsAtOnce() {
        MapViewController view = OpenMap(3, 3);
        ShowAnimDone();
        Assert.True(view.thinModel.activeSelf);
        Transform steps = Lv(view, 1).Find("steps");
        Tap(Lv(view, 1).position);
        // Going from 3 to 1, the marker reaches step 1 before step 0, the reverse of the walk out.
        RunUntil(() => Vector3.Distance(view.sign.position, steps.GetChild(1).position) < 0.01f);
        Assert.True(view.fatModel.activeSelf);
        RunUntil(() => Vector3.Distance(view.sign.position, steps.GetChild(0).position) < 0.01f);
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneLevel1"));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv"));
        // OpenMap waits for Loading.current to be null, so the loading page left by the level load
        // is removed first.
        Loading.current.Remove(); // as the level's page would

        view = OpenMap(3, 2);
        ShowAnimDone();
        Vector3 at = view.sign.position;
        Tap(Lv(view, 2).position);
        // Tapping the current level shows the "click" sprite and loads it without moving the
        // marker.
        Assert.Equal("click", Look(view, 2));
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneLevel2"), 2.5f);
        Assert.Equal(at, view.sign.position);
    }

    [Fact]
    public void ResetItemRedrawsTheLevels_MoreGameClosesTheMenu() {
        MapViewController view = OpenMap(4, 3);
        ShowAnimDone();
        MenuKit menu = MapManager.Instance.uiController.menuKit;
        EngineHost.Click(menu.transform.GetChild(0).gameObject);
        EngineHost.Run(2f);
        // Reset takes progress back to level 1: level 1 is current, the others are gray and off,
        // and the marker sits on level 1.
        Assert.Equal(new[] { "current", "gray-off", "gray-off", "gray-off" }, Enumerable.Range(1, 4).Select(i => Look(view, i)));
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv"));
        Assert.Equal(Lv(view, 1).position, view.sign.position);
        Assert.True(view.fatModel.activeSelf);

        // Opens the menu so the MoreGame click can be seen to close it.
        menu.StartItemStepIn();
        EngineHost.Click(MapManager.Instance.uiController.btnMoreGame.gameObject);
        Assert.False(menu.IsOpen);
        Assert.Contains("MoreGame", PluginManager.Instance.Calls);
    }

    [Theory]
    [InlineData(3, 3, false, true)]
    [InlineData(3, 6, false, true)]
    [InlineData(3, 0, false, false)]
    [InlineData(3, 4, false, false)]
    [InlineData(2, 3, false, false)]
    [InlineData(4, 3, false, false)]
    [InlineData(3, 3, true, false)]
    public void RatingAsksOnlyOnLevelThreeEveryThirdCompletion(int current, int count, bool rated, bool asks) {
        // Once rated, the player is never prompted, whatever the count.
        if (rated) UnlockManager.instance.SaveRateused();
        OpenMap(4, current, count);
        EngineHost.Run(2f);
        // In these rows the popup appears only with current level 3 and a count of 3 or 6. When it
        // does, the map's show sound does not play.
        Assert.Equal(asks, Find<RateUsPopUp>() != null);
        Assert.Equal(!asks, Played("UI/show"));
    }

    [Fact]
    public void RateSavesAndCloses_WhyReopensOnTheSecondLayer() {
        OpenMap(4, 3, 3);
        EngineHost.Run(1f);
        RateUsPopUp rate = Find<RateUsPopUp>();
        Assert.True(rate.layerFirst.activeSelf && !rate.layerSecond.activeSelf);
        EngineHost.Click(rate.layerFirst.transform.Find("BtnWhy").gameObject);
        EngineHost.Run(1f);
        RateUsPopUp second = Find<RateUsPopUp>();
        Assert.True(second != rate && second.layerSecond.activeSelf && !second.layerFirst.activeSelf);
        // Why resets the completion count from 3 to 0 and opens a new popup on its second layer,
        // and no level sounds play meanwhile.
        Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
        Assert.False(Played("effect/map_level"));
        EngineHost.Click(second.layerSecond.transform.Find("BtnRate").gameObject);
        EngineHost.Run(2f);
        Assert.True(UnlockManager.instance.GetRateused());
        // Rate records the rating, calls the plugin, closes the popup and lets the map's show
        // animation play.
        Assert.Contains("rateUs", PluginManager.Instance.Calls);
        Assert.Null(Find<RateUsPopUp>());
        Assert.True(Played("UI/show"));
    }

    [Fact]
    public void SceneLockOpensTheVideoOfferAndLiftsOnlyOnAWatchedVideo() {
        OpenMap(2, 1);
        int called = 0;
        MapManager.Instance.ShowSceneLock(UnlockManager.Level2, () => called++);
        ScenLockedController lk = Find<ScenLockedController>();
        // The lock is placed under the object tagged Canvas.
        Assert.Equal("Canvas", lk.transform.parent.tag);
        EngineHost.Run(1.5f);
        // After 1.5 s the mask has faded in to alpha 0.7.
        Assert.Equal(0.7f, lk.mask.color.a, 3);
        Assert.NotEqual(Vector3.zero, lk.lockBtn.localScale);
        IapPopUp offer = Find<IapPopUp>();
        Assert.Equal(IapPopUp.IapShopType.Full_Level, offer.shopType);
        Assert.Equal(UnlockManager.Level2, offer.videoId);
        EngineHost.Click(lk.lockBtn.gameObject);
        // Clicking the lock button opens a second offer, so two IapPopUp objects exist.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<IapPopUp>().Length);

        EngineHost.Click(offer.btnVideo.gameObject);
        // A video reported unwatched leaves the callback uncalled and stores no key for Level2.
        PluginManager.Instance.AnswerVideo(false);
        EngineHost.Run(1f);
        Assert.Equal(0, called);
        Assert.False(PlayerPrefs.HasKey(UnlockManager.Level2));

        EngineHost.Click(offer.btnVideo.gameObject);
        PluginManager.Instance.AnswerVideo(true);
        // A watched video plays the unlock sound at once; the callback and the lock's removal
        // follow within the next second.
        Assert.True(Played("UI/KeyUnlock"));
        EngineHost.Run(1f);
        Assert.Equal(1, called);
        Assert.Null(Find<ScenLockedController>());
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus(UnlockManager.Level2));
    }

    [Fact]
    public void SceneLockHoldsFor24HoursAfterAVideo() {
        OpenMap(2, 1);
        int called = 0;
        MapManager.Instance.ShowSceneLock(UnlockManager.Level2, () => called++);
        EngineHost.Run(1.5f);
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        PluginManager.Instance.AnswerVideo(true);
        EngineHost.Run(1f);
        Assert.Equal(1, called);
        // Inside the window the lock is skipped and the callback runs straight away.
        Age(UnlockManager.Level2, 23.9);
        MapManager.Instance.ShowSceneLock(UnlockManager.Level2, () => called++);
        Assert.Equal(2, called);
        Assert.Null(Find<ScenLockedController>());

        // The further aging takes the unlock past the window, so the lock shows again and the
        // callback waits.
        Age(UnlockManager.Level2, 0.2);
        MapManager.Instance.ShowSceneLock(UnlockManager.Level2, () => called++);
        EngineHost.Run(1.5f);
        Assert.Equal(2, called);
        Assert.NotNull(Find<ScenLockedController>());

        // The unlock event lifts the lock and runs the waiting callback.
        Messenger.Broadcast("event_unlock_level");
        EngineHost.Run(1f);
        Assert.Equal(3, called);
        Assert.Null(Find<ScenLockedController>());
    }

    [Fact]
    public void SceneLockMapButtonGoesBackToTheMap() {
        OpenMap(2, 1);
        MapManager.Instance.ShowSceneLock(UnlockManager.Level3, null);
        EngineHost.Run(1.5f);
        EngineHost.Click(Find<ScenLockedController>().transform.Find("BtnMap").gameObject);
        // The first SceneMap load came from OpenMap; the lock's map button makes the second.
        RunUntil(() => EngineHost.ScenesLoaded.Count(s => s == "SceneMap") == 2);
    }

    [Fact]
    public void APaidLevelPurchaseLiftsTheLockAfterAnEarlierLockWasLeftByItsMapButton() {
        EngineHost.RegisterScene("SceneLevel2", () => Scenes.Level2());
        Scenes.RegisterLevel2Popups();
        Scenes.RegisterLevel3();
        OpenMap(3, 1);
        Loading.Create("SceneLevel2");
        RunUntil(() => Find<ScenLockedController>() != null && Find<IapPopUp>() != null);
        EngineHost.Run(1f);
        EngineHost.Click(Find<ScenLockedController>().transform.Find("BtnMap").gameObject);
        // The map's reload must finish before level 3 is asked for.
        RunUntil(() => EngineHost.ScenesLoaded.Count(s => s == "SceneMap") == 2 && Loading.current == null);
        Loading.Create("SceneLevel3");
        RunUntil(() => Find<ScenLockedController>() != null && Find<IapPopUp>() != null);
        EngineHost.Run(1f);
        EngineHost.Click(Find<IapPopUp>().btnBuy.gameObject);
        PluginManager.Instance.AnswerPurchase(true);
        EngineHost.Run(1f);
        // A completed purchase stores 1 under all_level and closes both the lock and the offer,
        // although an earlier lock was left through its map button.
        Assert.Equal(1, PlayerPrefs.GetInt(UnlockManager.all_level));
        Assert.Null(Find<ScenLockedController>());
        Assert.Null(Find<IapPopUp>());
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void PresentGivesOneRandomRewardThenTheMap() {
        // A canvas with no parent scene gives the popup somewhere to show.
        Scenes.Canvas(null);
        PresentPopupController p = BasePopUp.Show<PresentPopupController>("PresentPopup");
        Image[] boxes = { p.box1, p.box2, p.box3 };
        foreach (Image box in boxes) {
            Image b = box;
            // The prefab's buttons have no click handlers, so each box is wired to OnClickBox
            // here.
            b.GetComponent<Button>().onClick.AddListener(() => p.OnClickBox(b));
        }
        bool done = false;
        p.OnComplete = () => done = true;
        // Boxes start non-interactable and become tappable only after the popup's opening.
        RunUntil(() => p.box1.GetComponent<Button>().interactable, 3f);
        Assert.All(boxes, b => Assert.True(b.GetComponent<Button>().interactable));
        EngineHost.Click(p.box2.gameObject);
        // After one pick, no box can be tapped again.
        Assert.All(boxes, b => Assert.False(b.GetComponent<Button>().interactable));
        // The reward's name must be one of five decoration paths or six sticker paths.
        Assert.Matches("^(lv4/decorations/[1-5]|popup/DesignDress/sticker/[1-6])$", p.reward.sprite.name);
        Assert.True(p.itemLight.gameObject.activeSelf);
        RunUntil(() => done, 8f);
        Assert.Contains("Particle", EngineHost.Particles);
        Assert.Equal(0f, p.box1.color.a, 3);
        // After OnComplete and the particle, the boxes have faded out and the map loads.
        RunUntil(() => EngineHost.ScenesLoaded.Contains("SceneMap"));
    }
}
