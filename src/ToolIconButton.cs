/*
 * A side icon that can be locked behind a purchase or a rewarded video. In Start, if UnlockManager
 * reports it locked, a lock image is added over it and its Toggle is disabled. While locked,
 * clicks open the video or purchase popup, and a video unlock removes the lock and plays a
 * particle burst and a scale pulse. Once unlocked, clicks reach onClickEvent directly when there
 * is no Toggle, or through the Toggle turning on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ToolIconButton : MonoBehaviour, IPointerClickHandler {
    public enum LockType {
        None,
        Iap,
        Video
    }

    [Header("Unlock Setting")]
    public string id;
    public LockType lockType;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
    public Material unlockMat;
    public Vector2 lockImgPos;
    public float lockImgScale = 1f;
    private Toggle m_tg;
    /// <summary>
    /// Last seen Toggle state; OnToggleChange compares against it to spot off-to-on changes.
    /// </summary>
    private bool m_tg_default;
    /// <summary>
    /// Non-null while the icon is shown as locked; Unlock clears it.
    /// </summary>
    private Image m_lockImg;

    [Header("Call Funtions")]
    [SerializeField]
    private UnityEvent m_onClick = new UnityEvent();
    public UnityEvent onClickEvent {
        get { return m_onClick; }
    }

    void Start() {
        m_tg = GetComponent<Toggle>();
        if (m_tg) {
            m_tg.onValueChanged.AddListener(OnToggleChange);
            m_tg_default = m_tg.isOn;
        }
        if (lockType != LockType.None) {
            // The chosen sprite is compared again on click to decide which popup to open.
            Sprite lockSprite = (lockType == LockType.Iap) ? iapUnlockSprite : adUnlockSprite;
            if (UnlockManager.instance.GetSideIconUnlockStatus(this) == false) {
                GameObject o = new GameObject("lockImg");
                m_lockImg = o.AddComponent<Image>();
                m_lockImg.raycastTarget = false;
                m_lockImg.sprite = lockSprite;
                m_lockImg.material = unlockMat;
                m_lockImg.rectTransform.SetParent(transform);
                // The small negative z sets the lock image slightly in front along z.
                m_lockImg.transform.localPosition = new Vector3(lockImgPos.x, lockImgPos.y, -0.01f);
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                m_lockImg.SetNativeSize();
                if (m_tg) {
                    m_tg.interactable = false;
                }
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        // While locked, every click plays a sound, but a popup opens only when the click is not a
        // drag and the sprite matches the lock type.
        if (m_lockImg != null && lockType != LockType.None) {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite) {
                if (eventData.dragging == false) {
                    ShowVideoAlert();
                }
            }
            else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite) {
                if (eventData.dragging == false) {
                    ShowIapPopUp();
                }
            }
        }
        else if(m_tg == null) {
            onClickEvent.Invoke();
        }
    }

    private void ShowVideoAlert() {
        IapPopUp popup = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        popup.shopType = iapShopType;
        // The popup gets this icon's id and OnUnlock as its video-unlock callback.
        popup.SetVideoUnlockCallback(id, OnUnlock);
    }

    private void ShowIapPopUp() {
        // This path passes no unlock callback, so the icon stays locked here until Unlock is
        // called elsewhere.
        Transform prefab = Resources.Load<Transform>("IapPopUp");
        Transform alert = GameObject.Instantiate<Transform>(prefab);
        alert.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        alert.localScale = Vector3.one;
        alert.localPosition = Vector3.zero;
    }

    private void OnUnlock() {
        Unlock();
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
        Transform particlePrefab = Resources.Load<Transform>("IconParticle");
        Transform particle = GameObject.Instantiate<Transform>(particlePrefab);
        particle.transform.SetParent(transform);
        particle.transform.localScale = Vector3.one;
        particle.transform.localPosition = Vector3.zero;
        Destroy(particle.gameObject, 3f);
        Sequence seq = DOTween.Sequence();
        // The scale is read when the sequence is built. From 1 it grows to 1.2, then returns to 1,
        // taking 0.2 s for each step.
        seq.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
        seq.Append(transform.DOScale(transform.localScale.x, 0.2f));
        seq.Play();
    }

    /// <summary>
    /// Passing save false clears the lock visuals without storing the unlock in UnlockManager.
    /// </summary>
    public void Unlock(bool save = true) {
        if(save) {
            UnlockManager.instance.SaveSideIconUnlock(this);
        }
        if (m_lockImg) {
            GameObject.Destroy(m_lockImg.gameObject);
        }
        if (m_tg) {
            m_tg.interactable = true;
        }
        m_lockImg = null;
    }

    private void OnToggleChange(bool isOn) {
        // The event fires only on a change from off to on; the stored state is updated on every
        // change.
        if (isOn && m_tg_default != isOn) {
            onClickEvent.Invoke();
        }
        m_tg_default = isOn;
    }
}
