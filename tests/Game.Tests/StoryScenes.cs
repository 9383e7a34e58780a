/*
 * Builds the intro and ending story scenes in code. Each has a root holding a manager, and a
 * canvas holding the story, UI and view controllers that the manager references. Panels adds
 * hidden sliding panels with hidden children, and SkipButton wires a skip touch to the view's
 * handler. Question and Answer give a story view its title, two answers and a hand hint. Each
 * scene builder activates its root last, after every field is set, so the components wake with
 * their references in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalneTor;

/// <summary>
/// The intro story scene (SceneStory) and the ending story scene (SceneStoryEnd).
/// </summary>
public static partial class Scenes {
    /// <summary>
    /// Hidden panels that slide in from below, each with one child that scales in.
    /// </summary>
    static ActionKit[] Panels(Transform parent, int count, int children) {
        // Each panel is a hidden RectTransform with an ActionKit offset 600 units down. For
        // example, Panels(t, 4, 1) yields Panel0 to Panel3, each with one hidden Item0.
        ActionKit[] kits = new ActionKit[count];
        for (int i = 0; i < count; i++) {
            kits[i] = Node("Panel" + i, parent, typeof(RectTransform), typeof(ActionKit)).GetComponent<ActionKit>();
            kits[i].offsetMove = new Vector2(0, -600);
            kits[i].gameObject.SetActive(false);
            for (int c = 0; c < children; c++) {
                ActionKit kid = Node("Item" + c, kits[i].transform, typeof(RectTransform), typeof(ActionKit)).GetComponent<ActionKit>();
                // Children start hidden as well as their panel.
                kid.gameObject.SetActive(false);
            }
        }
        return kits;
    }

    static UITouch SkipButton(Transform parent, UnityAction onClick) {
        UITouch skip = Node("BtnSkip", parent, typeof(RectTransform), typeof(Image), typeof(UITouch)).GetComponent<UITouch>();
        // The handler runs through UITouch's onTouchClick, not through a Button.
        skip.onTouchClick.AddListener(onClick);
        return skip;
    }

    /// <summary>
    /// Two assets, one of each AssetType used here: a Texture2D and a Sprite.
    /// </summary>
    static BasePageManager.Asset[] StoryAssets() {
        return new[] {
            new BasePageManager.Asset { path = "story/bg1", type = BasePageManager.AssetType.Texture2D },
            new BasePageManager.Asset { path = "story/bg2", type = BasePageManager.AssetType.Sprite },
        };
    }

    public static StoryManager Story(bool menu = false) {
        Transform root = Root("SceneStory");
        Transform canvas = Canvas(root);
        StoryManager manager = Add<StoryManager>("StoryManager", root);
        // The intro story test builds with true and expects the menu kit to be open at the end.
        manager.showMenuInStoryView = menu;
        manager.storyController = Add<StoryController>("Story", canvas);
        manager.storyController.assets = StoryAssets();
        manager.uiController = Add<StoryUIController>("UI", canvas);
        manager.uiController.kitMenu = Menu(manager.uiController.transform, MenuType.RESET);
        StoryViewController view = manager.viewController = Add<StoryViewController>("View", canvas);
        // Four panels with one child each; StoryTests expects one, two, three, then four of them
        // shown as the ten voice lines play.
        view.kitContents = Panels(view.transform, 4, 1);
        view.btnSkip = SkipButton(view.transform, view.OnClickSkip);
        // Activated only after every field is set, so Awake and Start see the full wiring.
        root.gameObject.SetActive(true);
        return manager;
    }

    public static StoryEndManager StoryEnd() {
        Transform root = Root("SceneStoryEnd");
        Transform canvas = Canvas(root);
        StoryEndManager manager = Add<StoryEndManager>("StoryEndManager", root);
        manager.storyController = Add<StoryEndController>("Story", canvas);
        manager.uiController = Add<StoryEndUIController>("UI", canvas);
        StoryEndViewController view = manager.viewController = Add<StoryEndViewController>("View", canvas);
        // Three panels with two children each for the ending story.
        view.kitContents = Panels(view.transform, 3, 2);
        view.btnSkip = SkipButton(view.transform, view.OnClickSkip);
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// A story step view's question parts: title, answers A and B (Image, UITouch, a LabelKit child), hand hint.
    /// </summary>
    public static void Question(BaseStoryView story) {
        story.kitTitle = Node("Title", story.transform, typeof(RectTransform), typeof(ActionKit)).GetComponent<ActionKit>();
        Node("Label", story.kitTitle.transform, typeof(RectTransform), typeof(Text), typeof(LabelKit));
        story.kitQA = Answer("QA", story.transform);
        story.kitQB = Answer("QB", story.transform);
        story.kitHandTips = Node("Hand", story.transform, typeof(RectTransform), typeof(ActionKit)).GetComponent<ActionKit>();
        // The hand hint starts hidden; the question test expects it shown once the question is up.
        story.kitHandTips.gameObject.SetActive(false);
    }

    static ActionKit Answer(string name, Transform parent) {
        ActionKit kit = Node(name, parent, typeof(RectTransform), typeof(Image), typeof(UITouch), typeof(ActionKit)).GetComponent<ActionKit>();
        // Answers slide in from an 800 unit horizontal offset, unlike the panels' vertical one.
        kit.offsetMove = new Vector2(800, 0);
        Node("Label", kit.transform, typeof(RectTransform), typeof(Text), typeof(LabelKit));
        return kit;
    }
}
