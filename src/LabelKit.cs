// LabelKit: a text label (UI.Text on the same object) that can type its text in like a typewriter.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[DisallowMultipleComponent]
public class LabelKit : MonoBehaviour {
    private Text mLabel;

    private Text label {
        get {
            if (null == mLabel) mLabel = GetComponent<Text>();
            return mLabel;
        }
    }

    public string text {
        get { return label.text; }
        set {
            label.DOKill();
            label.text = value;
        }
    }

    public void Clear() {
        text = string.Empty;
    }

    /// <summary>
    /// Types content in from empty over duration seconds, waits for it, then calls onComplete.
    /// Yield it from a coroutine.
    /// </summary>
    public IEnumerator DOTextYield(string content, float duration, Action onComplete) {
        Clear();
        Tween tween = label.DOText(content, duration).SetEase(Ease.Linear);
        yield return tween.WaitForCompletion();
        if (null != onComplete) onComplete();
    }
}
