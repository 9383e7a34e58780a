using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;
using static GalneTor.GameKit;
using System.Collections;
using DragonBones;

/// <summary>
/// 游戏UI类
/// </summary>
public class HomeUIController : BaseLayerWidget
{

    HomeManager Manager;
    HomeViewController viewController;

    [Space]
    public RawImage btnPlay;
    public RectTransform itemMusic;
    public RectTransform itemFB;

	// Use this for initialization
	void Start ()
	{
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;
        kitMenu.clickItemHandler-=OnClickMenuItem;
        kitMenu.clickItemHandler+=OnClickMenuItem;
        Manager = HomeManager.Instance;
        viewController = Manager.viewController;
        kitMenu.onCloseShopCallback += UpdateMenu;
        UpdateMenu();
        StartCoroutine(UpdateMoregamePosition()); 
	}

    /// <summary>
    /// Widget
    /// </summary>
    public override void OnEnter()
    {
        StartCoroutine(StartStepIn());
    }
    public override void OnExit(){}

    IEnumerator StartStepIn()
    {
        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(viewController.titleEffectDuration);
        kitMenu.gameObject.SetActive(true);
        kitMenu.StartItemStepIn(0.5f);
        yield return new WaitForSeconds(1f);
        ActionKit playKit = btnPlay.GetComponent<ActionKit>();
        playKit.MoveIn();
        yield return new WaitForSeconds(playKit.duration);
        playKit.easeIn = Ease.Linear;
        playKit.easeOut = Ease.Linear;
        playKit.ScaleLoop(1f,1.2f,0.5f);
        yield return null;
    }

    void OnClickMenuItem(MenuType type)
    {
        switch (type)
        {
            case MenuType.RESET:
                OnClickResetMenuItem();
                break;
            default:
                break;
        }
    }
    public void OnClickResetMenuItem()
    {
        UnlockManager.instance.ResetMapLevel();
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.instance.ResetLvCompleteCount();
        GalneTor.GameData.Instance.RemoveAllObject();
    }
    /// <summary>
    /// 标题按钮点击
    /// </summary>
    public void OnClickTitle()
    {
        AudioManager.Instance.PlaySoundEffect("home/1");
    }


    /// <summary>
    /// 开始按钮点击
    /// </summary>
    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("effect/play_magic");
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        Manager.OnSceneEnd();
    }

    private void UpdateMenu()
    {
        UpdateMenuPosition();
        UpdateMenuItemPosition();
    }

    void UpdateMenuItemPosition()
    {
       if (UnlockManager.instance.GetUnlockFullVersion())
        {
        }
    }

    void ToggleMenu(bool toggle)
    {
        RectTransform rectTran = kitMenu.GetComponent<RectTransform>();
        rectTran.DOKill();
        if (toggle)
        {
            rectTran.DOMoveY(kitBanner.subOn.position.y,0.2f);
        }
        else
        {
            rectTran.DOMoveY(kitBanner.subOff.position.y,0.2f).OnComplete(()=>
            {
                kitBanner.DebugBanner(() =>
                {
                    ToggleMenu(true);
                });
            });
        }
    }

    void UpdateMenuPosition()
    {
#if UNITY_IOS
			if (PluginManager.Instance.IsAdRemovedByIAP || !PluginManager.Instance.CheckAdIsShowed(AdType.BANNER))
			{
				ToggleMenu(false);
			}
			else
			{
				ToggleMenu(true);
			}
#else
        if (PluginManager.Instance.IsAdRemovedByIAP || !PluginManager.Instance.CheckAdIsShowed(AdType.BANNER))
        {
            ToggleMenu(false);
        }
        else
        {
            ToggleMenu(true);
        }
#endif
    }

    IEnumerator UpdateMoregamePosition()
    {
        yield return new WaitForSeconds(2f);
    }

    void OnAdsShowHandler(AdType at)
    {
        if (at == AdType.BANNER)
        {
            UpdateMenuPosition();
        }
    }
    void OnAdsRemoveHandler(AdType at)
    {
        if (at == AdType.BANNER)
        {
        }
    }

    private void OnDestroy()
    {
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
    }
}
