/*
 * Builds the SceneLevel4 hierarchy for the dress-up tests. A DressupManager's view holds the
 * model, with its dress node and a bound back layer, and its UI holds a hidden bench with one
 * dress tool and a sidebar list. The tool's SidebarData ties the bench button, the dress node and
 * an inactive item template together, so tapping the tool hands that data to the UI controller.
 * The four dress icons are registered as resources before the root is switched on.
 */
using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public static partial class Scenes {
    /// <summary>
    /// Formatted with the dress index, so index 1 gives "lv4/dress/1.png". That is the name the
    /// tests read back from the dress image's texture.
    /// </summary>
    public const string Level4Image = "lv4/dress/{0}.png";

    /// <summary>
    /// SceneLevel4: DressupManager with its story, the model (a dress TargetNode read from
    /// StreamingAssets with its back layer bound, the makeup slot) and the UI: menu, a bench with one dress tool, and the
    /// sidebar list with its done button. The dress icons lv4/icon/dress/1-4 are Resources sprites.
    /// </summary>
    public static DressupManager Level4() {
        Transform root = Root("SceneLevel4");
        Transform canvas = Canvas(root);
        DressupManager manager = Add<DressupManager>("Manager", root);
        manager.levelfinishParticle = Add<ParticleSystem>("LevelFinish", root);
        manager.storyController = Add<DressupStoryController>("Story", root);

        DressupViewController view = manager.viewController = Add<DressupViewController>("View", root);
        view.kitModel = Add<ActionKit>("KitModel", view.transform);
        view.kitModel.offsetMove = new Vector2(-10, 0);
        view.layerModel = Node("Model", view.kitModel.transform);
        view.tranLayerMakeup = Node("LayerMakeup", view.layerModel.transform).transform;
        view.subItemMakeup = Node("Makeup", view.tranLayerMakeup);
        TargetNode dress = Add<TargetNode>("Dress", view.layerModel.transform);
        dress.gameObject.AddComponent<Image>();
        dress.imageFormat = Level4Image;
        dress.iconFormat = "lv4/icon/dress/{0}.png";
        dress.keyIndex = ModelInfo.ITEMKEY.DRESS;
        TargetNodeBinding back = Add<TargetNodeBinding>("DressBack", view.layerModel.transform);
        back.gameObject.AddComponent<Image>();
        back.imageFormat = "lv4/back/{0}.png";
        // The back layer is listed on the dress so that a choice sets both images. The tests read
        // "lv4/back/1.png" from it after choosing item 1.
        dress.bindingNodes = new[] { back };

        DressupUIController ui = manager.uiController = Add<DressupUIController>("UI", canvas);
        ui.kitMenu = Menu(ui.transform);
        GameObject bench = ui.layerBench = Node("LayerBench", ui.transform, typeof(RectTransform), typeof(ActionKit), typeof(BenchKit));
        // Starts hidden; the tests expect it to stay off until the level's lock is passed.
        bench.SetActive(false);
        GameObject panel = Node("ToolPanel", bench.transform, typeof(RectTransform));
        // toolPanel is assigned by field name through the Set helper rather than by a direct field
        // write.
        Set(bench.GetComponent<BenchKit>(), "toolPanel", panel);
        GameObject tool = Node("ToolDress", panel.transform, typeof(RectTransform), typeof(BenchTool), typeof(UITouch), typeof(SidebarData));
        SidebarData data = tool.GetComponent<SidebarData>();
        data.targetNode = dress;
        data.spriteReset = Sprite.Create(new Texture2D(80, 80) { name = "reset" }, new Rect(0, 0, 80, 80), Vector2.one * 0.5f);
        data.iconListName = "dress";
        // Each click passes this tool's own SidebarData, which carries the target node, the reset
        // sprite and the icon list name.
        tool.GetComponent<UITouch>().onTouchClick.AddListener(() => ui.OnClickBenchTool(data));

        ui.layerSidebar = Node("LayerSidebar", ui.transform, typeof(RectTransform), typeof(ActionKit));
        ui.layerSidebar.GetComponent<ActionKit>().offsetMove = new Vector2(-300, 0);
        ui.kitSidebar = Node("Sidebar", ui.layerSidebar.transform, typeof(RectTransform), typeof(ScrollRect), typeof(SidebarKit)).GetComponent<SidebarKit>();
        Add<UITouch>("BtnDone", ui.layerSidebar.transform).onTouchClick.AddListener(ui.OnClickSidebarDone);
        Transform templates = Node("Templates", root).transform;
        // The inactive parent keeps the item template out of view. The sidebar entries the tests
        // find are named Item_reset and Item_1 to Item_4.
        templates.gameObject.SetActive(false);
        data.template = Node("Item", templates, typeof(RectTransform), typeof(ToolIconButton)).transform;
        Add<Image>("Icon", data.template);

        for (int i = 1; i <= 4; i++) {
            // Keys run from lv4/icon/dress/1 to /4, matching the four numbered items, and each
            // texture is named by its number.
            EngineHost.RegisterResource("lv4/icon/dress/" + i, Sprite.Create(new Texture2D(80, 80) { name = "" + i }, new Rect(0, 0, 80, 80), Vector2.one * 0.5f));
        }
        // Switched on last, after every field above is wired.
        root.gameObject.SetActive(true);
        return manager;
    }
}
