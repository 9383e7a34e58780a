/*
 * Puts a dimming lock overlay over a locked map scene. Start stretches it to fill its parent,
 * fades the mask in, pops and pulses the lock button, then opens MiniIapPopup with a video-unlock
 * callback for unlockId. Unlocking comes either through that callback, which saves the scene as
 * unlocked, or through the event_unlock_level message. Both paths end in Remove, which animates
 * the overlay away, fires removed and destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class ScenLockedController : MonoBehaviour
{
    private Tween m_yoyoTween;
    /// <summary>
    /// Holds the most recently started overlay; it is cleared when that overlay is destroyed.
    /// </summary>
    public static ScenLockedController Instance;
    [HideInInspector]
    public string unlockId;
    public Image mask;
    public Transform lockBtn;

    public Action removed;

    private Vector3 m_LockSc;


    IEnumerator Start()
    {
        // set full screen
        ((RectTransform)transform).offsetMin = new Vector2(0, 0);
        ((RectTransform)transform).offsetMax = new Vector2(0, 0);

        Instance = this;
        // The prefab's lock scale is kept before being zeroed, so the pop-in and the 1.1x pulse
        // use it as their base.
        m_LockSc = lockBtn.localScale;
        mask.color = new Color(0, 0, 0, 0);
        lockBtn.localScale = Vector3.zero;
        // The button stays disabled until the intro and first popup are done, so OnClickLock
        // cannot run before m_yoyoTween is set.
        lockBtn.GetComponent<Button>().enabled = false;
        yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();
        yield return lockBtn.DOScale(m_LockSc, 0.5f)
                             .SetEase(Ease.OutBack)
                             .WaitForCompletion();
        this.m_yoyoTween = lockBtn.transform.DOScale(m_LockSc * 1.1f, 1f)
                             .SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(0.25f);

        ShowVideoAlert();

        lockBtn.GetComponent<Button>().enabled = true;
        Messenger.AddListener("event_unlock_level", Remove);
    }

    void ShowVideoAlert()
    {
        string path = "MiniIapPopup";
        Transform iap = Instantiate(Resources.Load<Transform>(path)) as Transform;
        // The popup becomes a sibling of this overlay rather than a child, so destroying the
        // overlay does not destroy it.
        iap.SetParent(this.transform.parent);
        iap.localScale = Vector3.one;
        iap.localPosition 	= Vector3.zero;
        var popup = iap.GetComponent<IapPopUp>();
        popup.shopType = IapPopUp.IapShopType.Full_Level;
        popup.SetVideoUnlockCallback(unlockId,OnUnlock);
    }

    private void OnUnlock()
    {
        var mgr = UnlockManager.instance;
        mgr.SaveMapSceneUnlocked(unlockId);
        Remove();
    }

    public void OnClickMap()
    {
        Loading.Create("SceneMap", 0);
    }

    public void OnClickLock()
    {
        // m_yoyoTween is non-null only between the end of the intro and Remove, so clicks outside
        // that window do nothing.
        if(enabled && m_yoyoTween != null)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            ShowVideoAlert();
        }
    }

    public void Remove()
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
        Messenger.RemoveListener("event_unlock_level", Remove);
        // Disabling the component makes OnClickLock ignore further clicks while the exit animation
        // runs.
        this.enabled = false;
        m_yoyoTween.Kill();
        m_yoyoTween = null;
        this.lockBtn.GetComponent<Button>().interactable = false;
        this.lockBtn.DOScale(0, 0.4f).SetEase(Ease.InBack);
        // The mask fade waits 0.3s so the 0.4s lock shrink is nearly done first; the object is
        // destroyed and Instance cleared only when the fade ends.
        mask.DOFade(0, 0.25f).SetDelay(0.3f)
             .OnComplete(()=>
             {
                if(removed != null)
                    removed();
                Destroy(this.gameObject);
                Instance = null;
             });
    }
}
