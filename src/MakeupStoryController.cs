using GalneTor;
using UnityEngine;
using System.Collections;

public class MakeupStoryController : BaseStoryView
{
    private MakeupManager Manager;
    private MakeupViewController viewController;
    private MakeupUIController uiController;

    /// <summary>
    /// Depends on MakeupManager.Awake having already set Instance.
    /// </summary>
    void Start()
    {
        Manager = MakeupManager.Instance;
        uiController = Manager.uiController;
        viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
        // Start may not have run yet when the view is entered in the frame it becomes active.
        Start();
        if(Manager.showMenuInStoryView)
        {
            uiController.kitMenu.StartItemStepIn();
        }

        StartCoroutine(StartAnim());
    }

    public override void OnExit()
    {
    }

    protected override IEnumerator OnFinishStory()
    {
        // Waits one frame before ending the story, so the manager switches views outside the
        // story's own update.
        yield return new WaitForSeconds(0);
        Manager.OnStoryEnd();
    }
}
