using UnityEngine;
using System.Collections;

/// <summary>
/// Story part of the level; hands control back to BodyManager when the story finishes.
/// </summary>
public class BodyStoryController : BaseStoryView
{
	private BodyManager Manager;
	private BodyViewController viewController;
	private BodyUIController uiController;

    private void Start()
    {
		Manager = BodyManager.Instance;
		uiController = Manager.uiController;
		viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
		// Start may not have run yet when the view is entered in the frame it becomes active.
		Start();
		if (Manager.showMenuInStoryView)
		{
        	// Menu slides in during the story only when enabled; otherwise the UI controller shows
        	// it with the bench.
        	uiController.kitMenu.StartItemStepIn(0.5f);
		}

    	StartCoroutine(StartAnim());
    }

    public override void OnExit()
    {
    }

	override protected IEnumerator OnFinishStory()
    {
        yield return new WaitForSeconds(0f);
        Manager.OnStoryEnd();
    }
}
