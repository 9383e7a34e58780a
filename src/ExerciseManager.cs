/*
 * Runs the exercise level from start to finish. After loading, it may register the module, then
 * show the intro storyboard and the "SceneLevel5" scene lock. Next comes either the preloaded
 * story or the play view directly. When the view ends, ShowLevelComplete raises the unlocked map
 * level to 6 and plays the finish effects. It then shows an end storyboard, if that is still
 * enabled, and finally opens the present popup or loads the story-end scene. Story, UI and view
 * controllers reach the manager through Instance.
 */
using UnityEngine;

using Spine.Unity;
using Spine;
using System.Collections;
using DG.Tweening;

public class ExerciseManager : GamePageManager
{
    //singleton implementation
    public static ExerciseManager Instance;

    [Space]
    public ExerciseStoryController storyController;
    public ExerciseViewController viewController;
    public ExerciseUIController uiController;

    /// <summary>
    /// When showMenuInStoryView is true, the menu steps in with the story instead of when the play
    /// view starts.
    /// </summary>
    [Space]
    public bool showMenuInStoryView = false;
    public bool showPresentPopup = false;

    /// <summary>
    /// Cleared when the end storyboard closes, so any later completion skips it.
    /// </summary>
    public bool showStoryBoardEnd = true;

    // Awake
    void Awake()
    {
        // Set in Awake so the controllers, which read Instance in their Start, find it.
        Instance = this;
    }

    protected override void Init()
    {
        
    }

    protected override void OnLoadingRemoved()
    {
        // Raw debug builds skip module registration.
        if (!GalneTor.GameKit.DEBUG.BUILD_RAW_APK) {
            ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME + "nocore_exercise");
        }

        if (GalneTor.GameKit.DEBUG.NO_STORY_BOARD)
        {
            OnModuleStart();
        }
        else
        {
            // Starting the module waits for the storyboard to close and then for the scene lock's
            // callback.
            StoryBoardPopup.ShowStoyBoard("Assets/Preloads/Texture/storyboard/5.png", "Assets/Preloads/Texture/storyboard/text.png", "storyboard/5", 6f)
                .onCloseEvent.AddListener(delegate ()
                {
                    ShowSceneLock("SceneLevel5", ()=>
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
            // The block layer stays up during preloading; the handler removes it, initializes the
            // story and enters it.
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
        // UI and view exit before the story enters.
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
    /// With fade true, the level end runs behind a fade to black.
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
        // The map level only rises: a stored 4 becomes 6, while a stored 8 stays 8.
        int nextLevel = 6;
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }
        // Saved on every completion; MapManager uses this count to decide on the rating prompt.
        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
        levelfinishParticle.Play();

        // Input is blocked for the 2 seconds of sound and particles.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);

        BlockLayer.Remove(0f);

        // Unlike the dress-up level, no model is added to the end storyboard.
        if (showStoryBoardEnd)
        {
            StoryBoardPopup window = StoryBoardPopup.ShowStoyBoardEnd("Assets/Preloads/Texture/storyboardend/5.png", "Assets/Preloads/Texture/storyboardend/text.png", "storyboardend/5", 5f);
            window.keepWindowsOnClose = true;
            window.onCloseEvent.AddListener(delegate ()
            {
                showStoryBoardEnd = false;
                OnShowLevelComplete();
            }
            );
        }
        else
        {
            OnShowLevelComplete();
        }
    }

    void OnShowLevelComplete()
    {

        // Without the present popup, the level exits by loading "SceneStoryEnd" instead of going
        // back to the map.
        if (showPresentPopup)
        {
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
        else
        {
            Loading.Create("SceneStoryEnd", 0f);
        }
    }

    /// <summary>
    /// Contents unlock the sidebar tools, and levels unlock the bench tools.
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
