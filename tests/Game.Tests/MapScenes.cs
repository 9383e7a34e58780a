using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public static partial class Scenes {
    /// <summary>
    /// SceneMap: MapManager (with its "together" particle), MapViewController over the seven level objects L1-L7
    /// (number child, BoxCollider2D; L1 has two "step" nodes towards L2), the marker, both models, the
    /// SpriteLayerInputManager feeding taps to the view, and MapUIController with a RESET menu and MoreGameButton.
    /// </summary>
    public static MapManager Map() {
        Transform root = Root("SceneMap");
        MapManager manager = Add<MapManager>("MapManager", root); // wakes first: the others read MapManager.Instance
        Transform canvas = Canvas(root);
        canvas.localScale = Vector3.one * 0.01f; // one canvas unit a pixel
        manager.togetherParticle = Add<ParticleSystem>("Together", root);
        MapViewController view = Add<MapViewController>("View", root);
        view.container = Node("Container", view.transform).transform;
        view.roadLvs = Node("RoadLvs", view.container).transform;
        view.mapStatusGray = new Sprite { name = "gray" };
        view.mapStatusUnlocked = new Sprite { name = "unlocked" };
        view.mapStatusCurrent = new Sprite { name = "current" };
        view.mapStatusClick = new Sprite { name = "click" };
        Vector3[] at = { new Vector3(-2, -3), new Vector3(0, -2), new Vector3(2, -1), new Vector3(0, 2), new Vector3(-2, 3), new Vector3(0, 4), new Vector3(2, 4.5f) };
        for (int i = 0; i < at.Length; i++) {
            GameObject lv = Node("L" + (i + 1), view.roadLvs, typeof(SpriteRenderer), typeof(BoxCollider2D));
            lv.transform.position = at[i];
            Add<SpriteRenderer>("Num", lv.transform);
        }
        Transform steps = Node("steps", view.roadLvs.GetChild(0)).transform;
        Node("step", steps).transform.position = new Vector3(-1.5f, -2.5f);
        Node("step", steps).transform.position = new Vector3(-0.5f, -2f);
        view.sign = Node("Sign", view.container).transform;
        view.fatModel = Node("Fat", view.transform);
        view.thinModel = Node("Thin", view.transform);
        root.gameObject.AddComponent<SpriteLayerInputManager>().listener = view.gameObject;
        MapUIController ui = Add<MapUIController>("UI", canvas);
        ui.menuKit = Menu(ui.transform, MenuType.RESET);
        ui.btnMoreGame = Add<MoreGameButton>("MoreGame", ui.transform);
        manager.viewController = view;
        manager.uiController = ui;
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// RateUsPopUp with its two layers, "Rate" on the first and "Why" on each.
    /// </summary>
    public static void RegisterRateUs() {
        RateUsPopUp rate = Prefab("RateUsPopUp", typeof(RateUsPopUp)).GetComponent<RateUsPopUp>();
        rate.layerFirst = Node("First", rate.transform, typeof(RectTransform));
        rate.layerSecond = Node("Second", rate.transform, typeof(RectTransform));
        Add<Button>("BtnRate", rate.layerFirst.transform).onClick.AddListener(rate.OnClickRateUs);
        Add<Button>("BtnWhy", rate.layerFirst.transform).onClick.AddListener(rate.OnClickWhy);
        Add<Button>("BtnRate", rate.layerSecond.transform).onClick.AddListener(rate.OnClickRateUs);
    }

    /// <summary>
    /// PresentPopup: the Animator whose end calls OnAnimComplete, three boxes (Button, lid child), reward, light, particle.
    /// </summary>
    public static void RegisterPresent() {
        PresentPopupController p = Prefab("PresentPopup", typeof(PresentPopupController)).GetComponent<PresentPopupController>();
        Animator anim = p.gameObject.AddComponent<Animator>();
        anim.enabled = false;
        anim.events.Add("OnAnimComplete");
        p.bg = Add<Image>("Bg", p.transform);
        p.title = Add<Image>("Title", p.transform);
        Image[] boxes = new Image[3];
        for (int i = 0; i < 3; i++) {
            boxes[i] = Node("Box" + (i + 1), p.transform, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Image>();
            boxes[i].GetComponent<Button>().interactable = false;
            Add<Image>("Lid", boxes[i].transform);
        }
        p.box1 = boxes[0];
        p.box2 = boxes[1];
        p.box3 = boxes[2];
        p.reward = Add<Image>("Reward", p.transform);
        p.itemLight = Node("Light", p.transform, typeof(RectTransform)).transform;
        p.itemLight.gameObject.SetActive(false);
        Add<Image>("Sub", p.itemLight);
        p.paticle = Add<ParticleSystem>("Particle", p.transform);
    }
}
