// BasePopUp: base of the popups; instantiated from a Resources prefab, preloads its textures, scales in and out.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class BasePopUp : MonoBehaviour {
    /// <summary>
    /// Invoked by OnClose; listeners learn that the popup is done.
    /// </summary>
    public UnityEvent onCloseEvent = new UnityEvent();
    public RectTransform itemHandTip;
    /// <summary>
    /// The popup scales in from this object's position, when set.
    /// </summary>
    [HideInInspector]
    public Transform scaleCenter;
    public float showDuration = 0.3f;

    [SerializeField]
    protected BasePageManager.Asset[] preLoadTextures = new BasePageManager.Asset[0];
    protected Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    private bool closing;

    /// <summary>
    /// Instantiates the prefab under the object tagged "Canvas" (if any); null when there is no such prefab.
    /// </summary>
    public static T Show<T>(string prefabName, Transform from = null) where T : BasePopUp {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (null == prefab) {
            Debug.LogError("Popup prefab not found: " + prefabName);
            return null;
        }
        GameObject canvas = GameObject.FindWithTag("Canvas");
        GameObject go = null == canvas ? Instantiate(prefab) : Instantiate(prefab, canvas.transform, false);
        go.name = prefabName;
        go.transform.SetAsLastSibling();
        T popup = go.GetComponent<T>();
        popup.scaleCenter = from;
        return popup;
    }

    /// <summary>
    /// Preloads the textures, then OnStart, the show animation and OnShow.
    /// </summary>
    protected virtual IEnumerator Start() {
        foreach (BasePageManager.Asset asset in preLoadTextures) {
            if (string.IsNullOrEmpty(asset.path) || loadedTexture2D.ContainsKey(asset.path)) continue;
            Texture2D tex = Resources.Load<Texture2D>(asset.path);
            if (tex) {
                loadedTexture2D[asset.path] = tex;
            }
            yield return null;
        }
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        OnStart();
        Vector3 pos = transform.localPosition;
        transform.localScale = Vector3.zero;
        if (scaleCenter) {
            transform.position = scaleCenter.position;
            transform.DOLocalMove(pos, showDuration);
        }
        yield return transform.DOScale(1f, showDuration).SetEase(Ease.OutBack).WaitForCompletion();
        OnShow();
    }

    protected virtual void OnStart() {
    }

    protected virtual void OnShow() {
    }

    /// <summary>
    /// OnClose, then the popup scales out (back to scaleCenter, when set) and is destroyed.
    /// </summary>
    public virtual void Close() {
        if (closing) return;
        closing = true;
        OnClose();
        transform.DOKill();
        if (scaleCenter) {
            transform.DOMove(scaleCenter.position, showDuration);
        }
        transform.DOScale(0f, showDuration).SetEase(Ease.InBack).OnComplete(() => {
            Destroy(gameObject);
        });
    }

    protected virtual void OnClose() {
        onCloseEvent.Invoke();
    }

    protected virtual void OnUnlockContents() {
    }

    protected virtual void OnDestroy() {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
    }
}
