using UnityEngine;
using System.Collections;
using GalneTor;

public class ExerciseStoryController : BaseStoryView
{

    /// <summary>
    /// Set in Start from ExerciseManager.Instance, filled in Awake.
    /// </summary>
    ExerciseManager Manager;
    ExerciseViewController viewController;
    ExerciseUIController uiController;

    void Start()
    {
        //init
        Manager = ExerciseManager.Instance;

        uiController = Manager.uiController;
        viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
        // Start may not have run yet when the view is entered in the frame it becomes active.
        Start();
        // If shown here, the UI controller skips the menu step-in.
        if (Manager.showMenuInStoryView)
        {
            uiController.kitMenu.StartItemStepIn(0.5f);
        }

        StartCoroutine(StartAnim());
    }
    

    public override void OnExit()
    {
       
    }

    protected override IEnumerator OnFinishStory()
    {

        // Zero wait defers the story end one frame.
        yield return new WaitForSeconds(0f);
        
        Manager.OnStoryEnd();

    }

}
