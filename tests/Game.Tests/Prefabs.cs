/*
 * Builds the fake prefabs that several scenes load through Resources. Prefab makes an inactive
 * root with a RectTransform and the given components, then registers it with EngineHost under its
 * name. Set writes serialized fields through reflection, and RegisterPopups wires the child
 * controls of the IAP, story board and scene lock prefabs. The roots stay inactive, so their
 * components do not wake while the tests wire them.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs that several scenes load from Resources, built as the engine would load them.
/// </summary>
public static partial class Scenes {
    /// <summary>
    /// Sets a serialized field the inspector would set, private ones too.
    /// </summary>
    public static void Set(object o, string field, object value) {
        // Walks from the runtime type up through each base type, because GetField with NonPublic
        // does not return private fields declared on a base class.
        for (Type t = o.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(o, value); return; }
        }
        // Reached only when no type in the chain declares the field; the message is the field
        // name.
        throw new ArgumentException(field);
    }

    /// <summary>
    /// An inactive prefab root registered under its resource name.
    /// </summary>
    public static GameObject Prefab(string name, params Type[] components) {
        GameObject go = new GameObject(name);
        // Deactivated before any component is added, so the added components do not run Awake or
        // OnEnable while their fields are still unset.
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        foreach (Type t in components) {
            go.AddComponent(t);
        }
        EngineHost.RegisterResource(name, go);
        return go;
    }

    public static void RegisterPopups() {
        // Both IAP prefab names get the same IapPopUp layout with three UITouch buttons.
        foreach (string name in new[] { "MiniIapPopup", "IapPopUp" }) {
            IapPopUp iap = Prefab(name, typeof(IapPopUp)).GetComponent<IapPopUp>();
            iap.btnVideo = Add<UITouch>("BtnVideo", iap.transform);
            iap.btnBuy = Add<UITouch>("BtnBuy", iap.transform);
            iap.btnClose = Add<UITouch>("BtnClose", iap.transform);
        }
        foreach (string name in new[] { "StoryBoardPopup", "StoryBoardEndPopup" }) {
            StoryBoardPopup board = Prefab(name, typeof(StoryBoardPopup)).GetComponent<StoryBoardPopup>();
            board.bg = Add<RawImage>("Bg", board.transform);
            board.txtInfo = Add<RawImage>("Text", board.transform);
        }
        ScenLockedController locked = Prefab("SceneLocked", typeof(ScenLockedController)).GetComponent<ScenLockedController>();
        locked.enabled = false;
        locked.mask = Add<Image>("Mask", locked.transform);
        locked.lockBtn = Add<Button>("BtnLock", locked.transform).transform;
        // lockBtn holds only the Transform, so the click listener is attached through the Button
        // component on the same object.
        locked.lockBtn.GetComponent<Button>().onClick.AddListener(locked.OnClickLock);
        Add<Button>("BtnMap", locked.transform).onClick.AddListener(locked.OnClickMap);
    }
}
