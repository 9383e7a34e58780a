/*
 * Level2 builds the food level's object tree. It adds the FoodManager with two particle systems,
 * the reset menu and the hand hint. It then adds the view with the player armature, two mouth
 * colliders, page one for the toaster and sandwich steps and page two for the juice step, with
 * both pages inactive. At and DragTool are the shared builders: At places a node at a world
 * position. DragTool adds a draggable image whose CollisionTriggerTool reports hovers over one
 * target collider to a handler. RegisterLevel2Popups registers the two popup prefabs; the level
 * test then finds them by type once play reaches them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DragonBones;

/// <summary>
/// Level 2 (cooking): the scene and its two popups, built as the engine would load them.
/// </summary>
public static partial class Scenes {
    static RectTransform At(string name, Transform parent, float x, float y, params Type[] components) {
        GameObject go = Node(name, parent, components);
        // Uses the RectTransform the requested components already brought, if any, otherwise adds
        // one, so the position below is always set on a RectTransform.
        RectTransform rt = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
        // Sets the world position, not an anchored position; z is 0 for every node built here.
        rt.position = new Vector3(x, y, 0);
        return rt;
    }

    /// <summary>A drag tool (UGUIDrag + CollisionTriggerTool) dropped on one target, wired to a hover handler.</summary>
    static UGUIDrag DragTool(string name, Transform parent, float x, float y, Collider2D target, Action<CollisionTriggerTool> onHover) {
        RectTransform rt = At(name, parent, x, y, typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool));
        CollisionTriggerTool tool = rt.GetComponent<CollisionTriggerTool>();
        // Each drag tool gets exactly one target collider; the lambda adapts the Action handed in
        // to the onHover listener.
        tool.targets.Add(target);
        tool.onHover.AddListener(t => onHover(t));
        return rt.GetComponent<UGUIDrag>();
    }

    public static FoodManager Level2() {
        Transform root = Root("SceneLevel2");
        Transform canvas = Canvas(root);
        FoodManager manager = Add<FoodManager>("FoodManager", root);
        manager.levelfinishParticle = Add<ParticleSystem>("LevelFinish", root);
        manager.togetherParticle = Add<ParticleSystem>("Together", root);

        FoodUIController ui = Add<FoodUIController>("UI", canvas);
        ui.kitMenu = Menu(ui.transform, MenuType.RESET);
        ui.itemHandTip = At("HandTip", ui.transform, 0, 0, typeof(Image));
        manager.uiController = ui;
        manager.storyController = Add<FoodStoryController>("Story", canvas);

        FoodViewController v = Add<FoodViewController>("View", canvas);
        // The toast sub-controller sits on the same object as the view; the switch click and the
        // toast hover handlers go to it.
        FoodViewSubKaoMianBao kmb = v.gameObject.AddComponent<FoodViewSubKaoMianBao>();
        manager.viewController = v;
        v.viewKMB = kmb;
        v.animPlayer = Add<UnityArmatureComponent>("Player", v.transform);
        // The mouth colliders sit at (0, 3) for the toast and sandwich and at (1.5, 3) for the
        // cup; the sandwich halves and the juice cup are dropped on them.
        v.tranColliderToast = At("MouthToast", v.transform, 0, 3, typeof(BoxCollider2D));
        v.tranColliderCup = At("MouthCup", v.transform, 1.5f, 3, typeof(BoxCollider2D));

        v.layerPage1 = Node("Page1", v.transform, typeof(RectTransform));
        Transform p1 = v.layerPage1.transform;
        // Page one starts hidden; the lock test checks that it stays hidden until the lock is
        // passed.
        v.layerPage1.SetActive(false);
        v.kitPanelDieZi = At("Plate", p1, 2, 0, typeof(BoxCollider2D), typeof(ActionKit)).GetComponent<ActionKit>();
        v.touchDieZi = v.kitPanelDieZi.gameObject.AddComponent<UITouch>();
        v.touchDieZi.onTouchClick.AddListener(v.OnClickDieZi);
        v.kitMianBaoJi = At("Toaster", p1, -2, 0, typeof(BoxCollider2D), typeof(ActionKit)).GetComponent<ActionKit>();
        v.touchSwitch = At("Switch", v.kitMianBaoJi.transform, -1, 0, typeof(UITouch)).GetComponent<UITouch>();
        v.touchSwitch.onTouchClick.AddListener(kmb.OnClickBtnSwitch);
        v.tipsKai = Node("TipsKai", p1);
        v.tipsGuan = Node("TipsGuan", p1);
        v.tipsGuan.SetActive(false);
        Collider2D toaster = v.kitMianBaoJi.GetComponent<Collider2D>(), plate = v.kitPanelDieZi.GetComponent<Collider2D>();
        // Both raw slices target the toaster collider. The toasted slices (the InToaster images
        // and the ToastOK drags) sit at x = -2.2 and -1.8 and target the plate.
        v.dragMianBao1 = DragTool("toast1", p1, -2, -3, toaster, kmb.OnHoverMianBaoJi);
        v.dragMianBao2 = DragTool("toast2", p1, -1, -3, toaster, kmb.OnHoverMianBaoJi);
        v.kitMianBao1 = At("InToaster1", p1, -2.2f, 0, typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();
        v.kitMianBao2 = At("InToaster2", p1, -1.8f, 0, typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();
        v.kitMianBao1.gameObject.SetActive(false);
        v.kitMianBao2.gameObject.SetActive(false);
        v.dragMianBaoOK1 = DragTool("ToastOK1", p1, -2.2f, 0, plate, kmb.OnHoverDieZi);
        v.dragMianBaoOK2 = DragTool("ToastOK2", p1, -1.8f, 0, plate, kmb.OnHoverDieZi);
        // The toasted drag images start fully transparent (alpha 0).
        v.dragMianBaoOK1.GetComponent<Image>().color = v.dragMianBaoOK2.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        Collider2D mouthToast = v.tranColliderToast.GetComponent<Collider2D>();
        // Two sandwich halves are placed at x = 1 and x = 2. Each has an images node holding bite0
        // and bite1, starts hidden and is dropped on the toast mouth.
        foreach (int i in new[] { 1, 2 }) {
            UGUIDrag cut = DragTool("Sandwich" + i, p1, i, -2, mouthToast, v.OnHoverSanMingZhiAndPlayer);
            Transform images = Node("images", cut.transform).transform;
            Node("bite0", images);
            Node("bite1", images);
            cut.gameObject.SetActive(false);
            if (i == 1) v.dragMianBaoCut1 = cut; else v.dragMianBaoCut2 = cut;
        }

        v.layerPage2 = Node("Page2", v.transform, typeof(RectTransform));
        Transform p2 = v.layerPage2.transform;
        v.layerPage2.SetActive(false);
        v.kitPart1 = At("Part1", p2, -1, -1, typeof(ActionKit)).GetComponent<ActionKit>();
        v.kitPart2 = At("Part2", p2, 0, -1, typeof(ActionKit)).GetComponent<ActionKit>();
        v.kitPart3 = At("Part3", p2, 1, -1, typeof(ActionKit)).GetComponent<ActionKit>();
        v.touchZuoGuoZhi = v.kitPart1.gameObject.AddComponent<UITouch>();
        v.touchZuoGuoZhi.onTouchClick.AddListener(v.OnClickZuoGuoZhi);
        v.dragCupGuoZhi = DragTool("Cup", p2, 1.5f, -3, v.tranColliderCup.GetComponent<Collider2D>(), v.OnHoverGuoZhiAndPlayer);
        // The juice image is a child of the cup and placed at the same world point (1.5, -3),
        // starting hidden.
        v.imgGuoZhi = At("Juice", v.dragCupGuoZhi.transform, 1.5f, -3, typeof(Image)).GetComponent<Image>();
        v.imgGuoZhi.gameObject.SetActive(false);

        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>The sandwich and juice popups: three parts tapped in turn onto the plate / into the cup.</summary>
    public static void RegisterLevel2Popups() {
        // Each popup holds its three touch parts in an array; the tests tap them in array order,
        // and the sandwich test checks that only the next part answers.
        FoodViewSubSanMingZhi smz = Prefab("SanMingZhiPopup", typeof(FoodViewSubSanMingZhi)).GetComponent<FoodViewSubSanMingZhi>();
        smz.plate = Add<RectTransform>("Plate", smz.transform);
        smz.parts = new[] { Add<UITouch>("Bread", smz.transform), Add<UITouch>("Ham", smz.transform), Add<UITouch>("Top", smz.transform) };
        FoodViewSubGuoZhi gz = Prefab("GuoZhiPopup", typeof(FoodViewSubGuoZhi)).GetComponent<FoodViewSubGuoZhi>();
        gz.cup = Add<RectTransform>("Cup", gz.transform);
        gz.juice = Add<Image>("Juice", gz.cup);
        gz.fruits = new[] { Add<UITouch>("Apple", gz.transform), Add<UITouch>("Orange", gz.transform), Add<UITouch>("Kiwi", gz.transform) };
    }
}
