// IapPopUp: the purchase / rewarded-video unlock popup ("IapPopUp", "MiniIapPopup"); store and ads go through PluginManager.
using System;
using UnityEngine;

public class IapPopUp : BasePopUp {
    /// <summary>
    /// What a purchase from this popup unlocks.
    /// </summary>
    public enum IapShopType {
        Full_Decora,
        Full_Level,
        Full_Version,
        No_Ads
    }

    public IapShopType shopType = IapShopType.Full_Version;
    [Space]
    public UITouch btnVideo;
    public UITouch btnBuy;
    public UITouch btnClose;

    /// <summary>
    /// The id of what the video unlocks (the caller saves it).
    /// </summary>
    public string videoId { get; private set; }
    private Action onVideoUnlocked;

    /// <summary>
    /// The callback runs only when a rewarded video was watched to its end.
    /// </summary>
    public void SetVideoUnlockCallback(string id, Action onUnlocked) {
        videoId = id;
        onVideoUnlocked = onUnlocked;
    }

    protected override void OnStart() {
        base.OnStart();
        if (btnVideo) btnVideo.onTouchClick.AddListener(OnClickVideo);
        if (btnBuy) btnBuy.onTouchClick.AddListener(OnClickBuy);
        if (btnClose) btnClose.onTouchClick.AddListener(OnClickClose);
    }

    public void OnClickVideo() {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.ShowRewardVideo((bool watched) => {
            if (!watched || !this) return;
            if (null != onVideoUnlocked) onVideoUnlocked();
            Close();
        });
    }

    /// <summary>
    /// Buys the shop type's product; only a paid answer saves and broadcasts the unlock.
    /// </summary>
    public void OnClickBuy() {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        IapShopType type = shopType;
        string product = UnlockManager.full_version;
        if (type == IapShopType.Full_Decora) product = UnlockManager.all_content;
        else if (type == IapShopType.Full_Level) product = UnlockManager.all_level;
        else if (type == IapShopType.No_Ads) product = UnlockManager.no_ads;
        PluginManager.Instance.Purchase(product, (bool paid) => {
            if (!paid) return;
            OnPurchased(type);
            if (this) Close();
        });
    }

    private static void OnPurchased(IapShopType type) {
        UnlockManager mgr = UnlockManager.instance;
        switch (type) {
            case IapShopType.Full_Version:
                mgr.SaveUnlockFullVersion();
                PluginManager.Instance.IsAdRemovedByIAP = true;
                Messenger.Broadcast("event_unlock_content");
                Messenger.Broadcast("event_unlock_level");
                break;
            case IapShopType.Full_Decora:
                mgr.SaveUnlockAllContent();
                Messenger.Broadcast("event_unlock_content");
                break;
            case IapShopType.Full_Level:
                mgr.SaveUnlockAllLevel();
                Messenger.Broadcast("event_unlock_level");
                break;
            case IapShopType.No_Ads:
                PluginManager.Instance.IsAdRemovedByIAP = true;
                break;
        }
    }

    public void OnClickClose() {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Close();
    }
}
