/*
 * Builds the SceneLevel1 object tree in code, so tests can run the training level without scene
 * assets. Level1 creates the root and canvas and adds the BodyManager with its three particle
 * systems and story controller. It then adds the UI controller with the map menu, the hidden bench
 * with three tool nodes, and the hidden hand hint. Last come the view controller with its model,
 * dragger, touch area, rope and dumbbell objects, and the counter, tips, button and heart layers
 * on the canvas. Every click target is wired to its handler here. RegisterLevel1 hands Level1 to
 * EngineHost as the builder for the scene name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DragonBones;

public static partial class Scenes {
    /// <summary>
    /// Creates a node with RectTransform, Image and ActionKit and returns the ActionKit; used for
    /// the counter and tip children and for the heart, good, perfect and release kits.
    /// </summary>
    static ActionKit Level1Kit(string name, Transform parent) {
        return Node(name, parent, typeof(RectTransform), typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();
    }

    /// <summary>
    /// SceneLevel1: BodyManager with its particles, the story, the bench UI (LayerBench with the
    /// three tools, the menu, the hand hint) and the training view with its panels and buttons.
    /// </summary>
    public static BodyManager Level1() {
        Transform root = Root("SceneLevel1");
        Transform canvas = Canvas(root);
        BodyManager manager = Add<BodyManager>("BodyManager", root);
        manager.levelfinishParticle = Add<ParticleSystem>("LevelFinish", root);
        manager.quanpingParticle = Add<ParticleSystem>("QuanPing", root);
        manager.togetherParticle = Add<ParticleSystem>("Together", root);
        manager.storyController = Add<BodyStoryController>("Story", root);

        BodyUIController ui = Add<BodyUIController>("UI", canvas);
        ui.kitMenu = Menu(ui.transform, MenuType.MAP);
        // The menu and the bench both start inactive, so when the tests later see the bench active
        // with the menu open, the level's own flow has switched them on.
        ui.kitMenu.gameObject.SetActive(false);
        GameObject bench = Node("LayerBench", ui.transform, typeof(RectTransform), typeof(ActionKit), typeof(BenchKit));
        bench.SetActive(false);
        ui.layerBench = bench;
        Transform tools = Node("Tools", bench.transform, typeof(RectTransform)).transform;
        // Passes the Tools node to Set under the member name toolPanel, so the BenchKit reaches
        // the three tool nodes created below it.
        Set(bench.GetComponent<BenchKit>(), "toolPanel", tools.gameObject);
        ui.itemHandTip = Add<RectTransform>("HandTip", ui.transform);
        Add<Image>("Hand", ui.itemHandTip);
        ui.itemHandTip.gameObject.SetActive(false);

        BodyViewController view = Add<BodyViewController>("View", root);
        manager.uiController = ui;
        manager.viewController = view;
        // The two arrays are parallel: index i pairs a tool node name with its view handler, so
        // reordering one without the other wires a tool to the wrong exercise.
        string[] toolNames = { "ToolPaoBu", "ToolYaLing", "ToolTiaoSheng" };
        UnityEngine.Events.UnityAction[] picks = { view.OnClickToolPaoBuJi, view.OnClickToolYaLing, view.OnClickToolTiaoSheng };
        for (int i = 0; i < 3; i++) {
            GameObject tool = Node(toolNames[i], tools, typeof(RectTransform), typeof(Image), typeof(UITouch), typeof(BenchTool));
            Set(tool.GetComponent<BenchTool>(), "doneAnimImmediately", true);
            // Each tool click both hides the bench and starts that tool's exercise on the view.
            tool.GetComponent<UITouch>().onTouchClick.AddListener(ui.HideBench);
            tool.GetComponent<UITouch>().onTouchClick.AddListener(picks[i]);
        }

        view.kitModel = Node("Model", view.transform, typeof(ActionKit)).GetComponent<ActionKit>();
        view.animPlayer = Add<UnityArmatureComponent>("Player", view.kitModel.transform);
        view.layerPanel = Node("Panel", view.transform).transform;
        Node("TanZi", view.layerPanel);
        Node("PaoBuJi", view.layerPanel);
        view.modelDragger = Node("Dragger", view.transform, typeof(BoxCollider2D), typeof(SpriteDrag)).GetComponent<SpriteDrag>();
        view.modelDragger.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        view.modelTouch = Node("Touch", view.transform, typeof(BoxCollider2D), typeof(SpriteTouch)).GetComponent<SpriteTouch>();
        // The touch box (4 by 8) is larger than the drag box (2 by 2); these colliders are the hit
        // areas for pressing and tapping the model.
        view.modelTouch.GetComponent<BoxCollider2D>().size = new Vector2(4, 8);
        // Taps on the model go to the rope handler; the rope test's taps reach the exercise
        // through this listener.
        view.modelTouch.onTouchClick.AddListener(view.OnTiaoShengClick);
        view.tranShengZi = Add<SpriteRenderer>("ShengZi", view.transform).transform;
        view.spriteTiaoShengQuYu = Add<SpriteRenderer>("QuYu", view.transform);
        view.colYaLingHengXian = Add<BoxCollider2D>("HengXian", view.transform);

        view.layerCounter = Node("LayerCounter", canvas, typeof(RectTransform));
        view.rtTranCounter = Add<RectTransform>("Counter", view.layerCounter.transform);
        view.layerTips = Node("LayerTips", canvas, typeof(RectTransform));
        view.rtTranTips = Add<RectTransform>("Tips", view.layerTips.transform);
        // Creates three counter children C0 to C2 and three tip children T0 to T2; Pick in the
        // tests expects tip child 0, 1 or 2 for the treadmill, dumbbell and rope.
        for (int i = 0; i < 3; i++) {
            Level1Kit("C" + i, view.rtTranCounter);
            Level1Kit("T" + i, view.rtTranTips);
        }
        view.btnTips = Add<UITouch>("BtnTips", view.layerTips.transform);
        view.btnTips.onTouchClick.AddListener(view.OnClickBtnTips);
        view.btnLeft = Add<UITouch>("BtnLeft", canvas);
        view.btnLeft.onTouchClick.AddListener(view.OnClickBtnLeft);
        view.btnRight = Add<UITouch>("BtnRight", canvas);
        view.btnRight.onTouchClick.AddListener(view.OnClickBtnRight);
        view.kitHeart = Level1Kit("Heart", canvas);
        // The fill image's fillAmount is what the tests read as exercise progress.
        view.proHeart = Add<Image>("Fill", view.kitHeart.transform);
        view.kitGood = Level1Kit("Good", canvas);
        view.kitPerfect = Level1Kit("Perfect", canvas);
        view.kitRelease = Level1Kit("Release", canvas);
        view.tranLayerHand = Add<RectTransform>("LayerHand", canvas);
        Add<Image>("H0", view.tranLayerHand);
        Add<Image>("H1", view.tranLayerHand);
        // The root is activated only after every field and listener has been assigned.
        root.gameObject.SetActive(true);
        return manager;
    }

    public static void RegisterLevel1() {
        // After this, a load of SceneLevel1 by name runs Level1 to build the scene.
        EngineHost.RegisterScene("SceneLevel1", () => Level1());
    }
}
