// BlockLayer: a full-screen input blocker, and a colour fade that covers the screen, calls back and uncovers.
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class BlockLayer {
    private static GameObject blocker;

    /// <summary>
    /// Puts up the blocker (the prefab from Resources, or a clear full-screen Image); one at a time.
    /// </summary>
    public static void Show(string prefabName) {
        if (blocker) return;
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        blocker = prefab ? UnityEngine.Object.Instantiate(prefab) : CreateLayer(prefabName, Color.clear).gameObject;
        blocker.name = prefabName;
        PutOnTop(blocker.transform);
    }

    /// <summary>
    /// Takes the blocker down after delay seconds.
    /// </summary>
    public static void Remove(float delay = 0f) {
        if (!blocker) return;
        UnityEngine.Object.Destroy(blocker, delay);
        blocker = null;
    }

    /// <summary>
    /// An overlay of that colour fades in (0.5 s), onCovered runs, it fades out (0.5 s), onEnd runs
    /// and the overlay is destroyed.
    /// </summary>
    public static void TransitionFade(Color color, Action onCovered, Action onEnd = null) {
        Image img = CreateLayer("TransitionFade", new Color(color.r, color.g, color.b, 0f));
        PutOnTop(img.transform);
        Sequence seq = DOTween.Sequence();
        seq.Append(img.DOFade(1f, 0.5f));
        seq.AppendCallback(() => {
            if (null != onCovered) onCovered();
        });
        seq.Append(img.DOFade(0f, 0.5f));
        seq.OnComplete(() => {
            if (null != onEnd) onEnd();
            if (img) UnityEngine.Object.Destroy(img.gameObject);
        });
        seq.Play();
    }

    private static Image CreateLayer(string name, Color color) {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Image));
        Image img = go.GetComponent<Image>();
        img.color = color;
        img.raycastTarget = true;
        return img;
    }

    /// <summary>
    /// Last child of the object tagged "Canvas" (if any), stretched over it.
    /// </summary>
    private static void PutOnTop(Transform t) {
        GameObject canvas = GameObject.FindWithTag("Canvas");
        if (canvas) t.SetParent(canvas.transform, false);
        t.SetAsLastSibling();
        RectTransform rt = t as RectTransform;
        if (rt) {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
    }
}
