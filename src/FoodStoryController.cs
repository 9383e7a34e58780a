using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalneTor;

public class FoodStoryController : BaseStoryView
{
    private FoodManager Manager;

    private FoodViewController viewController;
    private FoodUIController uiController;

    void Start()
    {
        Manager = FoodManager.Instance;

        uiController = Manager.uiController;
        viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
        // Start may not have run yet when the view is entered in the frame it becomes active.
        Start();
        if (Manager.showMenuInStoryView)
        {
            uiController.kitMenu.StartItemStepIn(0.5f);
        }

        StartCoroutine(StartAnim());
    }

    public override void OnExit()
    {
    }

    /// <summary>
    /// The zero wait just defers OnStoryEnd by a frame, so it never runs inside the caller's step.
    /// </summary>
    protected override IEnumerator OnFinishStory()
    {
        yield return new WaitForSeconds(0f);

        Manager.OnStoryEnd();
    }
}
