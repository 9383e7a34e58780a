/*
 * Builds Level 3's makeup scene and its two popups out of plain objects, so the tests can load
 * them through EngineHost. Level3 creates the manager and its story, view and UI controllers. It
 * also builds the model with named drop spots and two benches whose tools are wired to the view's
 * hover and drag handlers. RegisterLevel3 registers the popup prefabs, adds the end storyboard's
 * "after" slot and registers Level3 as the factory for "SceneLevel3". Level3 looks up each bench's
 * tool panel by the child name "Tools" that Bench gives it, so the two must stay in step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalneTor;

/// <summary>
/// SceneLevel3 (makeup) and the popups it opens, as the engine would load them.
/// </summary>
public static partial class Scenes {
    /// <summary>
    /// Sets the world position after parenting, so a spot placed under a sprite still lands at (x,
    /// y) wherever that sprite is; z is always 0.
    /// </summary>
    public static BoxCollider2D Spot(string name, Transform parent, float x, float y) {
        BoxCollider2D col = Add<BoxCollider2D>(name, parent);
        col.transform.position = new Vector3(x, y, 0);
        return col;
    }

    /// <summary>
    /// A bench tool (an item with BenchTool) at (x, -4).
    /// </summary>
    static GameObject Tool(string name, Transform panel, float x, Action<CollisionTriggerTool> hover, params Collider2D[] targets) {
        // Adds a BenchTool on top of Item and sets its doneAnimImmediately to true, so the object
        // is among those a GetComponentsInChildren<BenchTool> search finds.
        GameObject go = Item(name, panel, x, hover, targets);
        Set(go.AddComponent<BenchTool>(), "doneAnimImmediately", true);
        return go;
    }

    /// <summary>
    /// A bench item at (x, -4); with hover, a CollisionTriggerTool over the targets calling hover.
    /// </summary>
    static GameObject Item(string name, Transform panel, float x, Action<CollisionTriggerTool> hover = null, params Collider2D[] targets) {
        // Every item gets an Image and a UGUIDrag; with no hover, no CollisionTriggerTool is
        // added, so such an item (ToolLip, LipDiy1) can only be dragged.
        GameObject go = Node(name, panel, typeof(RectTransform), typeof(Image), typeof(UGUIDrag));
        go.transform.position = new Vector3(x, -4, 0);
        if (hover != null) {
            // An Action<CollisionTriggerTool> can't be passed directly as the event's listener
            // delegate, so a lambda forwards to it.
            go.AddComponent<CollisionTriggerTool>().onHover.AddListener(t => hover(t));
        }
        // The targets are only appended, so callers can add more spots to the same list later, as
        // Level3 does with the six brows.
        if (targets.Length > 0) go.GetComponent<CollisionTriggerTool>().targets.AddRange(targets);
        return go;
    }

    static GameObject Bench(string name, Transform parent) {
        GameObject bench = Node(name, parent, typeof(RectTransform), typeof(ActionKit), typeof(BenchKit));
        Set(bench.GetComponent<BenchKit>(), "toolPanel", Node("Tools", bench.transform, typeof(RectTransform)));
        // Starts hidden; StartLevel in the tests waits until benchFirst becomes active.
        bench.SetActive(false);
        return bench;
    }

    static SpriteRenderer SpriteItem(string name, Transform parent, float alpha = 1f) {
        SpriteRenderer sr = Add<SpriteRenderer>(name, parent);
        // A white tint keeps the sprite's own colours; alpha 0 (the wax and the face mask) makes
        // the item start invisible, and the tests check the alpha the level sets later.
        sr.color = new Color(1, 1, 1, alpha);
        return sr;
    }

    /// <summary>
    /// Assigns every controller field and listener, activates the root, and returns the manager,
    /// which the registered scene factory discards.
    /// </summary>
    public static MakeupManager Level3() {
        Transform root = Root("SceneLevel3");
        Transform canvas = Canvas(root);
        MakeupManager manager = Add<MakeupManager>("MakeupManager", root);
        manager.levelfinishParticle = Add<ParticleSystem>("LevelFinish", root);
        manager.togetherParticle = Add<ParticleSystem>("Together", root);
        manager.quanpingParticle = Add<ParticleSystem>("Quanping", root);
        MakeupStoryController story = Add<MakeupStoryController>("Story", root);
        MakeupViewController view = Add<MakeupViewController>("View", root);
        MakeupUIController ui = Add<MakeupUIController>("UI", canvas);
        manager.storyController = story;
        manager.viewController = view;
        manager.uiController = ui;
        ui.kitMenu = Menu(ui.transform);
        ui.layerSidebar = Node("LayerSidebar", ui.transform, typeof(RectTransform), typeof(ActionKit));
        ui.layerSidebar.SetActive(false);
        // The sidebar sits inside the hidden LayerSidebar, so the sidebar test checks that layer's
        // activeSelf.
        ui.kitSidebar = Node("Sidebar", ui.layerSidebar.transform, typeof(RectTransform), typeof(ScrollRect)).AddComponent<SidebarKit>();
        // layerBench begins as the first bench; the full-run test expects it to point at
        // benchSecond once the first bench is finished.
        ui.layerBench = ui.benchFirst = Bench("LayerBench", ui.transform);
        ui.benchSecond = Bench("LayerMakeup", ui.transform);

        // The model: brows, acne, lip hair, mask, freckles and eyes, with their drop spots.
        Transform model = Node("LayerModel", view.transform, typeof(ActionKit)).transform;
        view.layerModel = model.gameObject;
        view.kitModel = model.GetComponent<ActionKit>();
        Node("LayerMakeup", model, typeof(PreloadKit));
        view.itemTowel = SpriteItem("Towel", model).gameObject;
        view.itemHair = Node("Hair", model);
        view.itemMask = Node("MaskItem", model);
        view.item_stencils = new[] { SpriteItem("Stencil", model) };
        view.arrowLeft = Node("ArrowLeft", model);
        view.arrowRight = Node("ArrowRight", model);
        Collider2D[] brows = new Collider2D[6];
        view.zaMeiMaoLeft = new GameObject[3];
        view.zaMeiMaoRight = new GameObject[3];
        // The brows sit at x = -1.5 + i * 0.6, so i = 0 is at -1.5 and i = 5 at 1.5, all at y = 3.
        // Indices 0–2 fill zaMeiMaoLeft and 3–5 fill zaMeiMaoRight at i % 3; for example, i = 4
        // goes to zaMeiMaoRight[1].
        for (int i = 0; i < 6; i++) {
            SpriteRenderer b = SpriteItem("Brow" + i, model);
            brows[i] = Spot("collider_brow" + i, b.transform, -1.5f + i * 0.6f, 3f);
            (i < 3 ? view.zaMeiMaoLeft : view.zaMeiMaoRight)[i % 3] = b.gameObject;
        }
        view.kitTuoPan = Add<ActionKit>("TuoPan", model);
        view.kitTuoPanYaTao = Add<ActionKit>("TuoPanYaTao", model);
        // The tray is a drop target for both the tweezers and the teeth clip.
        BoxCollider2D tray = Spot("collider_tuopan", model, 2.5f, 0f);
        view.imgMeiMaoJiaNormal = Add<Image>("Normal", ui.transform);
        view.imgMeiMaoJiaHold = Add<Image>("Hold", ui.transform);
        // acnes[0] is the collider's own object, so its Collider2D is this BoxCollider2D, which
        // the acne tool then targets.
        view.acnes = new[] { Spot("Acne", model, 0.5f, 1.5f).gameObject };
        view.spriteChunMao = SpriteItem("ChunMao", model);
        view.spriteChunMaoMiLa = SpriteItem("ChunMaoMiLa", model, 0f);
        BoxCollider2D lip = Spot("collider_lip", model, 0f, 0.5f);
        view.tranChunMaoTiePanel = Node("TiePanel", model).transform;
        Node("Tie0", view.tranChunMaoTiePanel);
        Node("Tie1", view.tranChunMaoTiePanel);
        view.spriteMask = SpriteItem("FaceMask", model, 0f);
        BoxCollider2D face = Spot("collider_face", model, 0f, 2f);
        view.kitClock = Add<ActionKit>("Clock", model);
        Add<ActionKit>("Digit", view.kitClock.transform);
        SpriteRenderer tao = SpriteItem("YaTao", model);
        // Parenting the spot under YaTao lets the tests reach it as "YaTao/collider_teeth" and
        // later find YaTao itself under TuoPanYaTao.
        BoxCollider2D teeth = Spot("collider_teeth", tao.transform, -1f, 0f);
        view.spriteQueBan = SpriteItem("QueBan", model);
        BoxCollider2D cheek = Spot("collider_cheek", model, 1f, 1f);
        view.layerEyeShadow = Node("EyeShadow", model).transform;
        BoxCollider2D eye = Spot("collider_eye", model, -1f, 2.5f);

        // The first bench: tweezers, acne, wax (two steps), face mask (two steps), lipstick tools
        // that open the sidebar, the clip and the powder. ToolMiLa and ToolMianMo are plain items, swapped for their
        // second step.
        Transform first = ui.benchFirst.transform.Find("Tools");
        // The tray comes first in the tweezers' targets, and the six brows are appended after it.
        GameObject brow = Tool("ToolMeiMaoJia", first, -3f, view.OnHoverMeiMaoJia, tray);
        brow.GetComponent<CollisionTriggerTool>().targets.AddRange(brows);
        brow.GetComponent<CollisionTriggerTool>().onDragStart.AddListener(view.OnToolMeiMaoJiaStart);
        brow.GetComponent<CollisionTriggerTool>().onDragEnd.AddListener(view.OnToolMeiMaoJiaEnd);
        Tool("ToolDouDou", first, -2f, view.OnHoverAcne, view.acnes[0].GetComponent<Collider2D>());
        // ToolMiLa shares its x with ToolMiLa2, which starts hidden. Only the second step carries
        // a BenchTool, so only it can be marked done; ToolMianMo and ToolMianMo2 follow the same
        // pattern.
        Item("ToolMiLa", first, -1f, view.OnHoverChunMaoMiLa, lip);
        Tool("ToolMiLa2", first, -1f, view.OnHoverChunMaoMiLaTie, lip).SetActive(false);
        CollisionTriggerTool mask = Item("ToolMianMo", first, 0f, view.OnHoverMianMo, face).GetComponent<CollisionTriggerTool>();
        mask.onDragStart.AddListener(view.OnHoverMianMoStart);
        mask.onDragEnd.AddListener(view.OnHoverMianMoEnd);
        Tool("ToolMianMo2", first, 0f, view.OnHoverMianMo2, face).SetActive(false);
        // A null hover leaves ToolLip without a CollisionTriggerTool; the sidebar test expects
        // that dropping it opens the sidebar.
        Tool("ToolLip", first, 1f, null).AddComponent<SidebarData>();
        Item("LipDiy1", first, 2f).AddComponent<SidebarData>(); // the lip case: no bench tool to finish

        // The clip targets the teeth first and then the tray.
        CollisionTriggerTool clip = Tool("ToolYaTaoJia", first, 3f, view.OnHoverYaTaoJia, teeth, tray).GetComponent<CollisionTriggerTool>();
        clip.onDragStart.AddListener(view.OnToolYaTaoJiaStart);
        clip.onDragEnd.AddListener(view.OnToolYaTaoJiaEnd);
        Tool("ToolSanFen", first, -3.5f, view.OnHoverQueBan, cheek);

        // The second bench: the eye shadow.
        Tool("ToolYanYing", ui.benchSecond.transform.Find("Tools"), 0f, view.OnHoverEyeShadow, eye);
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// AcnePopup: the glass to tap, the hand hint (two poses), the spot and its squeeze animation.
    /// </summary>
    public static void RegisterAcnePopup() {
        AcnePopup popup = Prefab("AcnePopup", typeof(AcnePopup)).GetComponent<AcnePopup>();
        UITouchScale glass = Add<UITouchScale>("Glass", popup.transform);
        // A fresh UnityEvent gives the glass a click event for the test's tap to raise.
        glass.onTouchClick = new UnityEvent();
        popup.glass = glass.transform;
        popup.hand = Node("Hand", popup.transform).transform;
        Node("Up", popup.hand);
        // Only the Up pose starts shown.
        Node("Down", popup.hand).SetActive(false);
        popup.acne = Node("Acne", popup.transform).transform;
        popup.animAcne = Add<Animator>("Squeeze", popup.acne);
        // The squeeze starts hidden; the acne test expects it to be active after the glass tap.
        popup.animAcne.gameObject.SetActive(false);
        popup.kitClose = Add<ActionKit>("BtnClose", popup.transform);
    }

    /// <summary>
    /// EyeShadowPopup: the colour sidebar (icons eyeshadow/1..3 and a reset item), the painter and
    /// a decoration container in the layer kept on close, and a close button.
    /// </summary>
    public static void RegisterEyeShadowPopup() {
        GameObject go = Prefab("EyeShadowPopup", typeof(EyeShadowPopupController), typeof(EyeShadowPopupUIController));
        EyeShadowPopupController popup = go.GetComponent<EyeShadowPopupController>();
        EyeShadowPopupUIController ui = go.GetComponent<EyeShadowPopupUIController>();
        ui.kitSidebar = Node("Sidebar", go.transform, typeof(RectTransform), typeof(ScrollRect)).AddComponent<SidebarKit>();
        popup.layerEyeShadow = Node("LayerEyeShadow", go.transform);
        popup.painter = Add<RenderTexturePainter>("Painter", popup.layerEyeShadow.transform);
        popup.painter.canvasMat = new Material((Shader)null);
        popup.decorationContainer = Node("Decorations", popup.layerEyeShadow.transform).transform;
        // This sticker is in the container before any tap, so after two sticker taps the container
        // holds three children, with the new ones at indices 1 and 2.
        Spot("Sticker", popup.decorationContainer, 3f, 3f);
        TargetNode node = Add<TargetNode>("ColourNode", go.transform);
        node.iconFormat = "eyeshadow/{0}.png";
        // Registers eyeshadow/1 to eyeshadow/3; with the reset sprite, this makes the four buttons
        // the test finds: Item_1 to Item_3 and Item_reset.
        Icons("eyeshadow/", 3);
        popup.firstData = Add<SidebarData>("ToolColour", go.transform);
        popup.firstData.targetNode = node;
        popup.firstData.spriteReset = UnityEngine.Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), Vector2.zero);
        popup.firstData.spriteReset.name = "reset";
        popup.firstData.template = Node("Template", go.transform, typeof(RectTransform), typeof(ToolIconButton)).transform;
        Node("Icon", popup.firstData.template, typeof(RectTransform), typeof(Image));
        ResetTargetNodeCall call = node.gameObject.AddComponent<ResetTargetNodeCall>();
        call.popup = popup;
        call.data = popup.firstData;
        // The node's reset calls OnResetTargetNode with firstData.
        node.OnResetState.AddListener(call.Invoke);
        ui.layerSidebar = ui.kitSidebar.gameObject;
        // The decoration sidebar (icon sticker/1, opened by BtnDecoration): a tap adds a sticker
        // (prefab, image from StreamingAssets) to the container, whose update is wired to
        // OnUpdateDecotations; EyeArea is the UI-layer collider a sticker must be dropped on.
        TargetNode deco = popup.decorationContainer.gameObject.AddComponent<TargetNode>();
        deco.iconFormat = "sticker/{0}.png";
        deco.imageFormat = "sticker_{0}.png";
        // Writes a one-byte sticker_1.png into StreamingAssets, so a file matching imageFormat
        // exists for sticker 1.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.streamingAssetsPath, "sticker_1.png"), new byte[1]);
        deco.bindingNodes = new TargetNodeBinding[0];
        deco.template = Prefab("StickerPrefab", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SpriteDrag));
        deco.OnUpdatedState.AddListener(popup.OnUpdateDecotations);
        // The spot must be on the "UI" layer; the test drops the sticker it keeps here, at (-2,
        // 0).
        Spot("EyeArea", go.transform, -2f, 0f).gameObject.layer = LayerMask.NameToLayer("UI");
        Icons("sticker/", 1);
        ResetTargetNodeCall tab = Add<UITouch>("BtnDecoration", go.transform).gameObject.AddComponent<ResetTargetNodeCall>();
        tab.popup = popup;
        tab.data = Add<SidebarData>("ToolDecoration", go.transform);
        tab.data.targetNode = deco;
        // Both tabs share one button template.
        tab.data.template = popup.firstData.template;
        // BtnDecoration reshows the sidebar with ToolDecoration's data, whose node is the sticker
        // container.
        tab.GetComponent<UITouch>().onTouchClick.AddListener(tab.Reshow);
        Add<UITouch>("BtnClose", go.transform).onTouchClick.AddListener(popup.Close);
    }

    /// <summary>
    /// Registers count 10×10 sprites under dir + i, with i counting from 1, and names each one just
    /// i; for example, Icons("eyeshadow/", 3) yields eyeshadow/1, eyeshadow/2 and eyeshadow/3.
    /// </summary>
    static void Icons(string dir, int count) {
        for (int i = 1; i <= count; i++) {
            Sprite icon = UnityEngine.Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), Vector2.zero);
            icon.name = i.ToString();
            EngineHost.RegisterResource(dir + i, icon);
        }
    }
}

public static partial class Scenes {
    /// <summary>
    /// Level 3's popups, and the end storyboard's "after" slot where the styled model goes.
    /// </summary>
    public static void RegisterLevel3() {
        // The popup prefabs are registered here, but the scene itself is built only when
        // SceneLevel3 is loaded, through the factory registered last.
        RegisterAcnePopup();
        RegisterEyeShadowPopup();
        // StoryBoardEndPopup must already be loadable. The "after" node added under its bg is
        // where the tests find the finished model, and its Mask clips that model to the node's
        // Image.
        StoryBoardPopup end = Resources.Load<GameObject>("StoryBoardEndPopup").GetComponent<StoryBoardPopup>();
        Node("after", end.bg.transform, typeof(RectTransform), typeof(Mask), typeof(Image));
        // Each load calls Level3 afresh.
        EngineHost.RegisterScene("SceneLevel3", () => Level3());
    }
}

/// <summary>
/// The inspector's persistent calls with an object argument: TargetNode's reset calls
/// OnResetTargetNode(data) on the popup, a tab calls ReshowSidebar(data).
/// </summary>
public class ResetTargetNodeCall : MonoBehaviour {
    /// <summary>
    /// Both fields must be set before either event fires; RegisterEyeShadowPopup sets them right
    /// after adding the component.
    /// </summary>
    public EyeShadowPopupController popup;
    public SidebarData data;

    /// <summary>
    /// Used as TargetNode's OnResetState listener.
    /// </summary>
    public void Invoke() {
        popup.OnResetTargetNode(data);
    }

    /// <summary>
    /// Used as BtnDecoration's click listener.
    /// </summary>
    public void Reshow() {
        popup.ReshowSidebar(data);
    }
}
