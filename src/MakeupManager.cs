/*
 * Runs one makeup level from loading to completion. After loading it optionally enters a module,
 * then shows an opening storyboard and a scene lock, then preloads and plays the story. After the
 * story it switches to the view and UI controllers. When the view ends it records progress, pauses
 * for a sound and particle effect, and shows an ending storyboard before a present popup or the
 * map. The three controllers are swapped through their OnEnter and OnExit calls, and other classes
 * reach this manager through the static Instance.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;
using System.Collections;

public class MakeupManager : GamePageManager
{
    /// <summary>
    /// Assigned in Awake, so MakeupStoryController can read it from its Start.
    /// </summary>
    public static MakeupManager Instance;
	[Space]
    public MakeupStoryController storyController;
    public MakeupViewController viewController;
    public MakeupUIController uiController;
	[Space]
    public bool showMenuInStoryView = false;
    public bool showPresentPopup = false;

    public bool showStoryBoardEnd = true;

    void Awake()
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
            ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "core_makeup");
        }
		// With this debug flag set, the opening storyboard and scene lock are skipped and the
		// module starts at once.
		if(GameKit.DEBUG.NO_STORY_BOARD)
		{
			OnModuleStart();
			return;
		}

        StoryBoardPopup storyBoard = StoryBoardPopup.ShowStoyBoard("Assets/Preloads/Texture/storyboard/3.png",
            "Assets/Preloads/Texture/storyboard/text.png", 
            "storyboard/3",
            5.0f);

        // The calls chain in order: closing the storyboard shows the scene lock, and the lock's
        // callback starts the module.
        storyBoard.onCloseEvent.AddListener(() =>
        {
            ShowSceneLock("SceneLevel3", () =>
            {
                OnModuleStart();
            });
        });
	}

    public void OnModuleStart()
    {
		if(GameKit.DEBUG.NO_STORY)
		{
			OnViewStart();
			return;
		}
		
		// The block layer stays up until preloading raises OnPreloaded, and Init runs there before
		// OnStoryStart enters the story.
		BlockLayer.Show("BlockLayer2");
        storyController.OnPreloaded += () =>
        {
			BlockLayer.Remove();
			storyController.Init();
			OnStoryStart();
		};
		storyController.StartPreLoad();
    }
    
    public void OnStoryStart()
    {
        // The UI and view are exited before the story is entered, so only the story is active.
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

    /// <summary>
    /// With fade set, OnViewEnd runs from the black fade's callback instead of at once.
    /// </summary>
    public void OnViewEnd(bool fade)
    {
        if (fade)
        {
            BlockLayer.TransitionFade(Color.black,
                () =>
                {
                    OnViewEnd();
                }
            );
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
            BlockLayer.TransitionFade(Color.black,
                () =>
                {
                    OnStoryEnd();
                }
           );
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
        int nextLevel = 4;
        // The stored map level is only raised: a stored 2 becomes 4, while a stored 6 stays 6.
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play();

        // Input is blocked for the two seconds the sound and particles play.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2.0f);
        BlockLayer.Remove();

        if (showStoryBoardEnd)
        {
            StoryBoardPopup storyBoardEnd = StoryBoardPopup.ShowStoyBoardEnd("Assets/Preloads/Texture/storyboardend/3.png",
                    "Assets/Preloads/Texture/storyboardend/text.png",
                    "storyboardend/3",
                    5.0f);
            storyBoardEnd.keepWindowsOnClose = true;
            storyBoardEnd.onCloseEvent.AddListener(() =>
            {
                // Clearing the flag makes a later OnModuleEnd skip the ending storyboard and go
                // straight to OnShowLevelComplete.
                showStoryBoardEnd = false;
                OnShowLevelComplete();
            });

            GameObject model = viewController.GetModel();
            Transform afterTrans = storyBoardEnd.bg.transform.Find("after");
            // When the ending storyboard has an "after" child, its mask and image are disabled and
            // the model is moved under it with a fixed offset, scale and rotation. Without that
            // child the model stays where it was.
            if (null != afterTrans)
            {
                afterTrans.GetComponent<Mask>().enabled = false;
                afterTrans.GetComponent<Image>().enabled = false;
                Transform mt = model.transform;
                mt.SetParent(afterTrans);
                mt.localPosition = new Vector3(-12f, 19f, 0f);
                mt.localScale = Vector3.one * 36.5f;
                mt.localEulerAngles = Vector3.zero;
            }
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
    /// Both unlock overrides open every tool in one group rather than a single item.
    /// </summary>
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
