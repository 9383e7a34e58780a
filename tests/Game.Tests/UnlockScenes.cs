using UnityEngine;
using UnityEngine.UI;
using GalneTor;

public static partial class Scenes {
    /// <summary>
    /// A level page (BodyManager) whose BodyUIController holds a sidebar of icons (a video-locked one on a
    /// Toggle, a purchase-locked one, a free one) and a bench of tools (video-locked Full_Level,
    /// purchase-locked Full_Decora); plus the "IconParticle" prefab the icons load on unlock.
    /// </summary>
    public static BodyUIController LockedPage() {
        Prefab("IconParticle", typeof(ParticleSystem));
        Transform root = Root("SceneLevel1");
        BodyManager manager = Add<BodyManager>("BodyManager", root);
        Transform canvas = Canvas(root);
        canvas.localScale = Vector3.one * 0.01f;
        BodyUIController ui = Add<BodyUIController>("UI", canvas);
        ui.layerSidebar = Node("LayerSidebar", ui.transform, typeof(RectTransform));
        ui.layerBench = Node("LayerBench", ui.transform, typeof(RectTransform));
        Icon(ui, "IconVideo", ToolIconButton.LockType.Video, true);
        Icon(ui, "IconIap", ToolIconButton.LockType.Iap, false);
        Icon(ui, "IconFree", ToolIconButton.LockType.None, false);
        Tool(ui, "ToolVideo", BaseTool.LockType.Video, IapPopUp.IapShopType.Full_Level);
        Tool(ui, "ToolIap", BaseTool.LockType.Iap, IapPopUp.IapShopType.Full_Decora);
        manager.uiController = ui;
        root.gameObject.SetActive(true);
        return ui;
    }

    static void Icon(BodyUIController ui, string name, ToolIconButton.LockType type, bool toggle) {
        GameObject go = Node(name, ui.layerSidebar.transform, typeof(RectTransform), typeof(Image));
        if (toggle) go.AddComponent<Toggle>();
        ToolIconButton icon = go.AddComponent<ToolIconButton>();
        icon.id = name;
        icon.lockType = type;
        icon.adUnlockSprite = new Sprite { name = "ad" };
        icon.iapUnlockSprite = new Sprite { name = "iap" };
    }

    static void Tool(BodyUIController ui, string name, BaseTool.LockType type, IapPopUp.IapShopType shop) {
        GameObject go = Node(name, ui.layerBench.transform, typeof(RectTransform), typeof(Image), typeof(UITouch), typeof(UGUIDrag), typeof(BenchTool));
        BaseTool tool = go.AddComponent<BaseTool>();
        tool.id = name;
        tool.lockType = type;
        tool.iapShopType = shop;
    }
}
