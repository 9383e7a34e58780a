using UnityEngine;
using System.Collections;
using GalneTor;

public class DressupStoryController : BaseStoryView
{

    /// <summary>
    /// Filled in Start from DressupManager.Instance, which Awake set first.
    /// </summary>
    DressupManager Manager;
    DressupViewController viewController;
    DressupUIController uiController;

    void Start()
    {
        //init
        Manager = DressupManager.Instance;

        uiController = Manager.uiController;
        viewController = Manager.viewController;
    }

    public override void OnEnter()
    {
        // Start may not have run yet when the view is entered in the frame it becomes active.
        Start();
        // When the menu steps in here, the UI controller skips it later.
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

        // Zero wait defers the story end to the next frame.
        yield return new WaitForSeconds(0f);
        
        Manager.OnStoryEnd();

    }

}
