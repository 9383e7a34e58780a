/*
 * Builds the test scene, the empty scene and a standalone talking panel in code. TestScene wires
 * the view's painter, paint button, a two waypoint DOTween path whose waypoint changes call the
 * view, a hearts parent, text, picture, head and Spine model, and then activates its root. Zero
 * only adds the manager and its three empty controllers. Talking builds a canvas with no scene
 * root and returns a TalkingKit whose panel and next button start hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using GalneTor;

/// <summary>
/// The test scene (TestManager), the empty page (Zero*) and a talking panel (TalkingKit).
/// </summary>
public static partial class Scenes {
    public static TestManager TestScene() {
        Transform root = Root("SceneTest");
        Transform canvas = Canvas(root);
        TestManager manager = Add<TestManager>("TestManager", root);
        manager.uiController = Add<TestUIController>("UI", canvas);
        TestViewController view = manager.viewController = Add<TestViewController>("View", root);
        view.painter = Add<RenderTexturePainter>("Painter", view.transform);
        // Wired to touch down rather than click, so the view gets the press the moment the pointer
        // goes down.
        Add<UITouch>("BtnPaint", canvas).onTouchDown.AddListener(view.OnClick);
        view.path = Add<DOTweenPath>("Path", view.transform);
        // Waypoints (2, 0, 0) and then (2, 2, 0); TestSceneTests expects the second heart at the
        // second of these.
        view.path.wps.Add(new Vector3(2, 0, 0));
        view.path.wps.Add(new Vector3(2, 2, 0));
        // The waypoint index is dropped; every waypoint change calls OnDotweenPath.
        view.path.onWaypointChange.AddListener(i => view.OnDotweenPath());
        view.pathHeart = Node("Hearts", view.transform).transform;
        view.texView = Add<Text>("Text", canvas);
        view.picture = Add<Image>("Picture", canvas);
        view.head = Node("Head", view.transform);
        // TestSceneTests expects the picture to end up at this head position, (1, 3, 0).
        view.head.transform.position = new Vector3(1, 3, 0);
        view.anim = Add<SkeletonAnimation>("Model", view.transform);
        root.gameObject.SetActive(true);
        return manager;
    }

    public static ZeroManager Zero() {
        Transform root = Root("SceneZero");
        Transform canvas = Canvas(root);
        ZeroManager manager = Add<ZeroManager>("ZeroManager", root);
        Add<ZeroUIController>("UI", canvas);
        Add<ZeroViewController>("View", root);
        Add<ZeroStoryController>("Story", root);
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// A talking panel of type T: the Spine model, the closed panel with its label, the next button.
    /// </summary>
    public static T Talking<T>() where T : TalkingKit {
        Transform canvas = Canvas(null);
        T talk = Add<T>("Talking", canvas);
        talk.animModel = Add<SkeletonAnimation>("Model", talk.transform);
        talk.kitPanel = Add<ActionKit>("Panel", talk.transform);
        talk.kitPanel.gameObject.SetActive(false);
        talk.kitLabel = Node("Label", talk.kitPanel.transform, typeof(RectTransform), typeof(Text), typeof(LabelKit)).GetComponent<LabelKit>();
        talk.kitBtnNext = Node("BtnNext", talk.transform, typeof(RectTransform), typeof(ActionKit), typeof(UITouch)).GetComponent<ActionKit>();
        // The next button's click goes to OnClickBtnNext; the button and the panel both start
        // hidden.
        talk.kitBtnNext.GetComponent<UITouch>().onTouchClick.AddListener(talk.OnClickBtnNext);
        talk.kitBtnNext.gameObject.SetActive(false);
        return talk;
    }
}
