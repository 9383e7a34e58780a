// The engine's part for the start and the tests: builds the objects each scene holds, as the engine would load them.
using System;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DragonBones;

public static partial class Scenes {
    /// <summary>
    /// A new object under the parent, with the given components (added in order).
    /// </summary>
    public static GameObject Node(string name, Transform parent, params Type[] components) {
        GameObject go = new GameObject(name);
        if (parent) {
            go.transform.SetParent(parent, false);
        }
        foreach (Type t in components) {
            go.AddComponent(t);
        }
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component {
        return Node(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// A scene's root, inactive while it is built, so every Awake runs once the whole scene is there.
    /// </summary>
    public static Transform Root(string name) {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        return root.transform;
    }

    public static Transform Canvas(Transform root) {
        GameObject canvas = Node("Canvas", root, typeof(RectTransform), typeof(Canvas));
        canvas.tag = "Canvas";
        return canvas.transform;
    }

    /// <summary>
    /// The [GameData] prefab: GameData with its AssetManager child.
    /// </summary>
    public static void RegisterGameData() {
        GameObject go = new GameObject("[GameData]");
        go.SetActive(false);
        GameData data = go.AddComponent<GameData>();
        data.assetPreload = Add<AssetManager>("AssetManager", go.transform);
        EngineHost.RegisterResource("[GameData]", go);
    }

    /// <summary>
    /// The launch scene: one object with LaunchManager and its store ids.
    /// </summary>
    public static LaunchManager Launch() {
        LaunchManager launch = new GameObject("LaunchManager").AddComponent<LaunchManager>();
        launch.ios_full_version = "full_version";
        launch.ios_all_content = "all_content";
        launch.ios_all_level = "all_level";
        launch.ios_no_ads = "no_ads";
        return launch;
    }

    /// <summary>
    /// A menu of items of the given types under the parent; a MUSIC item also carries MusicItem.
    /// </summary>
    public static MenuKit Menu(Transform parent, params MenuType[] types) {
        MenuKit menu = Node("Menu", parent, typeof(RectTransform)).AddComponent<MenuKit>();
        foreach (MenuType type in types) {
            GameObject item = Node("Item" + type, menu.transform, typeof(RectTransform), typeof(Image), typeof(MenuItem));
            item.GetComponent<MenuItem>().menuType = type;
            if (type == MenuType.NONE) {
                item.GetComponent<MenuItem>().autoClose = false;
                item.AddComponent<MusicItem>();
            }
        }
        return menu;
    }

    /// <summary>
    /// The home scene: HomeManager, HomeUIController (menu, banner, Play button with its particle) and
    /// HomeViewController (the DragonBones title).
    /// </summary>
    public static HomeManager Home() {
        Transform root = Root("SceneHome");
        Transform canvas = Canvas(root);
        HomeManager manager = Add<HomeManager>("HomeManager", root);
        HomeUIController ui = Add<HomeUIController>("UI", canvas);
        ui.kitMenu = Menu(ui.transform, MenuType.RESET, MenuType.NONE);
        ui.kitBanner = Add<BannerKit>("Banner", ui.transform);
        ui.kitBanner.subOn = Add<RectTransform>("On", ui.kitBanner.transform);
        ui.kitBanner.subOff = Add<RectTransform>("Off", ui.kitBanner.transform);
        GameObject play = Node("BtnPlay", ui.transform, typeof(RectTransform), typeof(RawImage), typeof(ActionKit), typeof(UITouch));
        play.GetComponent<ActionKit>().offsetMove = new Vector2(0, -600);
        play.GetComponent<UITouch>().onTouchClick.AddListener(ui.OnClickPlay);
        Node("Particle", play.transform, typeof(RectTransform), typeof(Particle2DUGUI));
        ui.btnPlay = play.GetComponent<RawImage>();
        HomeViewController view = Add<HomeViewController>("View", root);
        view.animTitle = Add<UnityArmatureComponent>("Title", view.transform);
        manager.uiController = ui;
        manager.viewController = view;
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Registers the scenes built here.
    /// </summary>
    public static void RegisterAll() {
        RegisterGameData();
        EngineHost.RegisterScene("SceneHome", () => Home());
    }
}
