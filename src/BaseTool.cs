// BaseTool: a bench tool that can be locked behind a purchase or a rewarded video.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseTool : MonoBehaviour, IPointerClickHandler {
    public enum LockType {
        None,
        Iap,
        Video
    }

    [Header("Unlock Setting")]
    public string id;
    public LockType lockType;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Level;
    public Sprite lockSprite;
    private Image m_lockImg;

    public bool IsLocked {
        get { return null != m_lockImg; }
    }

    void Start() {
        if (lockType == LockType.None || UnlockManager.instance.GetToolUnlockStatus(this)) return;
        GameObject o = new GameObject("lockImg", typeof(RectTransform), typeof(Image));
        m_lockImg = o.GetComponent<Image>();
        m_lockImg.raycastTarget = false;
        m_lockImg.sprite = lockSprite;
        o.transform.SetParent(transform, false);
        SetToolInput(false);
    }

    /// <summary>
    /// Whoever turns the tool back on (BenchTool.SetTouchEnable), its own input stays off while it is locked.
    /// </summary>
    void OnEnable() {
        if (IsLocked) SetToolInput(false);
    }

    void Update() {
        if (IsLocked) SetToolInput(false);
    }

    /// <summary>
    /// A tap on a locked tool opens the video popup (Video) or the purchase popup (Iap).
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (!IsLocked || eventData.dragging) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        IapPopUp popup = BasePopUp.Show<IapPopUp>(lockType == LockType.Video ? "MiniIapPopup" : "IapPopUp");
        if (null == popup) return;
        popup.shopType = iapShopType;
        if (lockType == LockType.Video) {
            popup.SetVideoUnlockCallback(id, OnVideoUnlock);
        }
    }

    private void OnVideoUnlock() {
        Unlock();
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
    }

    /// <summary>
    /// Drops the lock (saving the unlock for 24 h when save is set) and gives the tool its input back.
    /// </summary>
    public void Unlock(bool save = true) {
        if (save) {
            UnlockManager.instance.SaveToolUnlock(this);
        }
        if (m_lockImg) {
            Destroy(m_lockImg.gameObject);
            SetToolInput(true);
        }
        m_lockImg = null;
    }

    /// <summary>
    /// The tool's own drag and tap stay off while it is locked.
    /// </summary>
    private void SetToolInput(bool enable) {
        UGUIDrag drag = GetComponent<UGUIDrag>();
        if (drag) drag.enabled = enable;
        UITouch touch = GetComponent<UITouch>();
        if (touch) touch.enabled = enable;
    }
}
