/*
 * Drives one cooking level from loading to completion as a singleton page manager. Once loading is
 * removed it registers the module, may show an opening storyboard and scene lock, then preloads
 * the story and enters it. The story, view and UI controllers are switched in and out together
 * through OnStoryStart and OnViewStart. Ending the story enters the playable view, and ending the
 * view runs ShowLevelComplete, which raises the unlocked map level to at least 3, plays the
 * completion effects and then opens a present popup or returns to the map. GameKit.DEBUG flags
 * skip the storyboard or the story.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;
using UnityEngine.UI;
using UnityEngine.Events;

public class FoodManager : GamePageManager
{
    /// <summary>
    /// Assigned in Awake so the controllers can read it from their own Start methods.
    /// </summary>
    public static FoodManager Instance;

    [Space]
    public FoodStoryController storyController;
    public FoodViewController viewController;
    public FoodUIController uiController;

    [Space]
    public bool showMenuInStoryView = false;
    public bool showPresentPopup = false;
    /// <summary>
    /// Cleared once the end storyboard closes, so a later completion goes straight to
    /// OnShowLevelComplete.
    /// </summary>
    public bool showStoryBoardEnd = true;

    //===================================== functions & events =========================================

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {

    }

    protected override void OnLoadingRemoved()
    {
        if (!GameKit.DEBUG.BUILD_RAW_APK)
        {
            ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_makefood", false);
        }

        if (GameKit.DEBUG.NO_STORY_BOARD)
        {
            OnModuleStart();
        }
        else
        {
            StoryBoardPopup storyboard = StoryBoardPopup.ShowStoyBoard(
                "Assets/Preloads/Texture/storyboard/2.png",
                "Assets/Preloads/Texture/storyboard/text.png",
                "storyboard/2",
                5f
            );
            //除了点击关闭界面,自动关闭有效时间
            storyboard.onCloseEvent.AddListener(delegate ()
            {
                ShowSceneLock("SceneLevel2", delegate
                {
                    OnModuleStart();
                });
            });
        }
    }


    public void OnModuleStart()
    {
        if (GameKit.DEBUG.NO_STORY)
        {
            //激活关卡，进入关卡
            OnViewStart();
        }
        else
        {
            BlockLayer.Show("BlockLayer2");
            // The handler is subscribed before StartPreLoad, so it is in place whenever
            // OnPreloaded fires; it lifts the block, initialises the story and enters it.
            storyController.OnPreloaded += delegate ()
            {
                BlockLayer.Remove(0f);
                storyController.Init();
                OnStoryStart();
            };
            storyController.StartPreLoad();
        }
    }


    /// <summary>
    /// 进入故事
    /// </summary>
    public void OnStoryStart()
    {
        uiController.OnExit();
        viewController.OnExit();

        storyController.OnEnter();
    }

    /// <summary>
    /// 进入关卡
    /// </summary>
    public void OnViewStart()
    {
        storyController.OnExit();

        uiController.OnEnter();
        viewController.OnEnter();
    }

    /// <summary>
    /// 离开故事
    /// </summary>
    public void OnStoryEnd()
    {
        OnViewStart();
    }

    /// <summary>
    /// 离开关卡
    /// </summary>
    public void OnViewEnd()
    {
        OnModuleEnd();
    }
    /// <summary>
    /// The fade variants run the same end step, but only after BlockLayer.TransitionFade to black
    /// calls back.
    /// </summary>
    public void OnViewEnd(bool fade)
    {
        if (fade)
        {
            BlockLayer.TransitionFade(Color.black, delegate ()
            {
                OnViewEnd();
            });
        }
        else
        {
            OnViewEnd();
        }
    }
    public void OnStoryEnd(bool fade)
    {
        if (fade)
        {
            BlockLayer.TransitionFade(Color.black, delegate ()
            {
                OnStoryEnd();
            });
        }
        else
        {
            OnStoryEnd();
        }
    }

    public void OnModuleEnd()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        int nextLevel = 3;
        // Only raises the unlocked level: if it is already 3 or higher, for example 4, nothing is
        // written, so replaying this level never lowers progress.
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }
        UnlockManager.instance.SaveLvCompleteCount();


        //播放通关音效
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");

        //播放通关特效
        levelfinishParticle.Play();
        // Input is blocked for the 2 seconds the completion sound and particles play.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove(0f);
        if (showStoryBoardEnd)
        {
            StoryBoardPopup storyboard = StoryBoardPopup.ShowStoyBoardEnd(
                "Assets/Preloads/Texture/storyboardend/2.png",
                "Assets/Preloads/Texture/storyboardend/text.png",
                "storyboardend/2",
                5f
            );
            storyboard.keepWindowsOnClose = true;
            storyboard.onCloseEvent.AddListener(delegate ()
            {
                showStoryBoardEnd = false;
                OnShowLevelComplete();
            });
        }
        else
        {
            OnShowLevelComplete();
        }
    }


    void OnShowLevelComplete()
    {
        if (showPresentPopup)
        {
            BasePopUp.Show<PresentPopupController>("PresentPopup", null);
        }
        else
        {
            uiController.kitMenu.GotoMap();
        }
    }

    protected override void OnUnlockContents()
    {
        Debug.Log("OnUnlockContents");

        uiController.UnlockAllSidebarTool();
    }

    protected override void OnUnlockLevels()
    {
        Debug.Log("OnUnlockLevels");

        uiController.UnlockAllBenchTool();
    }
}
