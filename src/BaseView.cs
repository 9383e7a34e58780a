// BaseView: base of the scene view controllers; its own asset preload, and the sidebar bench tools' return hook.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;

public class BaseView : MonoBehaviour {
    [Header("Preload")]
    public BasePageManager.Asset[] assets = new BasePageManager.Asset[0];

    /// <summary>
    /// Raised once the asset list is loaded.
    /// </summary>
    public event Action OnPreloaded;

    private List<UGUIDrag> hookedDrags = new List<UGUIDrag>();

    /// <summary>
    /// Loads every asset of the list, one a frame, then raises OnPreloaded.
    /// </summary>
    public void StartPreLoad() {
        StartCoroutine(PreLoad());
    }

    private IEnumerator PreLoad() {
        yield return null;
        foreach (BasePageManager.Asset asset in assets) {
            BasePageManager.Load(asset);
            yield return null;
        }
        if (null != OnPreloaded) {
            OnPreloaded();
        }
    }

    private void OnEnable() {
        StartCoroutine(HookSidebarTools());
    }

    /// <summary>
    /// One frame after enabling, when the scene is built, every bench item with SidebarData and a
    /// UGUIDrag (in the page's layer widgets or under this view) reports its return to OnSidebarToolBack.
    /// </summary>
    private IEnumerator HookSidebarTools() {
        yield return null;
        List<SidebarData> datas = new List<SidebarData>(GetComponentsInChildren<SidebarData>(true));
        foreach (BaseLayerWidget widget in FindObjectsOfType<BaseLayerWidget>()) {
            datas.AddRange(widget.GetComponentsInChildren<SidebarData>(true));
        }
        foreach (SidebarData data in datas) {
            UGUIDrag drag = data.GetComponent<UGUIDrag>();
            if (null == drag) continue;
            drag.OnTweenOverAction -= OnSidebarToolBack;
            drag.OnTweenOverAction += OnSidebarToolBack;
            hookedDrags.Add(drag);
        }
    }

    /// <summary>
    /// Called when a bench tool that carries SidebarData has tweened back to its place.
    /// </summary>
    protected virtual void OnSidebarToolBack(UGUIDrag drager) {
    }

    protected virtual void OnDestroy() {
        foreach (UGUIDrag drag in hookedDrags) {
            if (drag) drag.OnTweenOverAction -= OnSidebarToolBack;
        }
    }
}
