/*
 * Runs the home scene: Awake publishes this object as the static instance and flags the shared
 * game data as coming from the home scene. When the loading screen is removed, a module is entered
 * unless the raw-APK debug flag is set, and the UI and view controllers start their intros. Ending
 * the scene opens a loading screen for the story scene.
 */
using UnityEngine;
using GalneTor;
using static GalneTor.GameKit;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 主场景管理器
/// </summary>
public class HomeManager : GamePageManager
{

    /// <summary>
    /// Assigned in Awake, so other components should read it from Start onward, as both controllers
    /// do.
    /// </summary>
    public static HomeManager Instance;

    [Space]
    public HomeUIController uiController;
    public HomeViewController viewController;

	void Awake()
	{
		Instance = this;
        GalneTor.GameData.Instance.isFromeHomeScene = true;
	}

	protected override void Init ()
	{

	}
    /// <summary>
    /// 场景加载完成
    /// </summary>
    protected override void OnLoadingRemoved()
    {
        if (!GalneTor.GameKit.DEBUG.BUILD_RAW_APK)
        {
			// The second argument is true only while ads have not been removed by in-app purchase.
			ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME + "home",!PluginManager.Instance.IsAdRemovedByIAP);
        }
        OnSceneStart();
    }

    /// <summary>
    /// 母页面开始
    /// </summary>
    public void OnSceneStart()
    {
        uiController.OnEnter();
        viewController.OnEnter();
    }



    /// <summary>
    /// 母页面结束
    /// </summary>
    public void OnSceneEnd()
    {
        Loading load = Loading.Create("SceneStory", 2f);
        load.nextDelay = 0f;
    }


    void QuitGame()
    {
        ConfirmPopUpController pop = ConfirmPopUpController.CreateAlert();
        pop.SetContent("Assets/Preloads/Texture/widget/panel_empty.png", () =>
         {
             pop.Show("Are you sure you want to quit this game?", (result) =>
             {
                 if (result)
                 {
                     PluginManager.Instance.QuitGame();
                 }
             });

         });
    }
}
