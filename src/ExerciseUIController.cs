/*
 * Drives the exercise level's UI. On enter, it only steps the menu in. The bench appears later,
 * when the view controller calls OnShowBenchIn after the model has moved in. Finishing every tool
 * on the "LayerBench" bench hides the bench and ends the view.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using Spine.Unity;
using Spine;
using GalneTor;

public class ExerciseUIController : BaseLayerWidget
{

    ExerciseManager Manager;
    // Use this for initialization
    void Start()
    {
        Manager = ExerciseManager.Instance;
        
    }

    public override void OnEnter()
    {
        StartCoroutine(StartGameUI());
    }


    public override void OnExit()
    {
       
    }

    IEnumerator StartGameUI()
    {
        yield return new WaitForSeconds(0f);
        
        // The menu steps in here unless it already did so during the story; NO_STORY always brings
        // it in here.
        if (!Manager.showMenuInStoryView || GameKit.DEBUG.NO_STORY)
        {
            kitMenu.StartItemStepIn(0.5f);
        }
    }

    /// <summary>
    /// Called from ExerciseViewController once the model's move-in completes.
    /// </summary>
    public void OnShowBenchIn()
    {
        layerBench.SetActive(true);
        BenchKit kit = layerBench.GetComponent<BenchKit>();
        kit.ShowUI();
    }

    public override void OnClickSidebarDone()
    {

        base.OnClickSidebarDone();
        
       
    }

    public override void OnToolAllDone(bool allDone)
    {
        if (allDone)
        { 
            if (layerBench.name == "LayerBench")
            {
                StartCoroutine(OnFinishBenchFirst());
            }
            else if (layerBench.name == "BenchSecond")
            {

            }
            
        }
    }

    /// <summary>
    /// The block layer covers the half-second bench hide and is removed before control passes to
    /// the manager.
    /// </summary>
    IEnumerator OnFinishBenchFirst()
    {

        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0f);

       

        HideBench();

        yield return new WaitForSeconds(0.5f);

        BlockLayer.Remove(0f);
        Manager.OnViewEnd();
    }

    public override void UnlockAllSidebarTool()
    {
        base.UnlockAllSidebarTool();
        
    }

    public override void UnlockAllBenchTool()
    {
        base.UnlockAllBenchTool();
    }
}
