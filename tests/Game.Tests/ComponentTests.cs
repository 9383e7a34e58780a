/*
 * Drives single game components through the simulated engine host and checks the results:
 * transforms, recorded sounds, scroll positions, retained objects and loaded assets. Each test
 * builds its objects with the Scenes helpers on the fresh engine that the base class sets up. It
 * then feeds pointer input or calls methods, advances time with Run or Step, and asserts on the
 * state that follows. Mouse and Body are the shared helpers: Mouse gives one frame of input, and
 * Body gives a node with a square collider.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GalneTor;
using Xunit;

public class ComponentTests : GameTest {
    // The screen centre (384, 512) is the world origin; 100 pixels a unit.
    static void Mouse(float x, float y, bool down) {
        EngineHost.SetMouse(new Vector3(x, y, 0), down);
        EngineHost.Step(1f / 60f);
    }

    /// <summary>
    /// The component list must include BoxCollider2D or the size line finds no collider; size is in
    /// world units, so a size of 4 spans 400 pixels around the centre.
    /// </summary>
    static GameObject Body(string name, float size, params Type[] components) {
        GameObject go = Scenes.Node(name, null, components);
        go.GetComponent<BoxCollider2D>().size = Vector2.one * size;
        return go;
    }

    [Fact]
    public void UITouchScaleSquashesSoundsAndCallsOnlyWhileEnabledAndInteractable() {
        UITouchScale touch = Scenes.Node("Btn", Scenes.Canvas(null), typeof(Button), typeof(UITouchScale)).GetComponent<UITouchScale>();
        touch.onTouchDown = new UnityEvent();
        touch.onTouchClick = new UnityEvent();
        int downs = 0, clicks = 0;
        touch.onTouchDown.AddListener(() => downs++);
        touch.onTouchClick.AddListener(() => clicks++);
        // Lets the components start before any input arrives.
        EngineHost.Run(0.1f);
        EngineHost.PointerDown(touch.gameObject);
        EngineHost.Run(0.125f);
        // After 0.125 s of holding, the button is squashed: wider than 1.1 and shorter than 0.9.
        Assert.True(touch.transform.localScale.x > 1.1f && touch.transform.localScale.y < 0.9f);
        // A press without downPlaySound makes no sound.
        Assert.Empty(EngineHost.Sounds);
        EngineHost.Run(0.5f);
        // Half a second later the scale has settled back to exactly one.
        Assert.Equal(Vector3.one, touch.transform.localScale);
        EngineHost.Click(touch.gameObject);
        // A click also counts as a press, so downs is 2 (one from the earlier PointerDown) and
        // clicks is 1; only the click played the common button sound.
        Assert.Equal((2, 1), (downs, clicks));
        Assert.Equal(new[] { "UI/button_common" }, EngineHost.Sounds);
        touch.downPlaySound = true;
        EngineHost.PointerDown(touch.gameObject);
        // With downPlaySound set, a bare press now adds a second sound.
        Assert.Equal(2, EngineHost.Sounds.Count);
        touch.GetComponent<Button>().interactable = false;
        EngineHost.Click(touch.gameObject);
        touch.GetComponent<Button>().interactable = true;
        touch.enabled = false;
        EngineHost.Click(touch.gameObject);
        // The press at 44 is the only change: the clicks made while not interactable and while
        // disabled add no press, no click and no sound.
        Assert.Equal((3, 1, 2), (downs, clicks, EngineHost.Sounds.Count));
    }

    [Fact]
    public void SpriteScaleableScalesByThePointersDistanceFromItsCentre() {
        GameObject go = Body("Sticker", 4, typeof(BoxCollider2D), typeof(SpriteScaleable));
        Transform label = Scenes.Node("Label", go.transform).transform;
        go.GetComponent<SpriteScaleable>().keepScaleItems = new[] { label };
        EngineHost.Run(0.1f);
        // Press 1 unit right of centre (484 = 384 + 100), drag to 2 units, then release; the
        // distance doubles, so the scale goes from 1 to about 2.
        Mouse(484, 512, true);
        Mouse(584, 512, true);
        Mouse(584, 512, false);
        // The range allows for float error around 2.
        Assert.InRange(go.transform.localScale.x, 1.99f, 2.03f);
        Assert.Equal(go.transform.localScale.x, go.transform.localScale.y);
        // The child listed in keepScaleItems gets the inverse scale, so it keeps its size on
        // screen.
        Assert.Equal(1f / go.transform.localScale.x, label.localScale.x, 4);
        // Below the centre the ratio would mirror, but past 0.1 the sign is kept.
        Mouse(384, 312, true);
        Mouse(384, 412, true);
        Mouse(384, 412, false);
        Assert.InRange(go.transform.localScale.x, 0.98f, 1.01f);
    }

    [Fact]
    public void SpriteRotatableTurnsWithThePointerOnlyWhenTopmost() {
        GameObject go = Body("Wheel", 4, typeof(BoxCollider2D), typeof(SpriteRotatable));
        go.transform.localEulerAngles = new Vector3(0, 0, 30);
        EngineHost.Run(0.1f);
        // From right of the centre (0°) to above it (90°) the pointer turns 90°, so the starting
        // 30° becomes 120°.
        Mouse(484, 512, true);
        Mouse(384, 612, true);
        Mouse(384, 612, false);
        Assert.Equal(120f, go.transform.localEulerAngles.z, 2);
        GameObject cover = Body("Cover", 4, typeof(BoxCollider2D));
        // The cover has the same size, at z -1 over the wheel's origin.
        cover.transform.position = new Vector3(0, 0, -1);
        Mouse(484, 512, true);
        Mouse(384, 412, true);
        Mouse(384, 412, false);
        // The second drag is a quarter turn the other way, yet the angle stays at 120° because the
        // cover, not the wheel, is on top.
        Assert.Equal(120f, go.transform.localEulerAngles.z, 2);
    }

    [Fact]
    public void ScrollButtonStepsItsScrollRectATenthUntilTheEnd() {
        Transform canvas = Scenes.Canvas(null);
        ScrollRect scroll = Scenes.Add<ScrollRect>("Scroll", canvas);
        ScrollButtonController btn = Scenes.Node("Down", canvas, typeof(Button), typeof(ScrollButtonController)).GetComponent<ScrollButtonController>();
        btn.scrollRect = scroll;
        btn.direction = ScrollButtonController.Direction.DownBtn;
        // Starts midway so one click has room to move down.
        scroll.verticalNormalizedPosition = 0.5f;
        EngineHost.Run(0.1f);
        EngineHost.Click(btn.gameObject);
        EngineHost.Run(0.5f);
        // One down step moves 0.1, from 0.5 to 0.4, once half a second has passed.
        Assert.Equal(0.4f, scroll.verticalNormalizedPosition, 4);
        Assert.True(Played("UI/button_common"));
        scroll.verticalNormalizedPosition = 0f;
        EngineHost.Click(btn.gameObject);
        EngineHost.Run(0.5f);
        // At 0 a further down step leaves the position at 0 instead of going negative.
        Assert.Equal(0f, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void ProgressBarClampsResizesAndSweepsOnlyFromTheEnd() {
        ProgressBar bar = Scenes.Add<ProgressBar>("Progress", Scenes.Canvas(null));
        bar.bar = Scenes.Add<RectTransform>("Bar", bar.transform);
        bar.lights = Scenes.Add<RectTransform>("Lights", bar.transform);
        bar.probar = Scenes.Add<RectTransform>("Fill", bar.transform);
        bar.probar.sizeDelta = new Vector2(100, 40);
        // Out-of-range progress is clamped, here from 1.5 to 1.
        bar.progress = 1.5f;
        EngineHost.Run(0.3f);
        Assert.Equal(1f, bar.progress);
        // At full progress the bar sits at x 335 and the fill is 367 wide; the fill height of 40
        // is kept.
        Assert.Equal(335f, bar.bar.anchoredPosition.x, 2);
        Assert.Equal(new Vector2(367, 40), bar.probar.sizeDelta);
        Assert.Equal(0f, bar.lights.anchoredPosition.x);
        bar.progress = -1f;
        EngineHost.Run(0.3f);
        // At zero the values are x 0 and width 30, so the fill never shrinks below 30.
        Assert.Equal((0f, 0f, 30f), (bar.progress, bar.bar.anchoredPosition.x, bar.probar.sizeDelta.x));
        bar.lights.anchoredPosition = new Vector2(270, 0);
        bar.progress = 0.5f;
        // With the lights at 270, a new progress value starts a sweep at once from -270.
        Assert.Equal(-270f, bar.lights.anchoredPosition.x);
        EngineHost.Run(1.25f);
        bar.progress = 0.6f;
        // 1.25 s into that sweep, setting 0.6 does not restart it: the lights are already past
        // -200.
        Assert.True(bar.lights.anchoredPosition.x > -200f);
        EngineHost.Run(0.5f);
        // The sweep ends at 270.
        Assert.Equal(270f, bar.lights.anchoredPosition.x, 2);
    }

    [Fact]
    public void MoreGameBouncesOnceOnAPressOnItsColliderButNotOverUI() {
        GameObject go = Body("MoreGame", 2, typeof(BoxCollider2D), typeof(MoreGameAnim));
        EngineHost.Run(0.1f);
        // (700, 100) lies far outside the 2-unit collider at the centre, so this press makes no
        // sound.
        Mouse(700, 100, false);
        Mouse(700, 100, true);
        Assert.Empty(EngineHost.Sounds);
        float max = 0;
        for (int press = 0; press < 2; press++) {
            Mouse(384, 512, false);
            Mouse(384, 512, true);
            for (int i = 0; i < 10; i++) {
                Mouse(384, 512, true);
                max = Math.Max(max, go.transform.localScale.x);
            }
        }
        // Two presses give two sounds; the ten held frames after each press play nothing more.
        Assert.Equal(2, EngineHost.Sounds.Count);
        // The bounce peaks between 1.05 and about 1.07.
        Assert.InRange(max, 1.05f, 1.0701f);
        Mouse(384, 512, false);
        EngineHost.SetMouse(new Vector3(384, 512, 0), true, 2);
        EngineHost.Step(1f / 60f);
        Assert.Equal(2, EngineHost.Sounds.Count);
        // Half a second later the scale has settled back to exactly one.
        EngineHost.Run(0.5f);
        Assert.Equal(Vector3.one, go.transform.localScale);
        Image panel = Scenes.Add<Image>("Panel", Scenes.Canvas(null));
        panel.rectTransform.sizeDelta = new Vector2(10, 10);
        Mouse(384, 512, false);
        Mouse(384, 512, true);
        // A UI Image over the centre now takes the press, so no third sound plays.
        Assert.Equal(2, EngineHost.Sounds.Count);
    }

    [Fact]
    public void GameDataKeepsRetainedObjectsAndSharedDataAcrossScenes() {
        GameData data = GameData.Instance;
        GameObject a = new GameObject("A"), b = new GameObject("B");
        data.RetainObject(a, "k");
        data.RetainObject(b, "k");
        // Retaining under a taken key destroys the earlier object; the == null check uses Unity's
        // destroyed-object comparison.
        Assert.True(a == null);
        Assert.Same(b, data.GetObject("k"));
        // A clone without the third argument leaves the retained object in place and has no
        // parent.
        GameObject copy = data.CloneObject(b, "k");
        Assert.Same(b, data.GetObject("k"));
        Assert.Null(copy.transform.parent);
        // With true the clone replaces the retained object, which is destroyed; the kept clone is
        // moved to 1024 on every axis.
        GameObject kept = data.CloneObject(copy, "k", true);
        Assert.True(b == null);
        Assert.Same(kept, data.GetObject("k"));
        Assert.Equal(Vector3.one * 1024f, kept.transform.position);
        ModelInfo.Instance.SetInfo(ModelInfo.ITEMKEY.DRESS, 3);
        GameData.SharedData["FINISHSTORY"] = 1;
        // After a scene load the same GameData instance remains, the retained clone survives, the
        // plain clone is destroyed, and the shared data and model info keep their values.
        SceneManager.LoadScene("SceneMap");
        Assert.Same(data, GameData.Instance);
        Assert.True(copy == null && kept != null);
        Assert.Equal(1, GameData.SharedData["FINISHSTORY"]);
        Assert.Equal(3, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));
        // A key that was never set reads as int.MinValue.
        Assert.Equal(int.MinValue, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.NONE));
        data.RemoveObject("k", false);
        // With false, RemoveObject drops the entry but leaves the object alive.
        Assert.True(kept != null && data.GetObject("k") == null);
        data.RetainObject(new GameObject("C"), "c");
        data.RemoveAllObject();
        Assert.Empty(data.Retains);
    }

    /// <summary>
    /// Solo can only be built through its private constructor; Open has a public one.
    /// </summary>
    class Solo { private Solo() { } }
    class Open { public Open() { } }

    [Fact]
    public void ItemsAnchorsAndSingletonsFollowTheirRules() {
        GameItem item = new GameObject("Dress").AddComponent<GameItem>();
        // The item data sits in a non-public instance field named item, so reflection sets it.
        typeof(GameItem).GetField("item", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item,
            new GameItem.ItemData { index = 2, imgFormat = "dress/img_{0}", iconFormat = "dress/icon_{0}" });
        item.Init();
        item.Setup(5);
        // The image format takes the number given to Setup and the icon format takes the argument
        // of GetIcon.
        Assert.Equal(("dress/img_5", "dress/icon_1", true), (item.GetImage(), item.GetIcon(1), item.show));
        item.Reset();
        // Reset brings the index back to the data's 2 and hides the item.
        Assert.Equal((2, false), (item.index, item.show));
        RectTransform rt = Scenes.Add<RectTransform>("Panel", null);
        rt.sizeDelta = new Vector2(200, 100);
        rt.localScale = Vector3.one * 2;
        Assert.Equal(new Vector2(1, 0), AnchorPoint.GetAnchor(Location.BOTTOM_RIGHT));
        Assert.Equal(new Vector2(200, -100), AnchorPoint.GetOffset(rt, Location.TOP_LEFT));
        // A class with only a private constructor gets one shared instance.
        Assert.Same(Singleton<Solo>.GetInstance(), Singleton<Solo>.GetInstance());
        // A public constructor makes GetInstance throw.
        Assert.Throws<InvalidOperationException>(() => Singleton<Open>.GetInstance());
    }

    [Fact]
    public void AssetKitLoadsFromResourcesAndStreamingAssets() {
        Sprite star = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
        star.name = "star";
        EngineHost.RegisterResource("icons/star", star);
        Texture2D sky = new Texture2D(4, 4) { name = "sky" };
        EngineHost.RegisterResource("bg/sky", sky);
        Assert.Same(star, AssetKit.GetSprite(AssetKit.LoadSprites("icons"), "star"));
        Assert.Same(sky, AssetKit.GetTexture(AssetKit.LoadTextures("bg"), "sky"));
        File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "dress_1.png"), new byte[] { 1 });
        // missing, noTex and replaced start non-null, so a null afterwards shows that the callback
        // ran and was given null.
        Sprite got = null, missing = star;
        Texture2D tex = null, noTex = sky, replaced = sky;
        SpriteRenderer sr = new GameObject("Model").AddComponent<SpriteRenderer>();
        AssetKit kit = AssetKit.Instance;
        kit.StartCoroutine(AssetKit.LoadSpriteAsync("dress_1.png", s => got = s));
        kit.StartCoroutine(AssetKit.LoadSpriteAsync("nope.png", s => missing = s));
        kit.StartCoroutine(AssetKit.LoadTextureAsync("dress_1.png", t => tex = t));
        kit.StartCoroutine(AssetKit.LoadTextureAsync("nope.png", t => noTex = t));
        kit.StartCoroutine(AssetKit.LoadSpriteAndReplace("dress_1.png", sr));
        EngineHost.Run(0.1f);
        // Both loaders name the texture after the file they read.
        Assert.Equal(("dress_1.png", "dress_1.png"), (got.texture.name, tex.name));
        Assert.NotNull(sr.sprite);
        Assert.Null(missing);
        Assert.Null(noTex);
        kit.StartCoroutine(AssetKit.LoadSpriteAndReplace("nope.png", sr, t => replaced = t));
        EngineHost.Run(0.1f);
        Assert.Null(replaced);
        // A failed replace also clears the renderer's sprite.
        Assert.True(sr.sprite == null);
    }
}
