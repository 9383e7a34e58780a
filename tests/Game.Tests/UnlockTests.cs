/*
 * Checks the lock rules for sidebar icons and tools: what a locked item shows, the offer popup it
 * opens, and how a watched video or a paid purchase unlocks it. The constructor first sets the
 * store ids on the launch scene and removes that scene. Each test then builds the locked page and
 * drives it by clicks and drags through EngineHost. The test itself answers each video or purchase
 * request through PluginManager, and the result is read back from PlayerPrefs, UnlockManager and
 * the page's objects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class UnlockTests : GameTest {
    public UnlockTests() {
        // The store ids as the launch scene sets them (its coroutine is cut before it loads home).
        LaunchManager launch = Scenes.Launch();
        // The padding is deliberate: the theory below expects "Purchase:full" and saved keys such
        // as "full", so each id must be trimmed before use.
        launch.ios_full_version = " full ";
        launch.ios_all_content = "content ";
        launch.ios_all_level = " level";
        launch.ios_no_ads = "noads";
        // One frame lets the launch scene apply the ids before it is destroyed; the second frame
        // lets the Destroy take effect, since Unity only removes the object at the end of a frame.
        EngineHost.Step(1 / 60f);
        UnityEngine.Object.Destroy(launch.gameObject);
        EngineHost.Step(1 / 60f);
    }

    static BodyUIController Page() {
        BodyUIController ui = Scenes.LockedPage();
        // Runs the page for 0.1 s so that locks, sprites and toggles are in place before any
        // assert reads them.
        EngineHost.Run(0.1f);
        return ui;
    }

    static T Of<T>(BodyUIController ui, string name) where T : Component {
        // Includes inactive children, and First throws if no object has that name, so a renamed
        // object fails the test at once.
        return ui.transform.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    /// <summary>
    /// A lock is judged only by whether the child "lockImg" exists, so an unlock must destroy it,
    /// not just hide it.
    /// </summary>
    static bool HasLock(Component c) { return c.transform.Find("lockImg") != null; }

    /// <summary>
    /// A paid purchase through the shop popup (the billing stand-in answered by the test).
    /// </summary>
    static void Buy(IapPopUp.IapShopType type) {
        IapPopUp shop = BasePopUp.Show<IapPopUp>("IapPopUp");
        shop.shopType = type;
        // Waits for the popup to open before clicking Buy; the second wait lets it close after the
        // answer.
        EngineHost.Run(0.5f);
        EngineHost.Click(shop.btnBuy.gameObject);
        PluginManager.Instance.AnswerPurchase(true);
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Unlocks a video-locked icon or tool the player's way: tap, the offer's video button, watched.
    /// </summary>
    static void Watch(Component locked) {
        EngineHost.Click(locked.gameObject);
        EngineHost.Run(0.5f);
        EngineHost.Click(Find<IapPopUp>().btnVideo.gameObject);
        PluginManager.Instance.AnswerVideo(true);
        EngineHost.Run(1f);
    }

    [Fact]
    public void LockedIconOpensTheOfferInsteadOfChoosing() {
        BodyUIController ui = Page();
        ToolIconButton video = Of<ToolIconButton>(ui, "IconVideo"), iap = Of<ToolIconButton>(ui, "IconIap"), free = Of<ToolIconButton>(ui, "IconFree");
        int chosen = 0;
        // Counts every choice made through any of the three icons; a locked icon must leave the
        // count at zero.
        foreach (ToolIconButton i in new[] { video, iap, free }) i.onClickEvent.AddListener(() => chosen++);
        Assert.Equal("ad", video.transform.Find("lockImg").GetComponent<Image>().sprite.name);
        Assert.Equal("iap", iap.transform.Find("lockImg").GetComponent<Image>().sprite.name);
        Assert.False(video.GetComponent<Toggle>().interactable);
        Assert.False(HasLock(free));

        // A vertical drag from y 500 to y 300 is a scroll, not a tap, so it must not open an
        // offer.
        EngineHost.Drag(video.gameObject, new Vector2(100, 500), new Vector2(100, 300));
        Assert.Null(Find<IapPopUp>());

        EngineHost.Click(video.gameObject);
        Assert.True(Played("UI/button_common"));
        IapPopUp offer = Find<IapPopUp>();
        // A video-locked icon opens the small popup, tagged with the icon's name so a watched
        // video unlocks that icon.
        Assert.Equal("MiniIapPopup", offer.name);
        Assert.Equal("IconVideo", offer.videoId);
        Assert.Equal(IapPopUp.IapShopType.Full_Decora, offer.shopType);
        UnityEngine.Object.Destroy(offer.gameObject);
        // The destroyed popup is gone only after a frame, so the next Find returns the iap icon's
        // popup.
        EngineHost.Step(1 / 60f);

        EngineHost.Click(iap.gameObject);
        offer = Find<IapPopUp>();
        Assert.StartsWith("IapPopUp", offer.name);
        Assert.Equal("Canvas", offer.transform.parent.tag);
        Assert.Equal(0, chosen);
        // The locked toggle must stay off after the click, as well as being not interactable.
        Assert.False(video.GetComponent<Toggle>().isOn);

        EngineHost.Click(free.gameObject);
        Assert.Equal(1, chosen);
    }

    [Fact]
    public void AWatchedVideoUnlocksTheIcon_AnUnwatchedOneNothing() {
        BodyUIController ui = Page();
        ToolIconButton video = Of<ToolIconButton>(ui, "IconVideo");
        int chosen = 0;
        video.onClickEvent.AddListener(() => chosen++);
        EngineHost.Click(video.gameObject);
        IapPopUp offer = Find<IapPopUp>();
        EngineHost.Run(0.5f);
        EngineHost.Click(offer.btnVideo.gameObject);
        Assert.Contains("ShowRewardVideo", PluginManager.Instance.Calls);
        // A video that is not watched to the end leaves the lock and writes no saved key.
        PluginManager.Instance.AnswerVideo(false);
        EngineHost.Run(0.5f);
        Assert.True(HasLock(video));
        Assert.False(PlayerPrefs.HasKey("IconVideo"));

        EngineHost.Click(offer.btnVideo.gameObject);
        PluginManager.Instance.AnswerVideo(true);
        Assert.True(Played("UI/KeyUnlock"));
        // The particle effect and the unlock sound start at once when the video answer comes,
        // before any frame runs.
        Assert.NotNull(video.transform.Find("IconParticle(Clone)"));
        EngineHost.Run(0.2f);
        // Partway through the unlock animation the icon is scaled up past 1.15; after it ends the
        // scale returns to 1 within three decimals and the popup has closed.
        Assert.True(video.transform.localScale.x > 1.15f);
        EngineHost.Run(0.5f);
        Assert.False(HasLock(video));
        Assert.Equal(1f, video.transform.localScale.x, 3);
        Assert.Null(Find<IapPopUp>());
        Assert.True(UnlockManager.instance.GetSideIconUnlockStatus(video));

        // Once unlocked, one click both turns the toggle on and fires the choice event once.
        EngineHost.Click(video.gameObject);
        Assert.True(video.GetComponent<Toggle>().isOn);
        Assert.Equal(1, chosen);
    }

    [Theory]
    [InlineData(IapPopUp.IapShopType.Full_Version, "full", "full", "content,level", true)]
    [InlineData(IapPopUp.IapShopType.Full_Decora, "content", "content", "content", false)]
    [InlineData(IapPopUp.IapShopType.Full_Level, "level", "level", "level", false)]
    [InlineData(IapPopUp.IapShopType.No_Ads, "noads", "", "", true)]
    public void OnlyAPaidPurchaseSavesAndAnnouncesItsProduct(IapPopUp.IapShopType type, string product, string saved, string events, bool adsRemoved) {
        Scenes.Canvas(null);
        string heard = "";
        Messenger.AddListener("event_unlock_content", () => heard += ",content");
        Messenger.AddListener("event_unlock_level", () => heard += ",level");
        IapPopUp shop = BasePopUp.Show<IapPopUp>("IapPopUp");
        shop.shopType = type;
        EngineHost.Run(0.5f);
        EngineHost.Click(shop.btnBuy.gameObject);
        Assert.Equal("Purchase:" + product, PluginManager.Instance.Calls.Last());
        // A failed purchase must leave every key unsaved, no event heard and ads still shown.
        PluginManager.Instance.AnswerPurchase(false);
        string[] keys = { "full", "content", "level", "noads" };
        Assert.DoesNotContain(keys, k => PlayerPrefs.HasKey(k));
        Assert.Equal("", heard);
        Assert.False(PluginManager.Instance.IsAdRemovedByIAP);

        EngineHost.Click(shop.btnBuy.gameObject);
        PluginManager.Instance.AnswerPurchase(true);
        Assert.Equal(saved, string.Join(",", keys.Where(k => PlayerPrefs.GetInt(k, 0) == 1)));
        // heard starts with a comma for each event, so it is trimmed before comparing.
        Assert.Equal(events, heard.TrimStart(','));
        Assert.Equal(adsRemoved, PluginManager.Instance.IsAdRemovedByIAP);
        EngineHost.Run(0.5f);
        Assert.Null(Find<IapPopUp>());
    }

    [Fact]
    public void BuyingTheFullVersionUnlocksWhatIsOnScreen() {
        BodyUIController ui = Page();
        EngineHost.Click(Of<ToolIconButton>(ui, "IconIap").gameObject);
        EngineHost.Run(0.5f);
        EngineHost.Click(Find<IapPopUp>().btnBuy.gameObject);
        PluginManager.Instance.AnswerPurchase(true);
        // A single frame is enough for icons already on screen to drop their locks.
        EngineHost.Step(1 / 60f);
        Assert.All(ui.layerSidebar.GetComponentsInChildren<ToolIconButton>(), i => Assert.False(HasLock(i)));
        Assert.True(Of<Toggle>(ui, "IconVideo").interactable);
        // The icon is unlocked through the purchase, not through its own saved key.
        Assert.False(PlayerPrefs.HasKey("IconVideo"));
        BaseTool level = Of<BaseTool>(ui, "ToolVideo"), decora = Of<BaseTool>(ui, "ToolIap");
        Assert.False(level.IsLocked);
        Assert.True(level.GetComponent<UITouch>().enabled && level.GetComponent<UGUIDrag>().enabled);
        // ToolVideo becomes usable after this purchase, while ToolIap stays locked.
        Assert.True(decora.IsLocked);
    }

    [Fact]
    public void LockedToolTakesNoInputAndOpensTheVideoOffer() {
        BodyUIController ui = Page();
        BaseTool tool = Of<BaseTool>(ui, "ToolVideo");
        Assert.True(tool.IsLocked);
        Assert.False(tool.GetComponent<UITouch>().enabled || tool.GetComponent<UGUIDrag>().enabled);
        BenchTool bench = tool.GetComponent<BenchTool>();
        // Turning touch off disables the tool component itself, so a click then opens nothing.
        bench.SetTouchEnable(false);
        Assert.False(tool.enabled);
        EngineHost.Click(tool.gameObject);
        Assert.Null(Find<IapPopUp>());
        bench.SetTouchEnable(true);
        Assert.True(tool.enabled);
        // Turning touch back on enables the component, but touch and drag stay off while the tool
        // is locked, so the click opens the offer instead.
        Assert.False(tool.GetComponent<UITouch>().enabled || tool.GetComponent<UGUIDrag>().enabled);
        EngineHost.Click(tool.gameObject);
        IapPopUp offer = Find<IapPopUp>();
        Assert.Equal("MiniIapPopup", offer.name);
        EngineHost.Run(0.5f);
        EngineHost.Click(offer.btnVideo.gameObject);
        PluginManager.Instance.AnswerVideo(true);
        Assert.False(tool.IsLocked);
        Assert.True(Played("UI/KeyUnlock"));
        Assert.True(UnlockManager.instance.GetToolUnlockStatus(tool));
    }

    [Fact]
    public void UnlockRulesAtTheirEdges() {
        BodyUIController ui = Page();
        UnlockManager mgr = UnlockManager.instance;
        ToolIconButton video = Of<ToolIconButton>(ui, "IconVideo"), iap = Of<ToolIconButton>(ui, "IconIap");
        BaseTool tool = Of<BaseTool>(ui, "ToolVideo"), iapTool = Of<BaseTool>(ui, "ToolIap");

        Watch(video);
        Watch(tool);
        // Copies the icon's saved video unlock to the iap icon's key; the assert after it expects
        // that key to leave an iap-locked icon locked.
        PlayerPrefs.SetString("IconIap", PlayerPrefs.GetString("IconVideo"));
        Age("IconVideo", 23.9);
        Age("ToolVideo", 23.9);
        Assert.True(mgr.GetSideIconUnlockStatus(video));
        Assert.False(mgr.GetSideIconUnlockStatus(iap));
        Assert.True(mgr.GetToolUnlockStatus(tool));
        // The asserts expect the video unlock to hold after the first Age calls and to lapse after
        // these.
        Age("IconVideo", 0.2);
        Age("ToolVideo", 0.2);
        Assert.False(mgr.GetSideIconUnlockStatus(video));
        Assert.False(mgr.GetToolUnlockStatus(tool));

        Buy(IapPopUp.IapShopType.Full_Decora);
        Assert.True(mgr.GetSideIconUnlockStatus(iap));
        // The decor purchase unlocks the iap icon but neither the lapsed video tool nor all
        // levels.
        Assert.False(mgr.GetToolUnlockStatus(tool));
        Assert.False(mgr.GetUnlockAllLevel());
        Buy(IapPopUp.IapShopType.Full_Level);
        Assert.True(mgr.GetToolUnlockStatus(iapTool));
        // An icon's status follows its own shop type, so the decor purchase no longer covers it
        // once its type changes.
        iap.iapShopType = IapPopUp.IapShopType.No_Ads;
        Assert.False(mgr.GetSideIconUnlockStatus(iap));
        Assert.False(mgr.GetUnlockFullVersion());
        Buy(IapPopUp.IapShopType.No_Ads);
        // By this point decor, levels and no-ads have all been bought, and full-version status now
        // reads true.
        Assert.True(mgr.GetUnlockFullVersion());

        // Clearing every saved key means the Full_Version purchase alone must make all three
        // checks below pass.
        PlayerPrefs.DeleteAll();
        Buy(IapPopUp.IapShopType.Full_Version);
        Assert.True(mgr.GetUnlockAllLevel() && mgr.GetToolUnlockStatus(tool) && mgr.GetSideIconUnlockStatus(video));
    }
}
