// ConfirmPopUpController: a yes/no dialog built from code (background texture, message, two answers).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour {
    public RawImage bg;
    public Text label;
    private Action<bool> onResult;

    /// <summary>
    /// Builds the dialog under the object tagged "Canvas" (if any).
    /// </summary>
    public static ConfirmPopUpController CreateAlert() {
        GameObject go = new GameObject("ConfirmPopUp", typeof(RectTransform), typeof(RawImage));
        GameObject canvas = GameObject.FindWithTag("Canvas");
        if (canvas) go.transform.SetParent(canvas.transform, false);
        GameObject text = new GameObject("label", typeof(RectTransform), typeof(Text));
        text.transform.SetParent(go.transform, false);
        ConfirmPopUpController pop = go.AddComponent<ConfirmPopUpController>();
        pop.bg = go.GetComponent<RawImage>();
        pop.label = text.GetComponent<Text>();
        return pop;
    }

    /// <summary>
    /// Loads the background texture, then calls onReady (next frame).
    /// </summary>
    public void SetContent(string bgTexturePath, Action onReady) {
        StartCoroutine(LoadContent(bgTexturePath, onReady));
    }

    private IEnumerator LoadContent(string bgTexturePath, Action onReady) {
        bg.texture = Resources.Load<Texture2D>(bgTexturePath);
        yield return null;
        if (null != onReady) onReady();
    }

    public void Show(string message, Action<bool> onResult) {
        label.text = message;
        this.onResult = onResult;
    }

    public void OnClickYes() {
        Answer(true);
    }

    public void OnClickNo() {
        Answer(false);
    }

    private void Answer(bool result) {
        Destroy(gameObject);
        if (null != onResult) onResult(result);
    }
}
