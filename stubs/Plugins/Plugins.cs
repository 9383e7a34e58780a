// Stand-in for the publisher's ads / in-app purchase / SDK plugins: nothing is shown, watched or paid unless a test answers; every request is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public enum AdType { BANNER, InGame, Video }

public class InternalSDK
{
    readonly List<string> calls;
    internal InternalSDK(List<string> calls) { this.calls = calls; }
    public void rateUs() { calls.Add("rateUs"); }
}

public class PluginManager
{
    static PluginManager instance;
    static PluginManager() { EngineHost.OnReset += () => instance = null; }
    public static PluginManager Instance { get { return instance ?? (instance = new PluginManager()); } }

    public readonly List<string> Calls = new List<string>();
    public InternalSDK internalSDk;
    public bool IsAdRemovedByIAP { get; set; }
    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    readonly List<Action<bool>> pendingVideos = new List<Action<bool>>();
    readonly List<Action<bool>> pendingPurchases = new List<Action<bool>>();

    PluginManager() { internalSDk = new InternalSDK(Calls); }

    // No ad is ever shown here.
    public bool CheckAdIsShowed(AdType type) { return false; }

    public void QuitGame() { Calls.Add("QuitGame"); }

    public void ShowRewardVideo(Action<bool> onFinished) { Calls.Add("ShowRewardVideo"); pendingVideos.Add(onFinished); }

    public void Purchase(string productId, Action<bool> onFinished) { Calls.Add("Purchase:" + productId); pendingPurchases.Add(onFinished); }

    // Test-only: answer (and clear) the pending video requests / purchases.
    public void AnswerVideo(bool watched) { Answer(pendingVideos, watched); }

    public void AnswerPurchase(bool paid) { Answer(pendingPurchases, paid); }

    static void Answer(List<Action<bool>> pending, bool ok)
    {
        var list = pending.ToArray();
        pending.Clear();
        foreach (var a in list) if (a != null) a(ok);
    }

    // Test-only: raise the ad events as the SDK would when an ad appears or goes away.
    public void RaiseAdShown(AdType type) { if (OnAdsShowHandler != null) OnAdsShowHandler(type); }

    public void RaiseAdRemoved(AdType type) { if (OnAdsRemoveHandler != null) OnAdsRemoveHandler(type); }
}

public class ModuleManager
{
    static ModuleManager instance;
    static ModuleManager() { EngineHost.OnReset += () => instance = null; }
    public static ModuleManager Instance { get { return instance ?? (instance = new ModuleManager()); } }

    public readonly List<string> EnteredModules = new List<string>();
    public readonly List<bool> AdRequests = new List<bool>();

    // Records the module name and whether it asked for ads (same index in both lists).
    public void EnterModule(string moduleName, bool showAds = true)
    {
        EnteredModules.Add(moduleName);
        AdRequests.Add(showAds);
    }
}

public static class AndroidHelper
{
    // Only reached on Android, never here.
    public static AndroidJavaObject getIapManagerAndroidObject() { return new AndroidJavaObject("IapManager"); }
}

public class MoreGameButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnMouseClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        PluginManager.Instance.Calls.Add("MoreGame");
        OnMouseClick.Invoke();
    }
}
