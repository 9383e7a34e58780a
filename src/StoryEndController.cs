/*
 * Story phase of StoryEndManager's page: Init refreshes the manager's controller references before
 * the base setup, OnEnter may step in the menu kit and then starts the base animation, and
 * OnFinishStory calls Manager.OnStoryEnd after a zero-second wait so the view takes over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DG.Tweening;

public class StoryEndController : BaseStoryView {
	private StoryEndManager Manager;
	private StoryEndViewController viewController;
	private StoryEndUIController uiController;

	void Start() {
		Init();
	}

	public override void Init() {
		Manager = StoryEndManager.Instance;
		uiController = Manager.uiController;
		viewController = Manager.viewController;

        base.Init();
	}

	public override void OnEnter( ) {
        Init();
        if (Manager.showMenuInStoryView) {
            uiController.kitMenu.StartItemStepIn(0.5f);
        }
		StartCoroutine(StartAnim());
	}

	public override void OnExit( ) {
	}

    protected override IEnumerator OnFinishStory( ) {
		yield return new WaitForSeconds(0.0f);
		Manager.OnStoryEnd();
    }
}
