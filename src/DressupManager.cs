/*
 * Runs the dress-up level from start to finish. After loading, it may register the module, then
 * show an intro storyboard and a scene lock. Next comes either the preloaded story or the play
 * view directly. When the play view ends, ShowLevelComplete raises the unlocked map level to 5,
 * plays the finish effects, and shows an end storyboard holding a copy of the dressed model,
 * before opening a present popup or returning to the map. The story and UI controllers reach this
 * manager through Instance, and the flow always runs story, then view, then module end.
 */
using UnityEngine;

using Spine.Unity;
using Spine;
using System.Collections;
using DG.Tweening;

public class DressupManager : GamePageManager
{
    //singleton implementation
    public static DressupManager Instance;

    [Space]
    public DressupStoryController storyController;
    public DressupViewController viewController;
    public DressupUIController uiController;

    /// <summary>
    /// When true, the menu steps in as the story starts; the UI controller then skips its own
    /// step-in unless NO_STORY is set.
    /// </summary>
    [Space]
    public bool showMenuInStoryView = false;
    public bool showPresentPopup = false;

    /// <summary>
    /// Cleared when the end storyboard closes, so a later pass through ShowLevelComplete goes
    /// straight to OnShowLevelComplete.
    /// </summary>
    public bool showStoryBoardEnd = true;

    // Awake
    void Awake()
    {
        // Set in Awake so the story and UI controllers, which read Instance in their Start, find
        // this manager.
        Instance = this;
    }

    protected override void Init()
    {
        
    }

    protected override void OnLoadingRemoved()
    {
        // Raw debug builds skip module registration but still run the level.
        if (!GalneTor.GameKit.DEBUG.BUILD_RAW_APK) {
            ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME + "core_dressup");
        }

        if (GalneTor.GameKit.DEBUG.NO_STORY_BOARD)
        {
            OnModuleStart();
        }
        else
        {
            // The module starts only after two steps: the storyboard closes, then the
            // "SceneLevel4" scene lock calls back.
            StoryBoardPopup.ShowStoyBoard("Assets/Preloads/Texture/storyboard/4.png", "Assets/Preloads/Texture/storyboard/text.png", "storyboard/4", 6f)
                .onCloseEvent.AddListener(delegate ()
                    {
                        ShowSceneLock("SceneLevel4", ()=>
                                {
                                    OnModuleStart();
                                }
                            );
                    }
                );
        }
    }

    // OnModuleStart
    public void OnModuleStart()
    {
        if (GalneTor.GameKit.DEBUG.NO_STORY)
        {
            OnViewStart();
        }
        else
        {
            // preload anim
            BlockLayer.Show("BlockLayer2");
            // The block layer covers the screen while the story preloads; the handler removes it,
            // initializes the story and enters it.
            storyController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                storyController.Init();
                OnStoryStart();
            };
            storyController.StartPreLoad();
        }
    }

    // OnStoryStart
    public void OnStoryStart()
    {
        // UI and view exit first so the story starts with nothing from the play view showing.
        uiController.OnExit();
        viewController.OnExit();
        storyController.OnEnter();
    }

    // OnStoryEnd
    public void OnStoryEnd()
    {
        // start game
        OnViewStart();
    }

    // OnViewStart
    public void OnViewStart()
    {
        storyController.OnExit();
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnViewEnd()
    {
        OnModuleEnd();
    }

    /// <summary>
    /// With fade true, OnViewEnd runs from the fade-to-black callback, so the completion sequence
    /// starts behind black.
    /// </summary>
    public void OnViewEnd(bool fade)
    {
        if (fade)
        {
            BlockLayer.TransitionFade(Color.black, ()=> {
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
            BlockLayer.TransitionFade(Color.black, () => {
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
        // The map level is only ever raised: a stored level of 3 becomes 5, while a stored 7 stays
        // 7. Shared data and UnlockManager are updated together.
        int nextLevel = 5;
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }
        // The completion count is saved on every finish, whether or not the map level rose;
        // MapManager uses it for the rating prompt.
        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
        levelfinishParticle.Play();

        // Input stays blocked for the 2 seconds of sound and particles.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);

        BlockLayer.Remove(0f);
        if (showStoryBoardEnd)
        {
            StoryBoardPopup window = StoryBoardPopup.ShowStoyBoardEnd("Assets/Preloads/Texture/storyboardend/4.png", "Assets/Preloads/Texture/storyboardend/text.png", "storyboardend/4", 5f);
            window.keepWindowsOnClose = true;
            window.onCloseEvent.AddListener(delegate ()
            {
                showStoryBoardEnd = false;
                OnShowLevelComplete();
            }
            );

            // GetModel returns a detached copy of the model. If the storyboard background has an
            // "after" child, the copy is placed there at a fixed offset, 0.39 scale and zero
            // rotation; otherwise it is left where GetModel put it.
            GameObject model = viewController.GetModel();
            Transform afterTrans = window.bg.transform.Find("after");
            if (null != afterTrans)
            {
                Transform mTran = model.transform;
                mTran.SetParent(afterTrans);
                mTran.localPosition = new Vector3(-20, -26, 0);
                mTran.localScale = Vector3.one * 0.39f;
                mTran.localEulerAngles = Vector3.zero;
            }
        }
        else
        {
            OnShowLevelComplete();
        }
    }

    void OnShowLevelComplete()
    {

        // The level exits either to the present popup or, through the menu kit, to the map.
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
    /// The base class's unlock hooks map onto the UI controller: contents unlock the sidebar tools,
    /// and levels unlock the bench tools.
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
