/*
 * Sequences the opening story page: OnLoadingRemoved enters the module and calls OnModuleStart,
 * which blocks input until the story preload finishes and then shows the story. OnStoryEnd hides
 * the story and enters the UI and view controllers, and OnViewEnd runs ShowLevelComplete, which
 * loads SceneMap. Controllers find this page through Instance, set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using GalneTor;

public class StoryManager : GamePageManager {
    public static StoryManager Instance;
    [Space]
    public StoryController storyController;
    public StoryViewController viewController;
    public StoryUIController uiController;

    [Space]
    public bool showMenuInStoryView = false;

	void Awake( ) {
		Instance = this;
	}

    protected override void Init() {
    }

    protected override void OnLoadingRemoved() {
        // Raw-APK debug builds skip entering the module but still start the story.
        if (GameKit.DEBUG.BUILD_RAW_APK == false) {
            ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_story", false);
        }
        OnModuleStart();
    }

    public void OnModuleStart() {
        BlockLayer.Show("BlockLayer2");
        // Subscribed before StartPreLoad so an immediate completion is not missed.
        storyController.OnPreloaded += ( ) => {
            BlockLayer.Remove();
            storyController.Init();
            OnStoryStart();
        };

        storyController.StartPreLoad();
    }

    public void OnStoryStart() {
        uiController.OnExit();
        viewController.OnExit();
        storyController.OnEnter();
    }

    public void OnViewStart() {
        storyController.OnExit();
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnStoryEnd() {
        OnViewStart();
    }

    public void OnViewEnd() {
        OnModuleEnd();
    }

    /// <summary>
    /// These overloads wrap the plain step in a black fade when fade is true.
    /// </summary>
    public void OnViewEnd(bool fade) {
        if (fade) {
            BlockLayer.TransitionFade(Color.black, () => {
                OnViewEnd();
            });
        } else {
            OnViewEnd();
        }
    }

    public void OnStoryEnd(bool fade) {
        if (fade) {
            BlockLayer.TransitionFade(Color.black, () => {
                OnStoryEnd();
            });
        } else {
            OnStoryEnd();
        }
    }

	public void OnModuleEnd() {
		StartCoroutine(ShowLevelComplete());
	}

	IEnumerator ShowLevelComplete() {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        BlockLayer.Remove();

		string nextScene = "SceneMap";
        float delay = 0;
		Loading.Create(nextScene, delay);
	}
}
