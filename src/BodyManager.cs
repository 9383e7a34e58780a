/*
 * Drives one play page through a fixed sequence: an optional opening storyboard, a preloaded
 * story, a view phase run by the UI and view controllers, and a level-complete step. Control moves
 * OnModuleStart, then OnStoryStart, then OnStoryEnd, then OnViewStart, then OnViewEnd and finally
 * OnModuleEnd, with the controllers calling back into this class to advance. The controllers reach
 * it through the static Instance set in Awake. At the end it raises the unlocked map level to 2,
 * then shows an end storyboard and either a present popup or the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

public class BodyManager : GamePageManager
{
    /// <summary>
    /// Assigned in Awake so the controllers can read it in their Start; a later Awake on another
    /// instance replaces it.
    /// </summary>
    public static BodyManager Instance;

    [Space]
    public BodyStoryController storyController;
    public BodyViewController viewController;
    public BodyUIController uiController;

    [Space]
    public bool showMenuInStoryView;
    public bool showPresentPopup;
    public bool showStoryBoardEnd = true;


    private void Awake()
    {
        Instance = this;
    }


    protected override void Init()
    {

    }

    protected override void OnLoadingRemoved()
    {
        if(!GalneTor.GameKit.DEBUG.BUILD_RAW_APK){
            ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME+"noncore_training", false);
        }
        // With NO_STORY_BOARD set the module starts at once; otherwise OnModuleStart runs only
        // when the opening storyboard popup closes.
        if (GalneTor.GameKit.DEBUG.NO_STORY_BOARD) OnModuleStart();
        else StoryBoardPopup.ShowStoyBoard("Assets/Preloads/Texture/storyboard/1.png", "Assets/Preloads/Texture/storyboard/text.png", "storyboard/1", 5).onCloseEvent.AddListener(delegate() { OnModuleStart(); });
    }

    public void OnModuleStart()
    {
        if (GalneTor.GameKit.DEBUG.NO_STORY) OnViewStart();
        else
        {
            // Input stays blocked while story assets preload; the handler removes the block,
            // initialises the story and only then enters it.
            BlockLayer.Show("BlockLayer2");
            storyController.OnPreloaded += delegate() {
                BlockLayer.Remove();
                storyController.Init();
                OnStoryStart();
            };
            storyController.StartPreLoad();
        }
    }

    public void OnStoryStart()
    {
        // UI and view are exited first so only the story layer is active while it plays.
        uiController.OnExit();
        viewController.OnExit();

        storyController.OnEnter();
    }

    public void OnViewStart()
    {
        storyController.OnExit();

        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnStoryEnd()
    {
        OnViewStart();
    }

    public void OnViewEnd()
    {
        OnModuleEnd();
    }

	public void OnViewEnd(bool fade)
	{
		// With fade true, OnViewEnd runs inside the TransitionFade callback rather than
		// immediately.
		if (fade)
		{
			BlockLayer.TransitionFade(Color.black, delegate {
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
			BlockLayer.TransitionFade(Color.black, delegate {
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
        // The stored map level is only raised, never lowered: a stored 1 becomes 2, while a stored
        // 3 is left as it is.
        int nextLevel = 2;

        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play();

        // Input is blocked for the 2 seconds that the completion sound and particles play.
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();

        if (showStoryBoardEnd)
        {
            StoryBoardPopup window = StoryBoardPopup.ShowStoyBoardEnd("Assets/Preloads/Texture/storyboardend/1.png", "Assets/Preloads/Texture/storyboardend/text.png", "storyboardend/1", 5);
            // Clearing showStoryBoardEnd on close means a later completion skips the end
            // storyboard and goes straight to OnShowLevelComplete.
            window.keepWindowsOnClose = true;
            window.onCloseEvent.AddListener(delegate()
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
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
        else
        {
            uiController.kitMenu.GotoMap();
        }
    }

    /// <summary>
    /// Overrides the unlock contents.
    /// </summary>
    override protected void OnUnlockContents()
    {
		Debug.Log("OnUnlockContents");
		// Content unlocks release the sidebar tools, while level unlocks below release the bench
		// tools.
		uiController.UnlockAllSidebarTool();
    }

    /// <summary>
    /// Overrides the unlock levels.
    /// </summary>
    override protected void OnUnlockLevels()
    {
		Debug.Log("OnUnlockLevels");
		uiController.UnlockAllBenchTool();
    }
}
